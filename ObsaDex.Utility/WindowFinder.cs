/*
 * Wraps a native window list so it is released on dispose: WindowFinder owns a WindowListHandle,
 * and disposing the finder first removes the GC memory pressure it counted, then disposes that
 * handle, which holds the raw list pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace ObsaDex.Utility
{
    internal partial class WindowListHandle : IDisposable
    {
        private unsafe CWndList* _windowList;

        /// <summary>
        /// Returns the stored pointer itself, so callers reach the native list directly.
        /// </summary>
        public static unsafe CWndList* op_MemberSelection(WindowListHandle handle)
        {
            return handle._windowList;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    public class WindowFinder : IDisposable
    {
        private readonly WindowListHandle _pWndList;
        /// <summary>
        /// Byte count removed from the GC's memory-pressure total on dispose.
        /// </summary>
        private long _memorySize;

        /// <summary>
        /// Allocates the native window list and counts its size as GC memory pressure, which
        /// Dispose removes again.
        /// </summary>
        public unsafe WindowFinder()
        {
            _pWndList = new WindowListHandle();
            _memorySize = sizeof(CWndList);
            GC.AddMemoryPressure(_memorySize);
        }

        private void ReleaseMemoryPressure()
        {
            GC.RemoveMemoryPressure(_memorySize);
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                // The finally still disposes the handle if GC.RemoveMemoryPressure throws, as it
                // does when _memorySize is zero or negative.
                try
                {
                    ReleaseMemoryPressure();
                }
                finally
                {
                    _pWndList.Dispose();
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}

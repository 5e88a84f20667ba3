/*
 * The native side of WindowListHandle: the handle allocates its CWndList from unmanaged memory
 * and frees it once, on Dispose or, failing that, on finalization.
 */
using System;
using System.Runtime.InteropServices;

namespace ObsaDex.Utility
{
    /// <summary>
    /// The native window list: an array of window handles with its count and capacity. No member
    /// of it is read from managed code.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct CWndList
    {
        public IntPtr Windows;
        public int Count;
        public int Capacity;
    }

    internal partial class WindowListHandle
    {
        public unsafe WindowListHandle()
        {
            _windowList = (CWndList*)Marshal.AllocHGlobal(sizeof(CWndList));
        }

        ~WindowListHandle()
        {
            Dispose(false);
        }

        protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (_windowList != null)
            {
                Marshal.FreeHGlobal((IntPtr)_windowList);
                _windowList = null;
            }
        }
    }
}

/*
 * Event payload that carries a content document to handlers and carries results back from them:
 * the share return type to produce, and a Canceled flag that a handler sets to stop the operation.
 * All members are plain read/write fields.
 */
using System;
using ObsaDex.Jing.Engine;

namespace ObsaDex.Jing.Engine
{
	public class CaptureEventArgs : EventArgs
	{
		#region Fields

		protected IContentDocument _captureData;
		private CommunicationManager.ShareReturnType _shareReturnType;
		private bool _canceled;

		#endregion Fields

		public CaptureEventArgs(IContentDocument captureData)
		{
			_captureData = captureData;
		}

		public IContentDocument CaptureData
		{
			get
			{
				return _captureData;
			}
			set
			{
				_captureData = value;
			}
		}

		public CommunicationManager.ShareReturnType ShareReturnType
		{
			get
			{
				return _shareReturnType;
			}
			set
			{
				_shareReturnType = value;
			}
		}

		public bool Canceled
		{
			get
			{
				return _canceled;
			}
			set
			{
				_canceled = value;
			}
		}
	}
}

/*
 * Stand-in for the hosting service's client library, which can't be had here: the service's
 * refusals, each with its code.
 */
using System;

namespace ObsaDex.Screencast.Api
{
	[Serializable]
	public class ScreencastException : Exception
	{
		public enum ErrorCode
		{
			FailedToConnect,
			InvalidAuthCode,
			InvalidLogin,
			UserExists,
			UserNotFound,
			NoMediaGroup,
			NoMediaSet,
			MediaSetNotFound,
			MediaNotFound,
			VIdierDatabaseUserExpired,
			VIdierDatabaseOverDiskUsage
		}

		private ErrorCode _code;

		public ScreencastException( ErrorCode code, string message ) : base( message )
		{
			_code = code;
		}

		public ErrorCode Code
		{
			get { return _code; }
		}
	}
}

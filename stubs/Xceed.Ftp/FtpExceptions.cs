/*
 * Replacement for the Xceed FTP component, which no registry serves here: the server's reply and
 * the failures that the engine tells apart.
 */
using System;

namespace Xceed.Ftp
{
	public class FtpReply
	{
		public readonly int ReplyCode;
		public readonly string ReplyText;

		public FtpReply( int replyCode, string replyText )
		{
			ReplyCode = replyCode;
			ReplyText = replyText;
		}
	}

	/// <summary>
	/// The server answered a command with a negative reply.
	/// </summary>
	[Serializable]
	public class FtpReplyException : Exception
	{
		private FtpReply _reply;

		public FtpReplyException( FtpReply reply ) : this( reply, null ) { }

		public FtpReplyException( FtpReply reply, Exception inner ) : base( reply.ReplyCode + " " + reply.ReplyText, inner )
		{
			_reply = reply;
		}

		public FtpReply Reply
		{
			get { return _reply; }
		}
	}

	/// <summary>
	/// The connection to the server failed.
	/// </summary>
	[Serializable]
	public class FtpIOException : Exception
	{
		public FtpIOException( string message, Exception inner ) : base( message, inner ) { }
	}

	[Serializable]
	public class FtpTimeoutException : Exception
	{
		public FtpTimeoutException( string message, Exception inner ) : base( message, inner ) { }
	}

	/// <summary>
	/// A transfer was stopped by Abort.
	/// </summary>
	[Serializable]
	public class FtpAbortException : Exception
	{
		public FtpAbortException( string message ) : base( message ) { }
	}
}

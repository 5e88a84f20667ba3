/*
 * Wraps the Xceed FTP client behind IFtpClient, so the engine depends only on its own types. Each
 * member forwards to the library. Any FtpReplyException is turned into WrappedFtpReplyException,
 * which keeps the server's reply code and carries the original as its inner exception. Transfer
 * status events are relayed with this wrapper as the sender. A static constructor sets the library
 * license once per process, before any client is created.
 */
using System;
using Xceed.Ftp;

namespace ObsaDex.Jing.Engine
{
	//description of this class can be w/r/t XceedFtp.dll, since this is a very thin wrapper class which
	//insulates the engine from changing it's ftp service.
	public class FtpClient : IFtpClient
	{
		private Xceed.Ftp.FtpClient _client;

		public event Xceed.Ftp.FileTransferStatusEventHandler FileTransferStatus;

		/// <summary>
		/// The runtime runs this before the first instance constructor, so the library is licensed
		/// before any Xceed client object is built.
		/// </summary>
		static FtpClient()
		{
			Xceed.Ftp.Licenser.LicenseKey = "XCEED-FTP-LICENSE-KEY-PLACEHOLDER";
		}

		public FtpClient()
		{
			_client = new Xceed.Ftp.FtpClient();
			// Subscribed once for the wrapper's lifetime, so every SendFile reports its status
			// through FileTransferStatus.
			_client.FileTransferStatus += new FileTransferStatusEventHandler( FileTransferStatusHandler );
		}

		private void FileTransferStatusHandler( object sender, FileTransferStatusEventArgs e )
		{
			if( FileTransferStatus != null )
				FileTransferStatus( this, e );
		}

		#region IFtpClient Members

		public bool Connected
		{
			get
			{
				return _client.Connected;
			}
		}

		/// <summary>
		/// FTP ports are 0 to 65535, which fit the int the library takes. A larger uint would not
		/// convert to a meaningful port.
		/// </summary>
		public void Connect( string serverName, uint port )
		{
			try
			{
				_client.Connect( serverName, ( int )port );
			}
			catch( Xceed.Ftp.FtpReplyException ex )
			{
				// The message is left empty. Callers branch on ReplyCode, and the inner exception
				// keeps the server's full reply.
				throw new WrappedFtpReplyException( string.Empty, ex, ex.Reply.ReplyCode );
			}
		}

		public void Login( string userName, string password )
		{
			try
			{
				_client.Login( userName, password );
			}
			catch( Xceed.Ftp.FtpReplyException ex )
			{
				throw new WrappedFtpReplyException( string.Empty, ex, ex.Reply.ReplyCode );
			}
		}

		public void DeleteFile( string fileName )
		{
			try
			{
				_client.DeleteFile( fileName );
			}
			catch( Xceed.Ftp.FtpReplyException ex )
			{
				throw new WrappedFtpReplyException( string.Empty, ex, ex.Reply.ReplyCode );
			}
		}

		public void Disconnect()
		{
			try
			{
				_client.Disconnect();
			}
			catch( Xceed.Ftp.FtpReplyException ex )
			{
				throw new WrappedFtpReplyException( string.Empty, ex, ex.Reply.ReplyCode );
			}
		}

		public String SendCustomCommand( string command )
		{
			try
			{
				return _client.SendCustomCommand( command );
			}
			catch( FtpReplyException ex )
			{
				throw new WrappedFtpReplyException( "Wrapped FtpReplyException, inner exception is real exception", ex, ex.Reply.ReplyCode );
			}
		}

		/// <summary>
		/// Uploads the local file under the given name in the current remote folder, which
		/// ChangeCurrentFolder can set first.
		/// </summary>
		public void SendFile( string localFullPathToFile, string remoteFileName )
		{
			try
			{
				_client.SendFile( localFullPathToFile, remoteFileName );
			}
			catch( Xceed.Ftp.FtpReplyException exc )
			{
				throw new WrappedFtpReplyException( string.Empty, exc, exc.Reply.ReplyCode );
			}
		}

		public void ChangeCurrentFolder( string folder )
		{
			try
			{
				_client.ChangeCurrentFolder( folder );
			}
			catch( FtpReplyException ex )
			{
				throw new WrappedFtpReplyException( "Wrapped FtpReplyException, inner exception is real exception", ex, ex.Reply.ReplyCode );
			}
		}

		public void Abort()
		{
			try
			{
				_client.Abort();
			}
			catch( FtpReplyException ex )
			{
				throw new WrappedFtpReplyException( "Wrapped FtpReplyException, inner exception is real exception", ex, ex.Reply.ReplyCode );
			}
		}

		#endregion
	}

	/// <summary>
	/// Carries the numeric FTP reply code, such as 550 or 530, alongside the original exception.
	/// This lets callers decide what to do without referencing the FTP library. ReplyCode stays 0
	/// when a constructor without a code is used.
	/// </summary>
	[Serializable]
	public class WrappedFtpReplyException : Exception
	{
		private int _replyCode;

		public int ReplyCode
		{
			get
			{
				return _replyCode;
			}
		}

		public WrappedFtpReplyException() { }
		public WrappedFtpReplyException( string message, int replyCode ) : base( message ) 
		{
			_replyCode = replyCode;
		}
		public WrappedFtpReplyException( string message, Exception inner, int replyCode ) : base( message, inner )
		{
			_replyCode = replyCode;
		}
		protected WrappedFtpReplyException( System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context )
			: base( info, context ) { }
	}
}

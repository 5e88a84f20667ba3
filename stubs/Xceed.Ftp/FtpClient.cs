/*
 * Replacement for the Xceed FTP component, which no registry serves here. It keeps the members
 * that the engine uses and hands the work to the FluentFTP package. FluentFTP opens a connection
 * and logs in in one step, so Connect keeps the server's address and Login makes the connection.
 * Transfers are binary, so the server answers SIZE. A negative reply throws FtpReplyException with
 * the server's code, a failed connection FtpIOException, and a time-out FtpTimeoutException.
 */
using System;
using System.IO;
using System.Net.Sockets;
using FluentFTP.Exceptions;

namespace Xceed.Ftp
{
	public delegate void FileTransferStatusEventHandler( object sender, FileTransferStatusEventArgs e );

	public class FileTransferStatusEventArgs : EventArgs
	{
		public readonly long BytesTransferred;
		public readonly long BytesTotal;

		public FileTransferStatusEventArgs( long bytesTransferred, long bytesTotal )
		{
			BytesTransferred = bytesTransferred;
			BytesTotal = bytesTotal;
		}
	}

	/// <summary>
	/// There is no Xceed component here to license; the key is only kept.
	/// </summary>
	public static class Licenser
	{
		public static string LicenseKey { get; set; }
	}

	public class FtpClient
	{
		private const int TransferPieceSize = 8192;

		private FluentFTP.FtpClient _ftp;
		private string _host;
		private int _port;
		private volatile bool _abortRequested;

		/// <summary>
		/// Raised on the sending thread after each piece of a SendFile.
		/// </summary>
		public event FileTransferStatusEventHandler FileTransferStatus;

		public bool Connected
		{
			get { return _ftp != null && _ftp.IsConnected; }
		}

		public void Connect( string hostName, int port )
		{
			_host = hostName;
			_port = port;
		}

		public void Login( string userName, string password )
		{
			Run( () =>
			{
				_ftp = new FluentFTP.FtpClient( _host, userName, password, _port );
				_ftp.Connect();
				return Check( _ftp.Execute( "TYPE I" ) );
			} );
		}

		public void ChangeCurrentFolder( string folder )
		{
			Run( () => { _ftp.SetWorkingDirectory( folder ); return string.Empty; } );
		}

		public void DeleteFile( string fileName )
		{
			Run( () => { _ftp.DeleteFile( fileName ); return string.Empty; } );
		}

		/// <summary>
		/// Returns the text of the server's reply.
		/// </summary>
		public string SendCustomCommand( string command )
		{
			return Run( () => Check( _ftp.Execute( command ) ) );
		}

		/// <summary>
		/// Sends the local file under the given name in the current folder. After Abort, the
		/// transfer stops at the next piece and FtpAbortException is thrown.
		/// </summary>
		public void SendFile( string localFileName, string remoteFileName )
		{
			_abortRequested = false;
			using( FileStream local = File.OpenRead( localFileName ) )
			{
				Stream remote = Run( () => _ftp.OpenWrite( remoteFileName, FluentFTP.FtpDataType.Binary, false ) );
				Run( () =>
				{
					using( remote )
					{
						byte[] buffer = new byte[ TransferPieceSize ];
						long sent = 0;
						int read;
						while( !_abortRequested && ( read = local.Read( buffer, 0, buffer.Length ) ) > 0 )
						{
							remote.Write( buffer, 0, read );
							sent += read;
							if( FileTransferStatus != null )
								FileTransferStatus( this, new FileTransferStatusEventArgs( sent, local.Length ) );
						}
					}
					return Check( _ftp.GetReply() );
				} );
			}

			if( _abortRequested )
				throw new FtpAbortException( "The transfer was aborted" );
		}

		public void Abort()
		{
			_abortRequested = true;
		}

		public void Disconnect()
		{
			Run( () => { _ftp.Disconnect(); return string.Empty; } );
			_ftp.Dispose();
			_ftp = null;
		}

		private static string Check( FluentFTP.FtpReply reply )
		{
			if( !reply.Success )
				throw new FtpReplyException( new FtpReply( int.Parse( reply.Code ), reply.Message ) );
			return reply.Message;
		}

		/// <summary>
		/// Turns FluentFTP's failures into this component's exceptions.
		/// </summary>
		private static T Run<T>( Func<T> call )
		{
			try
			{
				return call();
			}
			catch( FtpCommandException e )
			{
				int code;
				int.TryParse( e.CompletionCode, out code );
				throw new FtpReplyException( new FtpReply( code, e.Message ), e );
			}
			catch( Exception e ) when( e is TimeoutException || e.InnerException is TimeoutException )
			{
				throw new FtpTimeoutException( e.Message, e );
			}
			catch( Exception e ) when( e is IOException || e is SocketException || e is FtpMissingSocketException )
			{
				throw new FtpIOException( e.Message, e );
			}
		}
	}
}

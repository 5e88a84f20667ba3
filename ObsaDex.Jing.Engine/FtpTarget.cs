/*
 * Shares content by uploading it to an FTP server through an IFtpClient. Each server operation
 * (delete, existence check, upload and credential check) connects, logs in, optionally changes to
 * the configured folder, does its work and then disconnects in a finally block. FTP reply codes
 * and client exceptions are translated into the engine's own exceptions. The client's
 * transfer-status events are relayed as ProgressChanged, and a handler can use that event to
 * cancel the transfer.
 */
using System;
using System.IO;
using Xceed.Ftp;

namespace ObsaDex.Jing.Engine
{
	public class FtpTarget : IShareTarget
	{
		/// <summary>
		/// Init this in the constructor so you can expose certain methods
		/// on the property, while keeping them hidden on the inverface.
		/// </summary>
		protected IFtpClient _client;

		// Member variables
		FtpCredentials _credentials = new FtpCredentials();

		/// <summary>
		/// Constructor for FtpTarget
		/// </summary>
		public FtpTarget(IFtpClient client)
		{
			// If no client is passed in, the target creates its own FtpClient.
			_client = client;
			if (_client == null)
				_client = new FtpClient();
			_client.FileTransferStatus += new FileTransferStatusEventHandler(FileTransferStatusHandler);
		}
		void FileTransferStatusHandler(object sender, FileTransferStatusEventArgs e)
		{
			TransferProgressEventArgs args = new TransferProgressEventArgs(e.BytesTransferred, e.BytesTotal);
			OnProgressChanged(args);
			// If a ProgressChanged handler sets TransferCanceled, the transfer is aborted.
			// UploadMedia maps an FtpAbortException to ShareCanceledException.
			if (args.TransferCanceled)
				_client.Abort();
		}


		#region Login
		private void Login()
		{
			try
			{
				_client.Login(_credentials.LoginToAttempt, _credentials.PasswordToAttempt);
			}
			catch (WrappedFtpReplyException ex)
			{
				// Reply 530 (not logged in) and reply 501 (bad parameters) are treated as login
				// rejections; any other reply code is rethrown unchanged.
				if (ex.ReplyCode == 530 || ex.ReplyCode == 501)
					throw new AuthenticationException("Login or password is incorrect");

				throw;
			}
		}
		#endregion Login

		#region Connect

		private void Connect()
		{
			// Both checks run before any network call, and an empty password is not checked here.
			if (string.IsNullOrEmpty(_credentials.ServerToConnectTo))
				throw new AuthenticationException("There's no ftp server entered with which to connect");

			if (string.IsNullOrEmpty(_credentials.LoginToAttempt))
				throw new AuthenticationException("There's no username specified");
			
			try
			{
				_client.Connect(_credentials.ServerToConnectTo, _credentials.PortToConnectTo);
			}
			catch (WrappedFtpReplyException)
			{
				throw;
			}
		}
		#endregion Connect

		#region IShareTarget Implementation

		#region ProgressChanged
		protected virtual void OnProgressChanged(TransferProgressEventArgs e)
		{
			if (ProgressChanged != null)
				ProgressChanged(this, e);
		}

		public event EventHandler<TransferProgressEventArgs> ProgressChanged;

		#endregion ProgressChanged

		public IShareCredentials Credentials
		{
			get { return _credentials; }
			set { _credentials = value as FtpCredentials; }
		}

		public void ValidateVersion()
		{
			// This is ignored
			return;
		}

		/// <summary>
		/// Deletes a file from the server
		/// </summary>
		/// <param name="fileName">filename to delete</param>
		public void DeleteMedia(string fileName)
		{
			if(string.IsNullOrEmpty(fileName))
				throw new ArgumentNullException("fileName", "Can not be null or empty");
			
			try
			{
				Connect();
				Login();

				if (!string.IsNullOrEmpty(_credentials.FtpDirectory))
					_client.ChangeCurrentFolder(_credentials.FtpDirectory);
			
				_client.DeleteFile(fileName);
			}
			catch(WrappedFtpReplyException ex)
			{
				// Reply 550 means the file is unavailable. An AuthenticationException from Login
				// is not caught here and passes through.
				if (ex.ReplyCode == 550)
					throw new MediaNotFoundException("", ex);
				throw;
			}
			catch (FtpIOException ex)
			{
				throw new NetworkException("", ex);
			}
			catch (FtpTimeoutException ex)
			{
				throw new NetworkException("", ex);
			}
			finally
			{
				// Disconnect runs only when the client is connected, so a failed Connect does not
				// raise a second error from the finally block.
				if (_client.Connected)
					_client.Disconnect();
			}
		}

		public bool IsMediaOnServer(string fileName)
		{
			bool isMediaOnServer = false;
			try
			{
				Connect();
				Login();

				try
				{
					if (!string.IsNullOrEmpty(_credentials.FtpDirectory))
						_client.ChangeCurrentFolder(_credentials.FtpDirectory);

					// SIZE succeeds only for an existing file. Reply 550 means the file is absent,
					// and any other reply code propagates.
					_client.SendCustomCommand("SIZE " + fileName);
					isMediaOnServer = true;
				}
				catch (WrappedFtpReplyException ex)
				{
					if (ex.ReplyCode == 550)
						isMediaOnServer = false;
					else
						throw;
				}
			}
			catch (FtpIOException ex)
			{
				throw new NetworkException("", ex);
			}
			catch (FtpTimeoutException ex)
			{
				throw new NetworkException("", ex);
			}
			finally
			{
				if (_client.Connected)
					_client.Disconnect();
			}
			return isMediaOnServer;
		}

		/// <summary>
		/// Uploads a Document to an FTP Server.  If the filename is a duplicate,
		/// appends with _ and a number starting with 001 up to 999
		/// </summary>
		/// <param name="document">The image to Upload.</param>
		public string UploadMedia(IContentDocument document)
		{
			string shareFilename = document.FilenameForServer;
			try
			{
				Connect();
				Login();

				if (!string.IsNullOrEmpty(_credentials.FtpDirectory))
					_client.ChangeCurrentFolder(_credentials.FtpDirectory);

				// Append 001, 002.. to the end of the filename if it is a duplicate.
				int maxDuplicateCount = 1000;
				string extension = Path.GetExtension(shareFilename);
				string shareFileNameWithoutExtension = Path.GetFileNameWithoutExtension(shareFilename);
				// Example: if shot.png and shot_001.png exist but shot_002.png does not, the first
				// SIZE succeeds and the name becomes shot_001.png, the second succeeds and the
				// name becomes shot_002.png, and the third returns 550, which stops the loop. The
				// suffix is always built from the original base name, never stacked, and at most
				// 999 suffixes are tried.
				for (int duplicateCount = 1; duplicateCount < maxDuplicateCount; duplicateCount++)
				{
					try
					{
						_client.SendCustomCommand("SIZE " + shareFilename);
						shareFilename = shareFileNameWithoutExtension + "_" + duplicateCount.ToString("000") + extension;
					}
					catch (WrappedFtpReplyException ex)
					{
						// 550 code indicates that the file or directory is unavailable, ie. it doesn't exist
						if (ex.ReplyCode != 550)
							throw;
						else
							break;
					}
				}
				_client.SendFile(document.FullPathToMediaFile, shareFilename);
			}
			catch (FtpIOException ex)
			{
				throw new NetworkException("", ex);
			}
			catch (FtpTimeoutException ex)
			{
				throw new NetworkException("", ex);
			}
			catch (FtpAbortException ex)
			{
				throw new ShareCanceledException("", ex);
			}
			finally
			{
				if(_client.Connected)
					_client.Disconnect();
			}
			return shareFilename;
		}

		public string GetUrl(IContentDocument document)
		{
			string urlShareText;
			// The template receives the media id as {0}, the server width as {1} and the server
			// height as {2}. For example, "{0} {1}x{2}" with shot.png at 640 by 480 gives
			// "shot.png 640x480". An empty template yields an empty string.
			if (string.IsNullOrEmpty(_credentials.UrlShareText))
				urlShareText = string.Empty;
			else
				urlShareText =
					String.Format(_credentials.UrlShareText,
						document.MediaIdOnServer, document.ServerSize.Width, document.ServerSize.Height);

			return urlShareText;
		}

		public string GetEmbed(IContentDocument document)
		{
			// The indexer needs the document's ContentType as a key. FtpCredentials seeds the
			// Image and Video keys, and its setter only accepts dictionaries that hold both.
			string embedShareText = _credentials.EmbedShareText[document.ContentType];
			string embedCode;

			if (string.IsNullOrEmpty(embedShareText))
				embedCode = string.Empty;
			else
				try
				{
					embedCode =
						String.Format(embedShareText, document.MediaIdOnServer, document.ServerSize.Width, document.ServerSize.Height);
				}
				catch (System.FormatException)
				{
					// A malformed template is reported as AuthenticationException, so it surfaces
					// together with the other credential errors.
					throw new AuthenticationException("The embed template is in an invalid format");
				}

			return embedCode;
		}

		public void ValidateCredentials()
		{
			try
			{
				// Validation is a full connect and login, closed again in the finally block;
				// nothing is transferred.
				Connect();
				Login();				
			}
			catch (FtpIOException ex)
			{
				throw new NetworkException("", ex);				
			}
			catch (FtpTimeoutException ex)
			{
				throw new NetworkException("", ex);				
			}
			finally
			{
				if(_client.Connected)
					_client.Disconnect();
			}
		}
		#endregion IShareTarget Implementation
	}
}

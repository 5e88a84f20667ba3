/*
 * Shares content by copying its media file to a local path. The document's MediaIdOnServer is the
 * full destination path, and the URL returned for it is that same path. Before using a directory,
 * the target proves it can create and delete a file there, and it reports a failure as
 * AuthenticationException. Uploads never overwrite an existing file: a taken name gets a suffix
 * from _001 to _999.
 */
using System;
using System.Windows;
using System.IO;

using Size = System.Windows.Size;
using Point = System.Windows.Point;

namespace ObsaDex.Jing.Engine
{
	public class SaveTarget : IShareTarget
	{
		IFileApi _fileApi;
		SaveCredentials _credentials = new SaveCredentials();

		public SaveTarget(IFileApi fileApi)
		{
			this._fileApi = fileApi;
		}

		#region IShareTarget Members

		protected virtual void OnProgressChanged(TransferProgressEventArgs e)
		{
			if (ProgressChanged != null)
				ProgressChanged(this, e);
		}

		public event EventHandler<TransferProgressEventArgs> ProgressChanged;

		public IShareCredentials Credentials
		{
			get { return _credentials; }
			set
			{
				// A value of any other type is ignored, and the current credentials stay in place.
				SaveCredentials credentialsClone = value as SaveCredentials;
				if (credentialsClone != null)
				{
					_credentials = credentialsClone;
				}
			}
		}

		/// <summary>
		/// This is ignored.
		/// </summary>
		public void ValidateVersion()
		{}

		/// <summary>
		/// Deletes a file from the local HD.
		/// </summary>
		/// <param name="fullPath">Full path to file to delete</param>
		public void DeleteMedia(string fullPath)
		{
			if (string.IsNullOrEmpty(fullPath))
				throw new ArgumentNullException("mediaId can not be null");
			// Access is checked first, so a bad directory gives AuthenticationException even when
			// the file is missing.
			ValidateCanAccessTarget(fullPath);

			if (!_fileApi.File_Exists(fullPath))
				throw new MediaNotFoundException("File does not exists");

			_fileApi.File_Delete(fullPath);
		}

		/// <summary>
		/// Whether or not a file is on HD
		/// </summary>
		/// <param name="fullPath">Full path to the file</param>
		/// <returns></returns>
		public bool IsMediaOnServer(string fullPath)
		{
			if (string.IsNullOrEmpty(fullPath))
				throw new ArgumentNullException("mediaId can not be null");
			// Unlike the other methods, this one does not check directory access.
			return _fileApi.File_Exists(fullPath);
		}

		/// <summary>
		/// Saves the document to local HD
		/// </summary>
		/// <param name="document">The document to save</param>
		public string UploadMedia(IContentDocument document)
		{
			if (document == null)
				throw new ArgumentNullException("Document can not be null");
			ValidateCanAccessTarget(document.MediaIdOnServer);

			string fullPath = document.MediaIdOnServer;
			string directory = Path.GetDirectoryName(fullPath);
			string tempFileNameWithoutExtension = Path.GetFileNameWithoutExtension(fullPath);
			string extension = Path.GetExtension(fullPath);
			
			//Only create 999 appended versions
			int MAX_APPENDS = 1000;
			// Example: if shot.png is taken and shot_001.png is free, the first pass moves to
			// shot_001.png and the second pass finds it free and stops. Suffixes always grow from
			// the original base name.
			for(int i = 1; i < MAX_APPENDS; i ++)
			{
				if (!_fileApi.File_Exists(fullPath))
				{
					break;
				}
				fullPath = Path.Combine(directory, tempFileNameWithoutExtension + "_" + i.ToString("000") + extension);
			}

			// Progress is reported twice on the same args object: zero bytes before the copy, and
			// the full length of the source file after it.
			long size = _fileApi.File_Length(document.FullPathToMediaFile);
			TransferProgressEventArgs progressEvent = new TransferProgressEventArgs(0,size);

			OnProgressChanged(progressEvent);
			this._fileApi.File_Copy(document.FullPathToMediaFile, fullPath);
			progressEvent.BytesTransfered = size; 
			OnProgressChanged(progressEvent);
			return fullPath;
		}

		public string GetUrl(IContentDocument document)
		{
			if (document == null)
				throw new ArgumentNullException("Document can not be null");
			ValidateCanAccessTarget(document.MediaIdOnServer);

			string fullPath = document.MediaIdOnServer;
			// The URL is the path itself, returned only if the file still exists; GetEmbed returns
			// the same value.
			if (!IsMediaOnServer(fullPath))
				throw new MediaNotFoundException();

			return document.MediaIdOnServer;
		}

		public string GetEmbed(IContentDocument document)
		{
			return GetUrl(document);
		}

		/// <summary>
		/// This is ignored.
		/// </summary>
		public void ValidateCredentials()
		{
			return;
		}
		#endregion

		private void ValidateCanAccessTarget(string fullPath)
		{
			String directory = Path.GetDirectoryName(fullPath) + @"\";
			if (!_fileApi.Directory_Exists(directory))
				throw new AuthenticationException("Directory is not valid");

			// Try to get read/write access to the directory
			bool isValidPath = false;
			// A random name keeps the probe file from clashing with an existing file.
			String tempFile = Path.GetRandomFileName();
			String filePath = directory + tempFile;
			try
			{
				// The empty using block closes the stream at once, so the probe file can then be
				// deleted.
				using( _fileApi.File_Create(filePath)){}

				isValidPath = _fileApi.File_Exists(filePath);
				if (isValidPath)
				{
					_fileApi.File_Delete(filePath);
					isValidPath |= !_fileApi.File_Exists(filePath);
				}
			}
			catch (IOException ex)
			{
				throw new AuthenticationException("Unable to get read/write access to directory", ex);
			}

			if (!isValidPath)
				throw new AuthenticationException("Unable to get read/write access to directory");
		}
	}
}

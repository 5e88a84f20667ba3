using System;
using System.Windows;

namespace ObsaDex.Jing.Engine
{
	public class CopyTarget : IShareTarget
	{
		private CopyCredentials _credentials = new CopyCredentials();

		/// <summary>
		/// Creates a new CopyTarget.
		/// </summary>
		public CopyTarget()
		{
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
				CopyCredentials credentialsClone = value as CopyCredentials;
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
		{ }

		/// <summary>
		/// This is ignored.
		/// </summary>
		public void DeleteMedia(string mediaId)
		{
		}

		/// <summary>
		/// This is ignored.
		/// </summary>
		public bool IsMediaOnServer(string mediaId)
		{
			return false;
		}

		/// <summary>
		/// Checks that the document can be put on the clipboard.
		/// </summary>
		/// <param name="document">This must be an IImageDocument</param>
		public string UploadMedia(IContentDocument document)
		{
			if (document == null)
				throw new ArgumentNullException("Document can not be null");
			
			IImageDocument image = document as IImageDocument;
			if (image == null)
				throw new InvalidOperationException("The document must be an IImageDocument to be put on the clipboard.");

			return "Upload does not apply";
		}

		public string GetUrl(IContentDocument document)
		{
			throw new NotImplementedException("GetUrl and GetEmbed should never be called on CopyTarget.");
		}

		public string GetEmbed(IContentDocument document)
		{
			throw new NotImplementedException("GetUrl and GetEmbed should never be called on CopyTarget.");
		}

		/// <summary>
		/// This is ignored.
		/// </summary>
		public void ValidateCredentials()
		{
		}

		#endregion
	}
}

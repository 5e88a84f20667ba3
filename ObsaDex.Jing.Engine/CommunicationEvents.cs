/*
 * Argument types for the communication manager's events: a login request the handler can cancel,
 * the lists of deleted and undeletable documents, a share's results or error, and transfer
 * progress that carries a cancel request back to the target. The manager fills each one in before
 * it raises the event.
 */
namespace ObsaDex.Jing.Engine
{
	public class CredentialsRequiredEventArgs : System.EventArgs
	{
		private bool _canceled = false;
		private ShareTargetType _target;
		private IShareCredentials _credentials;

		public CredentialsRequiredEventArgs()
		{}

		/// <summary>
		/// Setting this makes the manager give up on the login with an AuthenticationException
		/// instead of prompting again.
		/// </summary>
		public bool Canceled
		{
			get { return _canceled; }
			set { _canceled = value; }
		}

		public ShareTargetType Target
		{
			get { return _target; }
			set { _target = value; }
		}

		public IShareCredentials Credentials
		{
			get { return _credentials; }
			set { _credentials = value; }
		}
	}

	public class DeleteCompletedEventArgs : System.EventArgs
	{
		private System.Collections.Generic.List<UndeletableDocument> _documentsNotDeleted =
			new System.Collections.Generic.List<UndeletableDocument>();

		private System.Collections.Generic.List<IContentDocument> _documentsDeleted =
			new System.Collections.Generic.List<IContentDocument>();

		public DeleteCompletedEventArgs()
		{}

		/// <summary>
		/// Documents with nothing on a server, and documents whose media was already gone, are
		/// listed here as deleted too.
		/// </summary>
		public System.Collections.Generic.List<UndeletableDocument> DocumentsNotDeleted
		{
			get { return _documentsNotDeleted; }
			set { _documentsNotDeleted = value; }
		}
		
		public System.Collections.Generic.List<IContentDocument> DocumentsDeleted
		{
			get { return _documentsDeleted; }
			set { _documentsDeleted = value; }
		}
	}

	public class ShareCompletedEventArgs : System.EventArgs
	{
		private IContentDocument _document;
		private CommunicationManager.ShareReturnType _returnType;
		public string Url;
		public string EmbedCode;
		/// <summary>
		/// Null on success. On failure it holds the original exception, while Url and EmbedCode
		/// keep whatever was fetched before the failure.
		/// </summary>
		public System.Exception Error;

		public IContentDocument Document
		{
			get { return _document; }
			set { _document = value; }
		}

		public CommunicationManager.ShareReturnType ReturnType
		{
			get { return _returnType; }
			set { _returnType = value; }
		}
	}

	public class TransferProgressEventArgs : System.EventArgs
	{
		public long BytesTransfered;
		public long TotalBytesToTransfer;
		
		private bool _transferCanceled = false;

		public TransferProgressEventArgs(long bytesTransfered, long totalBytesToTranfer)
		{
			BytesTransfered = bytesTransfered;
			TotalBytesToTransfer = totalBytesToTranfer;
		}

		/// <summary>
		/// Only the manager can set this, through CancelTransfer, and it does so only while a
		/// target is reporting progress with a cancel pending.
		/// </summary>
		public bool TransferCanceled
		{
			get { return _transferCanceled; }
		}

		internal void CancelTransfer()
		{
			_transferCanceled = true;
		}
	}

	/// <summary>
	/// Pairs a document with the reason it was kept; the manager always gives "Could not log in".
	/// </summary>
	public class UndeletableDocument
	{
		private IContentDocument _document;
		private string _reasonForNotBeingDeleted;

		public UndeletableDocument(IContentDocument doc, string reason)
		{
			_document = doc;
			_reasonForNotBeingDeleted = reason;
		}

		public IContentDocument Document
		{
			get { return _document; }
		}

		public string ReasonForNotBeingDeleted
		{
			get { return _reasonForNotBeingDeleted; }
		}
	}
}

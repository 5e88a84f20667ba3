/*
 * Carries the choices made in a capture preview (title, share target, server id, edited image,
 * cancel flag, share return type) as write-only state, then applies them to a content document.
 * The caller sets the properties first, then calls SaveToDataStore and ShareDocument. Each of
 * those throws ShareTargetException unless its event field is assigned. SaveToDataStore chooses
 * between discarding the document, updating it in place, or saving a changed copy, and raises
 * AddToHistoryEvent only when content is newly persisted to history. ShareDocument raises
 * ShareEvent and turns a handler's cancel into ShareCanceledException.
 */
using System;
using System.Windows.Media.Imaging;

namespace ObsaDex.Jing.Engine
{
	public class PreviewWindowHelper
	{
		/// <summary>
		/// Raised with the persisted document whenever a document is written as a new history
		/// entry; it must be assigned before SaveToDataStore is called.
		/// </summary>
		public EventHandler<CaptureEventArgs> AddToHistoryEvent;
		/// <summary>
		/// Raised by ShareDocument; a handler may set Canceled on the args to abort the share.
		/// </summary>
		public EventHandler<CaptureEventArgs> ShareEvent;

		#region Properties (8)

		public bool IsNewCapture
		{
			get
			{
				return _isNewCapture;
			}
			set
			{
				_isNewCapture = value;
			}
		}

		public bool WasCancelled
		{
			set
			{
				_wasCancelled = value;
			}
		}

		public CommunicationManager.ShareReturnType ReturnType
		{
			set
			{
				_returnType = value;
			}
		}

		public string Title
		{
			set
			{
				_title = value;
			}
		}

		public string MediaIdOnServer
		{
			set
			{
				_mediaIdOnServer = value;
			}
		}

		public ShareTargetType ShareTarget
		{
			set
			{
				_shareTarget = value;
			}
		}

		public bool ImageHasBeenChanged
		{
			set
			{
				_imageHasBeenChanged = value;
			}
		}
		public BitmapSource ChangedImage
		{
			set
			{
				_changedImage = value;
			}
		}

		#endregion Properties

		#region Methods (3)

		/// <summary>
		/// This will save to disk and update the db if needed.
		/// </summary>
		/// <param name="document"></param>
		public void SaveToDataStore(ref IContentDocument document)
		{
			// This check runs before the cancel path, so even a cancelled save throws when no
			// history handler is set.
			if (AddToHistoryEvent == null)
			{
				throw new ShareTargetException("AddToHistoryEvent cannot be null");
			}

			// On cancel, a new capture has no other owner, so its content is deleted; an existing
			// capture is left untouched.
			if (_wasCancelled)
			{
				if (_isNewCapture)
				{
					document.DeleteContent();
				}

				return;
			}

			// New captures and documents that were never shared (ShareTarget None) are updated in
			// place rather than copied.
			if (_isNewCapture || (document.ShareTarget == ShareTargetType.None))
			{
				document.Title = _title;
				document.MediaIdOnServer = _mediaIdOnServer;
				document.ShareTarget = _shareTarget;
				// The edited image is applied only to image documents that implement
				// IImageDocument; other documents keep their content.
				if (_imageHasBeenChanged && document.ContentType == ContentType.Image)
				{
					IImageDocument imageDoc = document as IImageDocument;
					if (imageDoc != null)
					{
						imageDoc.Image = _changedImage;
					}
				}

				// there is no doc in the data store
				if (_isNewCapture)
				{
					SaveToDiskAndHistory(document);
				}
				else
				{
					document.PersistContent();
				}

				return;
			}

			// An existing shared document is copied only when something differs. A changed server
			// id counts on its own only for the Save target: with the same title and target Save,
			// a new id gives a copy, while the same change under another target leaves the
			// document as it is.
			if ((document.Title != _title) || (document.ShareTarget != _shareTarget) || (_imageHasBeenChanged) ||
				((document.MediaIdOnServer != _mediaIdOnServer) && (_shareTarget == ShareTargetType.Save)))
			{
				IContentDocument newDoc = document.Clone();
				newDoc.Title = _title;
				newDoc.MediaIdOnServer = _mediaIdOnServer;
				newDoc.ShareTarget = _shareTarget;
				if (_imageHasBeenChanged && newDoc.ContentType == ContentType.Image)
				{
					IImageDocument imageDoc = newDoc as IImageDocument;
					if (imageDoc != null)
					{
						imageDoc.Image = _changedImage;
					}
				}

				// The ref parameter hands the new copy back, so later steps such as ShareDocument
				// work on it instead of the original.
				document = newDoc;

				SaveToDiskAndHistory(document);
			}
		}

		/// <summary>
		/// Content is persisted first, so the history handler receives a document whose content is
		/// already stored.
		/// </summary>
		private void SaveToDiskAndHistory(IContentDocument doc)
		{
			doc.PersistContent();
			var args = new CaptureEventArgs(doc);
			AddToHistoryEvent(this, args);
		}

		public void ShareDocument(IContentDocument document)
		{
			if (ShareEvent == null)
			{
				throw new ShareTargetException("ShareEvent cannot be null");
			}

			// Nothing is shared after a cancelled preview or when no return type was chosen.
			if (_wasCancelled || (_returnType == CommunicationManager.ShareReturnType.None))
			{
				return;
			}

			var args = new CaptureEventArgs(document);
			args.ShareReturnType = _returnType;
			ShareEvent(this, args);

			// Canceled is read back from the same args object that the handlers received.
			if (args.Canceled)
			{
				throw new ShareCanceledException("Share was canceled");
			}
		}

		#endregion Methods

		#region Fields (8)

		private bool _isNewCapture;
		private bool _wasCancelled;
		private CommunicationManager.ShareReturnType _returnType;
		private string _title;
		private string _mediaIdOnServer;
		private ShareTargetType _shareTarget;
		private bool _imageHasBeenChanged;
		private BitmapSource _changedImage;

		#endregion Fields
	}
}

/*
 * Routes sharing, deleting and settings for captured documents through one target object per
 * ShareTargetType, built once at construction and kept in a dictionary. ShareAsync checks the
 * version and credentials on the calling thread, prompting through CredentialsRequiredEvent until
 * login succeeds or is canceled. It then uploads and fetches the URL or embed code on a
 * BackgroundWorker and reports the result through ShareCompletedEvent. Delete runs synchronously
 * and sorts documents into deleted and not-deleted lists before raising DeleteCompletedEvent.
 * Every target's progress reports pass through one handler, which is also where CancelUpload takes
 * effect. Share settings and each target's credentials are read from and written to a single XML
 * element.
 */
namespace ObsaDex.Jing.Engine
{
	public class CommunicationManager
	{
		#region ShareInfo class
		/// <summary>
		/// Carries one share request into the worker and its results back out. On failure it
		/// travels inside BackgroundThreadException, so the completion handler still knows which
		/// document failed.
		/// </summary>
		private class ShareInfo
		{
			public IContentDocument document;
			public ShareReturnType returnType;
			public string Url;
			public string EmbedCode;

			public ShareInfo(IContentDocument document, ShareReturnType returnType)
			{
				this.document = document;
				this.returnType = returnType;
			}
		}
		#endregion
		#region Enumerations
		/// <summary>
		/// The bits combine: UrlAndEmbed is 0x03, so it tests nonzero against both Url and Embed.
		/// The background worker tests only the Url and Embed bits.
		/// </summary>
		[System.Flags]
		public enum ShareReturnType
		{
			None        = 0x00,
			Url         = 0x01,
			Embed       = 0x02,
			UrlAndEmbed = Url | Embed,
			Image       = 0x04
		};
		#endregion
		#region Fields
		/// <summary>
		/// ShareAsync and Delete refuse to run unless the login event and their completion event
		/// have handlers, because they invoke those events directly.
		/// </summary>
		public System.EventHandler<CredentialsRequiredEventArgs> CredentialsRequiredEvent;
		public System.EventHandler<DeleteCompletedEventArgs> DeleteCompletedEvent;
		public System.EventHandler<ShareCompletedEventArgs> ShareCompletedEvent;
		public System.EventHandler<TransferProgressEventArgs> ShareProgressEvent;
		/// <summary>
		/// Holds exactly one target per registered ShareTargetType. Every lookup indexes it
		/// directly, so a type that was never added, such as None in the default set, throws
		/// KeyNotFoundException.
		/// </summary>
		protected System.Collections.Generic.Dictionary<ShareTargetType, IShareTarget>
			_shareTargetDictionary = new System.Collections.Generic.Dictionary<ShareTargetType, IShareTarget>();
		/// <summary>
		/// A single worker means one share at a time; calling RunWorkerAsync while it is still busy
		/// throws InvalidOperationException.
		/// </summary>
		private System.ComponentModel.BackgroundWorker _uploadBackgroundWorker =
			new System.ComponentModel.BackgroundWorker();
		/// <summary>
		/// Set by CancelUpload and consumed by the next progress report, which clears it again, so
		/// one request cancels at most one transfer. Each share clears it as its work starts, so
		/// a request left over from an earlier share cancels nothing.
		/// </summary>
		private bool _cancelCurrentUpload = false;
		private bool _isSharingEnabled = true;
		private ShareTargetType _defaultImageShareTarget = ShareTargetType.Screencast;
		private ShareTargetType _defaultVideoShareTarget = ShareTargetType.Screencast;

		/// <summary>
		/// Only stored and persisted here; nothing in this class sets it when a share completes.
		/// </summary>
		private bool _hasShared = false;
		#endregion

		#region Initialization and Destruction
		/// <summary>
		/// Targets are built before the worker's events are wired. Every ShareAsync call reuses
		/// this same worker and these same handlers.
		/// </summary>
		public CommunicationManager()
		{
			InitializeShareTargets();

			_uploadBackgroundWorker.DoWork +=
				new System.ComponentModel.DoWorkEventHandler(BackgroundShareDoWork);
			_uploadBackgroundWorker.RunWorkerCompleted +=
				new System.ComponentModel.RunWorkerCompletedEventHandler(BackgroundShareCompleted);
		}

		/// <summary>
		/// Virtual so a derived manager can register different targets, and every target's
		/// ProgressChanged is routed to TargetProgressChangedHandler. Dictionary.Add throws if the
		/// same type is registered twice.
		/// </summary>
		protected virtual void InitializeShareTargets()
		{
			System.EventHandler<TransferProgressEventArgs> shareTargetProgressChangedEvent =
				new System.EventHandler<TransferProgressEventArgs>(TargetProgressChangedHandler);

			IShareTarget newTarget;

			//Screencast.com
			newTarget = new ScreencastTarget( new ScreencastApi());
			newTarget.ProgressChanged += shareTargetProgressChangedEvent;
			_shareTargetDictionary.Add(ShareTargetType.Screencast, newTarget);

			//File (Local save)
			newTarget = new FileTarget( new FileApi());
			newTarget.ProgressChanged += shareTargetProgressChangedEvent;
			_shareTargetDictionary.Add(ShareTargetType.File, newTarget);

			//Flickr
			newTarget = new FlickrTarget( new FlickrApi());
			newTarget.ProgressChanged += shareTargetProgressChangedEvent;
			_shareTargetDictionary.Add(ShareTargetType.Flickr, newTarget);

			//Ftp
			newTarget = new FtpTarget( new FtpClient());
			newTarget.ProgressChanged += shareTargetProgressChangedEvent;
			_shareTargetDictionary.Add(ShareTargetType.Ftp, newTarget);

			//Save
			newTarget = new SaveTarget( new FileApi());
			newTarget.ProgressChanged += shareTargetProgressChangedEvent;
			_shareTargetDictionary.Add(ShareTargetType.Save, newTarget);

			//Copy
			newTarget = new CopyTarget();
			newTarget.ProgressChanged += shareTargetProgressChangedEvent;
			_shareTargetDictionary.Add(ShareTargetType.Copy, newTarget);
		}

		/// <summary>
		/// This is one-way: nothing in this class turns sharing back on. From then on ShareAsync
		/// and Delete throw InvalidVersionException.
		/// </summary>
		public void DisableSharing()
		{
			_isSharingEnabled = false;
		}
		#endregion

		#region ManagerFunctionality
		public void CancelUpload()
		{
			_cancelCurrentUpload = true;
		}

		/// <summary>
		/// Runs on whatever thread the target reports from. Marking these args is the only route by
		/// which a pending cancel reaches the target.
		/// </summary>
		protected void TargetProgressChangedHandler(object sender, TransferProgressEventArgs e)
		{
			if (_cancelCurrentUpload)
			{
				e.CancelTransfer();
				_cancelCurrentUpload = false;
			}
			
			if (ShareProgressEvent != null)
			{
				ShareProgressEvent(this, e);
			}
		}
		#endregion

		#region Properties
		/// <summary>
		/// True only when the Screencast target's credentials are ScreencastCredentials with a
		/// non-empty authCode; any other credential type gives false.
		/// </summary>
		public bool HasJingAccount
		{
			get
			{
				bool jingAccount = false;
				if (_shareTargetDictionary[ShareTargetType.Screencast] != null)
				{
					ScreencastCredentials credentials =
						_shareTargetDictionary[ShareTargetType.Screencast].Credentials as ScreencastCredentials;

					jingAccount = ((credentials != null) && !string.IsNullOrEmpty(credentials.authCode));
				}

				return jingAccount;
			}
		}

		public bool HasShared
		{
			get { return _hasShared; }
			set { _hasShared = value; }
		}

		/// <summary>
		/// Specifies the default share target upon which to share an image.
		/// </summary>
		public ShareTargetType DefaultImageShareTarget
		{
			get { return _defaultImageShareTarget; }
			set { _defaultImageShareTarget = value; }
		}

		/// <summary>
		/// Specifies the default share target upon which to share a video.
		/// </summary>
		public ShareTargetType DefaultVideoShareTarget
		{
			get { return _defaultVideoShareTarget; }
			set { _defaultVideoShareTarget = value; }
		}
		#endregion

		#region Sharing
		/// <summary>
		/// The handler receives the target's current credentials object, and only Canceled is read
		/// back afterwards. New credentials therefore take effect only if the handler changes that
		/// object or calls SetCredentials. A cancel throws AuthenticationException wrapping the
		/// original failure, which ends the caller's retry loop.
		/// </summary>
		protected void PromptForLoginCredentials(ShareTargetType shareTarget,
			System.Exception origException)
		{
			CredentialsRequiredEventArgs credentialsEventArgs = new CredentialsRequiredEventArgs
			{
				Target = shareTarget,
				Credentials = _shareTargetDictionary[shareTarget].Credentials
			};

			CredentialsRequiredEvent(this, credentialsEventArgs);

			if (credentialsEventArgs.Canceled)
			{
				throw new AuthenticationException("Login event was canceled", origException);
			}
		}

		/// <summary>
		/// Validation and any login prompts run synchronously on the calling thread; only the
		/// upload and the URL or embed lookups run in the background. Failed checks throw to the
		/// caller rather than raising ShareCompletedEvent.
		/// </summary>
		public void ShareAsync(IContentDocument document, ShareReturnType shareData)
		{
			if (document == null)
			{
				throw new System.ArgumentNullException("document", "Document cannot be null");
			}
			if (CredentialsRequiredEvent == null)
			{
				throw new ShareTargetException("We aren't hooked up for the login event");
			}
			if (ShareCompletedEvent == null)
			{
				throw new ShareTargetException("ShareCompleted event is not hooked up");
			}
			if (_isSharingEnabled == false)
			{
				throw new InvalidVersionException("Sharing has been disabled probably because there is an update pending");
			}

            _shareTargetDictionary[document.ShareTarget].ValidateVersion();

			bool loginSuccesful = false;

			// Validation is retried after each prompt, so the user can correct wrong details
			// repeatedly. The loop ends only on success, or when a canceled prompt throws out of
			// ShareAsync.
			while (!loginSuccesful)
			{
				try
				{
					_shareTargetDictionary[document.ShareTarget].ValidateCredentials();
					loginSuccesful = true;
				}
				catch (AuthenticationException authException)
				{
					PromptForLoginCredentials(document.ShareTarget, authException);
				}
			}

			ShareInfo shareInfo = new ShareInfo(document, shareData);
			_uploadBackgroundWorker.RunWorkerAsync(shareInfo);
		}

		private void BackgroundShareDoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
		{
			ShareInfo shareInfo = e.Argument as ShareInfo;
			IContentDocument document = shareInfo.document;
			_cancelCurrentUpload = false;

			try
			{
				if (document != null)
				{
					//Upload the media if it hasn't been uploaded yet.
					if (string.IsNullOrEmpty(document.MediaIdOnServer) ||
						_shareTargetDictionary[document.ShareTarget].IsMediaOnServer(document.MediaIdOnServer) == false)
					{
						document.MediaIdOnServer = _shareTargetDictionary[document.ShareTarget].UploadMedia(document);
					}

					// Example: with UrlAndEmbed, 0x03 & 0x01 is 1 and 0x03 & 0x02 is 2, so both
					// the URL and the embed code are fetched.
					if ((shareInfo.returnType & ShareReturnType.Url) != 0)
					{
						shareInfo.Url = _shareTargetDictionary[document.ShareTarget].GetUrl(document);
					}

					if ((shareInfo.returnType & ShareReturnType.Embed) != 0)
					{
						shareInfo.EmbedCode = _shareTargetDictionary[document.ShareTarget].GetEmbed(document);
					}
				}
			}
			catch (System.Exception exc)
			{
				// Wrapping keeps shareInfo together with the error. BackgroundWorker hands the
				// thrown exception to the completion handler as e.Error, where the original is
				// recovered from InnerException.
				throw new BackgroundThreadException<ShareInfo>
					("There was an error while sharing", exc, shareInfo);
			}

			// Need to call the ShareCompleted even from the main UI thread.
			// The handler may need to do UI operations that would cause an exception.

			e.Result = shareInfo;
		}

		/// <summary>
		/// Reached on success and on failure alike, so ShareCompletedEvent fires once for each
		/// share that reached the worker. Any results gathered before a failure are still passed
		/// along.
		/// </summary>
		private void BackgroundShareCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
		{
			ShareInfo shareInfo;
			System.Exception exception = null;
			if (e.Error != null)
			{
				BackgroundThreadException<ShareInfo> threadException = e.Error as BackgroundThreadException<ShareInfo>;
				exception = e.Error.InnerException;
				shareInfo = threadException.ExceptionData;
			}
			else
			{
				shareInfo = e.Result as ShareInfo;
			}

			ShareCompletedEventArgs shareCompletedEventArgs = new ShareCompletedEventArgs();
			shareCompletedEventArgs.Document = shareInfo.document;
			shareCompletedEventArgs.Url = shareInfo.Url;
			shareCompletedEventArgs.EmbedCode = shareInfo.EmbedCode;
			shareCompletedEventArgs.ReturnType = shareInfo.returnType;
			shareCompletedEventArgs.Error = exception;

			ShareCompletedEvent(this, shareCompletedEventArgs);
		}
		#endregion

		#region Deleting
		/// <summary>
		/// Runs synchronously and raises DeleteCompletedEvent before returning. If the login prompt
		/// for a target is canceled, that target's remaining documents are marked undeletable
		/// without another prompt. For example, three documents on one target with the first prompt
		/// canceled give one prompt and three undeletable entries. Exceptions other than login
		/// failure and MediaNotFoundException escape, and the event is then not raised.
		/// </summary>
		public void Delete(System.Collections.Generic.List<IContentDocument> documentsToDelete)
		{
			if (CredentialsRequiredEvent == null)
			{
				throw new ShareTargetException("We aren't hooked up for the login event");
			}
			if (DeleteCompletedEvent == null)
			{
				throw new ShareTargetException("We aren't hooked up for the delete completed event");
			}

			if (_isSharingEnabled == false)
			{
				throw new InvalidVersionException("Sharing has been disabled probably because there is an update pending");
			}
            // check versions for all targets to be deleted!!
			System.Collections.Generic.Dictionary<ShareTargetType, bool> targets =
				new System.Collections.Generic.Dictionary<ShareTargetType, bool>();

			// The dictionary serves as a set, so each distinct target's version is checked once. A
			// failing check throws before any document is touched.
			foreach ( IContentDocument document in documentsToDelete)
			{
				if ((document.ShareTarget != ShareTargetType.None) &&
					(! targets.ContainsKey(document.ShareTarget)) )
				{
					targets.Add(document.ShareTarget, true);
					_shareTargetDictionary[document.ShareTarget].ValidateVersion();
				}
			}

			System.Collections.Generic.Dictionary<ShareTargetType, bool>
				shareTypesNotLoggedInDictionary = new System.Collections.Generic.Dictionary<ShareTargetType, bool>();

			System.Collections.Generic.List<UndeletableDocument> documentsNotDeleted =
				new System.Collections.Generic.List<UndeletableDocument>();

			System.Collections.Generic.List<IContentDocument> documentsDeleted =
				new System.Collections.Generic.List<IContentDocument>();

			foreach (IContentDocument document in documentsToDelete)
			{
				// Nothing on a server needs removing, so an unshared document or one without a
				// server id counts as deleted at once.
				if ((document.ShareTarget == ShareTargetType.None) ||
						string.IsNullOrEmpty(document.MediaIdOnServer) )
				{
					documentsDeleted.Add(document);
				}
				else if (shareTypesNotLoggedInDictionary.ContainsKey(document.ShareTarget))
				{
					documentsNotDeleted.Add(new UndeletableDocument(document, "Could not log in"));
				}
				else
				{
					bool deleteCompleted = false;

					// After a successful prompt the loop retries the delete. A canceled prompt
					// throws AuthenticationException from inside the inner catch; the outer catch
					// records an undeletable entry and remembers the target.
					while (! deleteCompleted)
					{
						try
						{
							try
							{
								_shareTargetDictionary[document.ShareTarget].DeleteMedia(document.MediaIdOnServer);
								documentsDeleted.Add(document);
								deleteCompleted = true;
							}
							catch (AuthenticationException authException)
							{
								PromptForLoginCredentials(document.ShareTarget, authException);
							}
						}
						catch (AuthenticationException)
						{
							shareTypesNotLoggedInDictionary[document.ShareTarget] = true;
							documentsNotDeleted.Add(new UndeletableDocument(document, "Could not log in"));
							deleteCompleted = true;
						}
						catch (MediaNotFoundException)
						{
							// Media already gone from the server counts as deleted.
							documentsDeleted.Add(document);
							deleteCompleted = true;
						}
					}
				}
			}

			DeleteCompletedEventArgs deleteCompletedEventArgs =
				new DeleteCompletedEventArgs();

			deleteCompletedEventArgs.DocumentsDeleted = documentsDeleted;
			deleteCompletedEventArgs.DocumentsNotDeleted = documentsNotDeleted;

			DeleteCompletedEvent(this, deleteCompletedEventArgs);
		}
		#endregion

		#region Persistence
		/// <summary>
		/// Reads the element that SaveShareSettings writes. Enum.Parse has no catch here, so an
		/// unknown target name throws. HasShared is compared against bool.TrueString exactly:
		/// "True" gives true and "true" gives false. Because SaveShareSettings writes
		/// bool.ToString, the value round-trips.
		/// </summary>
		public void LoadShareSettings(System.Xml.XPath.XPathNavigator navigator)
		{
			if (navigator == null)
			{
				throw new System.ArgumentNullException("XPathNavigator cannot be null");
			}

			System.Xml.XPath.XPathNavigator commRoot = navigator.SelectSingleNode("//CommunicationManager");
			string stringValue;
			System.Xml.XPath.XPathNavigator hasShared;
			
			if (commRoot != null)
			{
				stringValue = commRoot.GetAttribute("DefaultImageShareTarget", string.Empty);
				if (! string.IsNullOrEmpty(stringValue))
				{
					DefaultImageShareTarget =
						(ShareTargetType)System.Enum.Parse(typeof(ShareTargetType), stringValue);
				}

				stringValue = commRoot.GetAttribute("DefaultVideoShareTarget", string.Empty);
				if (! string.IsNullOrEmpty(stringValue))
				{
					DefaultVideoShareTarget =
						(ShareTargetType)System.Enum.Parse(typeof(ShareTargetType), stringValue);
				}

				stringValue = commRoot.GetAttribute("HasShared", string.Empty);
				if (!string.IsNullOrEmpty(stringValue))
				{
					_hasShared = (bool.TrueString == stringValue);
				}

				// Every target's credentials read from the same element, so each must pick out its
				// own data.
				foreach(IShareTarget target in _shareTargetDictionary.Values)
				{
					target.Credentials.LoadSettings(commRoot);
				}
			}
			else
			{
				// Just try the has shared and if it doesn't exist don't throw.
				hasShared = navigator.SelectSingleNode("//HasShared");
				_hasShared = (hasShared != null && (bool.TrueString == hasShared.Value));

				// This is a really old Jing file get them the Screencast Credentials
				commRoot = navigator.SelectSingleNode("//CommunicationMgr");
				// In this layout only the Screencast target's credentials are read; the default
				// targets and the other credentials keep their current values.
				if (commRoot != null)
				{
					_shareTargetDictionary[ShareTargetType.Screencast].Credentials.LoadSettings(commRoot);
				}

			}
		}

		/// <summary>
		/// Attributes are written first because an XmlWriter accepts them only before child
		/// content. Each target's credentials are written inside this element, so LoadShareSettings
		/// can hand it back to them.
		/// </summary>
		public void SaveShareSettings(System.Xml.XmlWriter writer)
		{
			if (writer == null)
			{
				throw new System.ArgumentNullException("XmlWriter cannot be null");
			}

			writer.WriteStartElement("CommunicationManager");
			writer.WriteAttributeString("DefaultImageShareTarget", DefaultImageShareTarget.ToString());
			writer.WriteAttributeString("DefaultVideoShareTarget", DefaultVideoShareTarget.ToString());
			writer.WriteAttributeString("HasShared", HasShared.ToString());
			foreach (IShareTarget target in _shareTargetDictionary.Values)
			{
				target.Credentials.SaveSettings(writer);
			}
			
			writer.WriteEndElement();
		}
		#endregion

		#region Settings
		/// <summary>
		/// Validates without prompting, so an AuthenticationException reaches the caller directly.
		/// </summary>
		public void ValidateCredentials(ShareTargetType targetToTest)
		{
			IShareTarget target = _shareTargetDictionary[targetToTest];
			target.ValidateCredentials();
		}

		public void SetCredentials(ShareTargetType target, IShareCredentials credentials)
		{
			_shareTargetDictionary[target].Credentials = credentials;
		}

		public IShareCredentials GetCredentials(ShareTargetType target)
		{
			return _shareTargetDictionary[target].Credentials;
		}

		/// <summary>
		/// Returns null when the target does not implement ICustomAccountSettingsTarget.
		/// </summary>
		public ICustomAccountSettingsTarget GetCustomAccountInterface(ShareTargetType target)
		{
			return _shareTargetDictionary[target] as ICustomAccountSettingsTarget;
		}
		#endregion
	}
}

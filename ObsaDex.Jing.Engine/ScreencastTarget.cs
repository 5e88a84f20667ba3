/*
 * Shares content documents through the hosting service using an injected IScreencastApi. It logs
 * in, uploads documents in chunks with progress and cancellation, looks up view URLs and embed
 * codes, deletes media, checks the server version and creates accounts. Most media operations
 * first call ValidateCanAccessTarget, which checks or obtains the auth code held in
 * ScreencastCredentials. Many then call GetJingGroupId, which finds or creates the user's shared
 * folder. The server id kept on a document is the media set id returned by UploadMedia. Service
 * errors are mostly translated into the engine's own exception types.
 */
using System;
using System.Collections.Generic;
using ObsaDex.Net.Rest;
using ObsaDex.Screencast.Api;
using ObsaDex.Screencast.Api.Admin.Account;
using ObsaDex.Screencast.Api.Auth;

namespace ObsaDex.Jing.Engine
{
	public class ScreencastTarget : IShareTarget, ICreateAccountTarget, ICustomAccountSettingsTarget
	{
		#region Properties (1)

		/// <summary>
		/// A value that is not a ScreencastCredentials is ignored silently, and the current
		/// credentials stay in place.
		/// </summary>
		public IShareCredentials Credentials
		{
			get
			{
				return _credentials;
			}
			set
			{
				ScreencastCredentials scDowncastCredentials = value as ScreencastCredentials;
				if (scDowncastCredentials != null)
				{
					_credentials = scDowncastCredentials;
				}
			}
		}

		#endregion Properties

		#region Methods (13)

		/// <summary>
		/// The constructor creates fresh credentials, so a caller must assign Credentials to reuse
		/// stored login state.
		/// </summary>
		public ScreencastTarget(IScreencastApi targetApi)
		{
			_credentials = new ScreencastCredentials();
			_shareApi = targetApi;
		}

		/// <summary>
		/// This method will check that we have an auth code, otherwise it will generate one
		/// </summary>
		private void ValidateCanAccessTarget()
		{
			// An existing auth code is checked with the server. An invalid code is cleared, and a
			// new one is obtained at once when a login and password are there; without them this
			// call returns normally with an empty code.
			if (!string.IsNullOrEmpty(_credentials.authCode))
			{
				try
				{
					CheckCodeInfo result = _shareApi.Auth_CheckCode(_credentials.authCode);
					if (!result.IsValid)
					{
						// the authcode needs to be replaced, we try our username/password now.
						_credentials.authCode = string.Empty;
						if (!string.IsNullOrEmpty(_credentials.LoginToAttempt) && !string.IsNullOrEmpty(_credentials.PasswordToAttempt))
						{
							ValidateCanAccessTarget();
						}
					}
				}
				catch (ScreencastException ex)
				{
					// Connection failures surface as NetworkException; any other service error
					// becomes AuthenticationException.
					CheckForFailedNetworkConnection(ex);
					throw new AuthenticationException("Error logging in to screencast", ex);
				}
			}
			else if (!string.IsNullOrEmpty(_credentials.LoginToAttempt) && !string.IsNullOrEmpty(_credentials.PasswordToAttempt))
			{
				try
				{
					// The login is an e-mail address, so the user name is looked up first without
					// an auth code. The password is then hashed to SHA-1 and exchanged for a code.
					_credentials.userInfo =
						_shareApi.User_GetInfo(new AccountIdentifier(_credentials.LoginToAttempt, AccountIdentifier.IdentifierType.Email), null);

					string hashedPassword = ObsaDex.Screencast.Net.Rest.Cryptography.Sha1StringHash(_credentials.PasswordToAttempt);

					_credentials.authCode =
						_shareApi.Auth_GetCode(_credentials.userInfo.UserName, hashedPassword, PasswordEncryption.EncryptedAsSHA1);
					// don't leave our password laying around
					_credentials.PasswordToAttempt = string.Empty;
				}
				catch (ScreencastException ex)
				{
					CheckForFailedNetworkConnection(ex);
					throw new AuthenticationException("Error logging in to screencast", ex);
				}
			}
			else
			{
				// This branch is reached when there is neither an auth code nor a complete e-mail
				// and password pair.
				throw new AuthenticationException("No auth code or credentials to generate and auth code");
			}
		}

		/// <summary>
		/// This throws only for FailedToConnect; for any other code it returns, so the caller can
		/// throw its own exception.
		/// </summary>
		private void CheckForFailedNetworkConnection(ScreencastException ex)
		{
			if (ex.Code == ScreencastException.ErrorCode.FailedToConnect)
			{
				throw new NetworkException("Could not connect to network", ex);
			}
		}

		/// <summary>
		/// Refreshes userInfo from the server, then looks up the folder named JingGroupName by user
		/// id. Any service error during the lookup is treated as not found, which leads to a new
		/// folder being created. Errors from creating the folder, setting its access or applying
		/// its branding are not caught and propagate.
		/// </summary>
		internal string GetJingGroupId()
		{
			string groupId = "";
			try
			{
				_credentials.userInfo =
					_shareApi.User_GetInfo(new AccountIdentifier(_credentials.userInfo.EmailAddress, AccountIdentifier.IdentifierType.Email),
					_credentials.authCode);

				groupId = _shareApi.MediaGroup_FindByUserAndTitle(_credentials.JingGroupName, new AccountIdentifier(_credentials.userInfo.UserId,
					AccountIdentifier.IdentifierType.UserId), _credentials.authCode);
			}
			catch (ScreencastException)
			{
				// this just means that we were not able to find the group
				groupId = "";
			}

			// if the folder does not exist, create it
			if (string.IsNullOrEmpty(groupId))
			{
				groupId = _shareApi.MediaGroup_Create(_credentials.JingGroupName, "Place for sharing Jing Files", _credentials.authCode);
				// set the folder to be public
				_shareApi.MediaGroup_SetAccess(groupId, Screencast.Api.Enumerations.PrivacyLevel.Public, _credentials.authCode);
				// set the jing branding for this folder
				_shareApi.Customization_MediaGroup_SetCustomizationGuidFromTemplate(groupId, _credentials.JingGroupTemplateName, _credentials.authCode);
			}
			return groupId;
		}

		#endregion Methods

		#region Fields (4)

		private IScreencastApi _shareApi;
		/// <summary>
		/// This is the upper bound for one upload chunk; the effective size is the smaller of this
		/// value and the server's limit.
		/// </summary>
		private readonly int MaxUploadChunkSize = 65536;
		private ScreencastCredentials _credentials = new ScreencastCredentials();
		/// <summary>
		/// ValidateVersion compares only the major number.
		/// </summary>
		private Version _supportedVersion = new Version(3, 0);
		#endregion Fields

        /// <summary>
        /// Deletes a media set from Screencast based on the supplied <c>mediaId</c>.
        /// </summary>
        /// <exception cref="ArgumentNullException">
        /// <c>mediaId</c> cannot be <c>null</c> or <c>String.Empty</c>.
        /// </exception>
        public void DeleteMedia(string mediaId)
        {
            if (string.IsNullOrEmpty(mediaId))
            {
                throw new ArgumentNullException("mediaId", "Cannot be null or empty");
            }
            ValidateCanAccessTarget();

            bool wasDeleted = false;
            try
            {
                wasDeleted = _shareApi.MediaSet_Delete(mediaId, _credentials.authCode);
            }
            catch (ScreencastException ex)
            {
                if (ex.Code == ScreencastException.ErrorCode.NoMediaSet)
                {
                    throw new MediaNotFoundException("Media set was not found");
                }
                throw;
            }

            // A NoMediaSet error and a false result both become MediaNotFoundException. Other
            // service errors reach the caller as they are.
            if (!wasDeleted)
            {
                throw new MediaNotFoundException("Media set was not found");
            }
        
        }

		#region Events (1)

		/// <summary>
		/// Raised synchronously on the uploading thread with one shared args object; a handler can
		/// set TransferCanceled on it to stop the upload after the current chunk.
		/// </summary>
		public event EventHandler<TransferProgressEventArgs> ProgressChanged;

		// Wrap event invocations inside a protected virtual method
		// to allow derived classes to override the event invocation behavior
		protected virtual void OnProgressChanged(TransferProgressEventArgs e)
		{
			// Copy to a temporary variable to be thread-safe.
			EventHandler<TransferProgressEventArgs> handler = ProgressChanged;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		#endregion Events

		#region Methods (3)

		/// <summary>
		/// Checks that the given media resource is on the server.
		/// </summary>
		/// <exception cref="ArgumentNullException">
		/// <c>mediaSetId</c> cannot be <c>null</c>
		/// </exception>
		public bool IsMediaOnServer(string mediaSetId)
		{
			// The screencast.com API will report the media does not
			// exist if it is passed null or String.Empty
			if (string.IsNullOrEmpty(mediaSetId))
			{
				// Null or empty is rejected here because the service would only report it as
				// missing.
				throw new ArgumentNullException("mediaSetId");
			}
			ValidateCanAccessTarget();

			bool wasMediaFound = false;

			// GetJingGroupId may create the folder as a side effect, even though this method only
			// reads.
			string groupId = GetJingGroupId();
			try
			{
				ObsaDex.Screencast.Api.MediaSet.MediaSetInfo info = _shareApi.MediaSet_GetInfo(mediaSetId, groupId, null, null);
				if (info != null)
				{
					wasMediaFound = true;
				}
			}
			catch (ScreencastException ex)
			{
				// Only MediaSetNotFound yields false; any other service error is rethrown to the
				// caller.
				if (ex.Code == ScreencastException.ErrorCode.MediaSetNotFound)
				{
					wasMediaFound = false;
				}
				else
				{
					throw;
				}
			}
			return wasMediaFound;
		}


		/// <summary>
		/// This will upload the media to screencast.com and return a Uri to that media that someone can view in a browser.
		/// This interacts with the api to the screencast.com site and allows you to not worry about "grouping" the items correctly.
		/// Instead just pass in the document's stream.
		/// </summary>
		/// <exception cref="ArgumentNullException">
		/// <c>document</c> cannot be <c>null</c>
		/// </exception>
		public string UploadMedia(IContentDocument document)
		{
			if (document == null)
			{
				throw new ArgumentNullException("document");
			}

			ValidateCanAccessTarget();
			// get the id of the JING folder for this user
			string groupId = GetJingGroupId();
			// A new media set is created and placed in the folder before any data is sent. Its id,
			// not the upload's media id, is what this method returns.
			string mediaSetId = _shareApi.MediaSet_Create(document.Title, "", _credentials.authCode);
			_shareApi.MediaGroup_AddMediaSet(groupId, mediaSetId, _credentials.authCode);

			int dataLength = (int)document.MediaStream.Length;
			string mediaId;
			try
			{
				// Expired accounts and accounts over their storage quota get dedicated exceptions;
				// other service errors are rethrown.
				mediaId = _shareApi.Upload_BeginUpload(document.MediaStream.Length, document.FilenameForServer, mediaSetId, (int)document.ServerSize.Width,
						(int)document.ServerSize.Height, _credentials.authCode);
			}
			catch (ScreencastException ex)
			{
				if (ex.Code == ScreencastException.ErrorCode.VIdierDatabaseUserExpired)
				{
					throw new UserAccountExpiredException("User account is expired", ex);
				}
				else if (ex.Code == ScreencastException.ErrorCode.VIdierDatabaseOverDiskUsage)
				{
					throw new UserOverDiskLimitException("Account is over storage limit", ex);
				}
				else
				{
					throw ex;
				}
			}

			// For example, a server limit of 1048576 gives 65536-byte chunks, and a 150000-byte
			// file is sent as 65536, 65536 and 18928 bytes.
			int maxChunksize = Math.Min(_shareApi.Upload_GetMaxChunkSize(), MaxUploadChunkSize);

			int sendPointer = 0;
			// A zero-progress report goes out before the first chunk, so a handler can cancel
			// before any data is sent.
			TransferProgressEventArgs progress = new TransferProgressEventArgs(sendPointer, dataLength);
			OnProgressChanged(progress);
			while ((sendPointer < dataLength) && !progress.TransferCanceled)
			{
				int offSet = sendPointer;
				int chunkSize = Math.Min(maxChunksize, dataLength - sendPointer);
				// The pointer advances by the count the server reports as appended, not by
				// chunkSize, and that value becomes the next offset.
				sendPointer += _shareApi.Upload_AppendData(mediaId, chunkSize, offSet, document.MediaStream, _credentials.authCode);
				progress.BytesTransfered = sendPointer;
				OnProgressChanged(progress);
			}

			// report final progress
			progress.BytesTransfered = sendPointer;
			OnProgressChanged(progress);

			// On cancel, the new media set is deleted before ShareCanceledException is thrown, so
			// the partly sent set is removed from the folder.
			if (progress.TransferCanceled)
			{
				// delete the mediaset we created. - this should work but is merely cleaning up.
				_shareApi.MediaSet_Delete(mediaSetId, _credentials.authCode);
				throw new ShareCanceledException("Share was canceled by user");
			}

			// The uploaded file is made the set's default media only when every byte was accepted;
			// the duration is passed as 0.
			if (sendPointer == dataLength)
			{
				_shareApi.MediaSet_SetDefaultMedia(mediaSetId, mediaId, document.FilenameForServer, (int)document.ServerSize.Width,
						(int)document.ServerSize.Height, 0, _credentials.authCode);
			}

			// just return the MediaSet ID - we have to recreate the URL later
			// so it just makes simple (and its what we store in the db now)
			return mediaSetId;
		}

		/// <summary>
		/// This will return the Url to a media set that has already been created.
		/// This method will go to the 3.0 servers.
		/// </summary>
		/// <exception cref="ArgumentNullException">
		/// <c>document</c> cannot be <c>null</c>
		/// </exception>
		public string GetUrl(IContentDocument document)
		{
			if (document == null)
			{
				throw new ArgumentNullException("document");
			}

			// get the media id from the doc (for 3.0 it is the MediaSet)
			string mediaSetId = document.MediaIdOnServer;

			ValidateCanAccessTarget();

			string url = "";
			// MediaSet_GetUrl takes the folder id as well as the set id, so the folder is found or
			// created first.
			string groupId = GetJingGroupId();
			try
			{
				// now get the url from the media set - so for 1.0, we need the imageid, for 3.0 we just need the MediaSet
				url = _shareApi.MediaSet_GetUrl(mediaSetId, groupId, _credentials.authCode);
			}
			catch (ScreencastException)
			{
				url = "";
				// Any service error here is reported as MediaNotFoundException without the inner
				// exception.
				throw new MediaNotFoundException();
			}

			// the URLs we get from screencast.com are a bit funny
			// so we need to normailze them.
			if (url.Contains("http://www.scr"))
			{
				// This drops the www label from the host; URLs without it are returned unchanged.
				url = url.Replace("http://www.scr", "http://scr");
			}

			return url;
		}

		public string GetEmbed(IContentDocument document)
		{
			if (document == null)
			{
				throw new ArgumentNullException("document");
			}

			// get the media id from the doc (for 3.0 it is the MediaSet)
			string mediaSetId = document.MediaIdOnServer;

			ValidateCanAccessTarget();

			string embed = "";
			string groupId = GetJingGroupId();
			try
			{
				// The embed code belongs to the set's default media, which UploadMedia assigns
				// after a complete upload, so the set info is fetched first to get that media id.
				ObsaDex.Screencast.Api.MediaSet.MediaSetInfo info = _shareApi.MediaSet_GetInfo(mediaSetId, _credentials.authCode);
				embed = _shareApi.Media_GetEmbedCode(info.DefaultMediaId, groupId, string.Empty, _credentials.authCode);
			}
			catch (ScreencastException ex)
			{
				// Any service error, including a missing set, becomes MediaNotFoundException with
				// the original error as the inner exception.
				throw new MediaNotFoundException("Error in ScreencastTarget.GetEmbed", ex);
			}

			return embed;
		}

		public void ValidateVersion()
		{
			// For example, a server reporting 3.2 passes, while 4.0 throws
			// InvalidVersionException.
			Version version = _shareApi.Info_Version();
			if (version.Major != _supportedVersion.Major)
			{
				throw new InvalidVersionException("Screencast.com version is '" + version.Major + "', Jing supports '" + _supportedVersion.Major + "'");
			}
		}


		/// <summary>
		/// This is the public entry for checking the stored login; it throws the same exceptions as
		/// the login step of any other operation.
		/// </summary>
		public void ValidateCredentials()
		{
			ValidateCanAccessTarget();
		}


		/// <summary>
		/// Creates, activates and notifies a new account in sequence. A failure at any step stops
		/// the rest, and steps already done are not undone. The method returns true or throws; it
		/// never returns false.
		/// </summary>
		public bool CreateAccount(string userName, string email, string country, string password)
		{
			try
			{
				_shareApi.Admin_User_Create(userName, email, country, password, ObsaDex.Screencast.Api.Enumerations.AccountAccessLevel.Plus, ObsaDex.Screencast.Api.Enumerations.AccountLevel.PlusTwelve);
				string activateCode = _shareApi.Admin_User_CreateActivateCode(userName);
				_shareApi.Admin_User_ActivateUser(userName, activateCode);

				// Send the user a welcome email.
				_shareApi.Admin_Notify_SendActivateEmail(userName, _credentials.authCode);
			}
			catch (ObsaDex.Screencast.Api.ScreencastException ex)
			{
				CheckForFailedNetworkConnection(ex); // network - failed to connect
				throw (ex);
			}
			return true;
		}

		/// <summary>
		/// On success, the empty list made first is replaced by the server's list; on failure the
		/// error is rethrown, so that empty list is never returned.
		/// </summary>
		public IList<Country> GetCountryList()
		{
			IList<Country> countryList = new List<Country>();

			try
			{
				countryList = _shareApi.Admin_Account_GetCountryList(_credentials.authCode);
			}
			catch (ObsaDex.Screencast.Api.ScreencastException ex)
			{
				CheckForFailedNetworkConnection(ex); // network - failed to connect
				throw (ex);
			}

			return countryList;
		}

		#endregion Methods
	}
}

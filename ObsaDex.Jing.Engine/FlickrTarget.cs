/*
 * Publishes screenshots to Flickr through IFlickrApi, using token authorization instead of a user
 * name and password. Every server operation first validates the stored token. If the token is
 * missing or rejected, the credentials get a new frob and authorization URL, and
 * AuthenticationException is thrown. The caller then sends the user to that URL and calls
 * GetUpdatedAuthToken to trade the frob for a token. The credentials' token-changed event keeps
 * the client's token in step. Web failures become NetworkException, codes 98 and 108 become
 * AuthenticationException, and code 1 means the photo is missing.
 */
using System;
using System.IO;
using FlickrNet;

namespace ObsaDex.Jing.Engine
{
	// Flickr.com support
	// Does not support Username or Password
	// Requires authentication without Username and Password.  It gets an AuthToken and caches that.
	public class FlickrTarget : IShareTarget, IUrlAuthTarget, ICustomAccountSettingsTarget
	{
		private FlickrCredentials _credentials = new FlickrCredentials();
		private IFlickrApi _flickrApi;
		/// <summary>
		/// Set by UploadMedia before sending and read by the progress relay as the total. It is
		/// shared per instance, so overlapping uploads would share one total.
		/// </summary>
		private long _documentLength;

		public FlickrTarget( IFlickrApi flickrApi )
		{
			if( flickrApi == null )
				throw new ArgumentNullException( "flickrApi cannot be null" );

			_flickrApi = flickrApi;

			// From here on, any change to the stored token is pushed into the API client, and
			// library upload progress becomes this target's progress.
			_credentials.AuthTokenChangedEvent += OnAuthTokenChanged;
			_flickrApi.OnUploadProgress += Flickr_OnUploadProgress;
		}

		#region Events
		public event EventHandler<TransferProgressEventArgs> ProgressChanged;

		protected virtual void OnProgressChanged( TransferProgressEventArgs e )
		{
			if( ProgressChanged != null )
			{
				ProgressChanged( this, e );
			}
		}
		#endregion

		#region Flickr Api events
		/// <summary>
		/// We just need to relay the upload progress of the Flickr API as our own progress.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Flickr_OnUploadProgress( object sender, FlickrNet.UploadProgressEventArgs e )
		{
			// The byte count comes from the library and the total from _documentLength. For a
			// 5000-byte document, a library report of 2500 becomes 2500 of 5000.
			TransferProgressEventArgs progressArgs = new TransferProgressEventArgs( e.Bytes, _documentLength );
			OnProgressChanged( progressArgs );
		}
		#endregion

		#region Private methods
		/// <summary>
		/// Validates whether our user is properly logged in through the Flickr API and we can use it to perform other actions like upload
		/// ValidateAuthCode(auth_token) 
		/// </summary>
		private void ValidateCanAccessTarget()
		{
			// The inner try maps library errors to engine exceptions. The outer catch handles
			// every AuthenticationException, including those ValidateAuthCode throws directly for
			// a missing or mismatched token. It prepares a new authorization before rethrowing.
			// NetworkException passes through without changing the credentials.
			try
			{
				try
				{
					ValidateAuthCode();
				}
				catch( FlickrNet.FlickrWebException e )
				{
					//Network issue
					throw new NetworkException( "Flickr Server is unavailable", e );
				}
				catch( FlickrNet.FlickrApiException e )
				{
					// Per the inline comments, 98 is an invalid token and 108 an invalid frob. Any
					// other API code is rethrown unchanged.
					if( e.Code == 98 )//invalid auth_token
					{
						throw new AuthenticationException( "Could not get auth token", e );
					}
					if( e.Code == 108 )// invalid frob
					{
						throw new AuthenticationException( "Invalid Frob", e );
					}
					//a second attempt might correct the error ?
					throw;
				}
			}
			catch( AuthenticationException )
			{
				//failed to authenticate, this is an identical situation to that of not having the authorize token.
				//fill the credentials with a frob, and auth_url.
				FillAuthUrlInfo();
				// Rethrows the original exception after the credentials hold a fresh frob and URL,
				// so the caller can start authorization at once.
				throw;
			}

		}

		/// <summary>
		/// Clears the client's token first so the frob request is not made with the rejected token.
		/// The stored AuthToken is left unchanged. Delete-level permission is requested because
		/// DeleteMedia removes photos.
		/// </summary>
		private void FillAuthUrlInfo()
		{
			//unset the Authorization token to authenticate.
			_flickrApi.SetAuthToken( null );
			_credentials.Frob = _flickrApi.Flickr_AuthGetFrob();
			_credentials.AuthUrl = _flickrApi.Flickr_AuthCalcUrl( _credentials.Frob, FlickrNet.AuthLevel.Delete );
		}

		/// <summary>
		/// Does nothing without a frob, meaning GetUrlForAuth was not called or the frob was
		/// already exchanged. The token request fails if the user has not yet approved the
		/// authorization URL.
		/// </summary>
		private void FillAuthTokenInfo()
		{
			//fill the credentials with an auth_token to write on the next upload, if desired.
			if( !string.IsNullOrEmpty( _credentials.Frob ) )
			{
				//fetch a token using the numbers we got from the last URL, our frob.
				FlickrNet.Auth authData = _flickrApi.Flickr_AuthGetToken( _credentials.Frob );

				//stuff the credentials
				_credentials.AuthToken = authData.Token;
				// Assigning AuthToken above raises the change event, which already updates the
				// client. The explicit SetAuthToken below also covers the case where the token
				// equals the stored one, so no event is raised.
				_credentials.ConnectedUser = _flickrApi.GetUsernameFromAuth( authData );

				//set the authtoken within the dll.
				//last time we had tried to set the authtoken before this had happened...
				//apparently this did not work on its own.
				_flickrApi.SetAuthToken( _credentials.AuthToken );


				//set frob to null since we've changed to a valid auth token.
				_credentials.Frob = null;
				// Clearing both makes a repeated GetUpdatedAuthToken call do nothing.
				_credentials.AuthUrl = null;
			}
		}
		#endregion

		#region IShareTarget Members

		public IShareCredentials Credentials
		{
			get
			{
				return _credentials;
			}
			// Moves the token-changed handler from the old credentials to the new ones, so only
			// the current credentials drive the client, and pushes their token to the client. Null
			// or non-Flickr values are ignored.
			set
			{
				FlickrCredentials flickrCredentials = value as FlickrCredentials;

				if( flickrCredentials != null )
				{
					_credentials.AuthTokenChangedEvent -= OnAuthTokenChanged;
					flickrCredentials.AuthTokenChangedEvent += OnAuthTokenChanged;
					_credentials = flickrCredentials;
					_flickrApi.SetAuthToken( _credentials.AuthToken );
				}
			}
		}

		public void ValidateVersion()
		{
			//not used for this class
		}

		/// <summary>
		/// The existence check below also validates access, and the access check after it asks the
		/// server about the token a second time. An unknown id gives MediaNotFoundException whose
		/// message is just "mediaId".
		/// </summary>
		public void DeleteMedia( string mediaId )
		{
			if( String.IsNullOrEmpty( mediaId ) )
				throw new ArgumentNullException( "mediaId" );

			//we should have a photo to delete...
			if( !IsMediaOnServer( mediaId ) )
				throw new MediaNotFoundException( "mediaId" );

			ValidateCanAccessTarget();

			try
			{
				//if we have a photo block on flickr, delete it.
				_flickrApi.Flickr_PhotosDelete( mediaId );
			}
			catch( FlickrNet.FlickrApiException e )
			{
				if( e.Code == 98 )//invalid auth_token
				{
					throw new AuthenticationException( "Could not get auth token", e );
				}
				if( e.Code == 108 )// invalid frob
				{
					throw new AuthenticationException( "Invalid Frob", e );
				}
				//a second attempt might correct the error ?
				throw;
			}
			catch( FlickrNet.FlickrWebException e )
			{
				//Network issue
				throw new NetworkException( "Flickr Server is unavailable", e );
			}
		}

		/// <summary>
		/// Returns false only when the server answers code 1, photo not found. Token and network
		/// problems throw instead of returning false.
		/// </summary>
		public bool IsMediaOnServer( string mediaId )
		{
			if( string.IsNullOrEmpty( mediaId ) )
				throw new ArgumentNullException( "mediaId" );

			ValidateCanAccessTarget();

			FlickrNet.PhotoInfo info = null;
			try
			{
				//if we have a photo block on flickr, get its info.
				info = _flickrApi.Flickr_PhotosGetInfo( mediaId );
			}
			catch( FlickrNet.FlickrApiException e )
			{
				if( e.Code == 98 )//invalid auth_token
				{
					throw new AuthenticationException( "Could not get auth token", e );
				}
				if( e.Code == 108 )// invalid frob
				{
					throw new AuthenticationException( "Invalid Frob", e );
				}
				if( e.Code == 1 ) //does not exist
				{
					info = null;
				}
				else
				{
					//a second attempt might correct the error ?
					throw;
				}
			}
			catch( FlickrNet.FlickrWebException e )
			{
				//Network issue
				throw new NetworkException( "Flickr Server is unavailable", e );
			}

			//return success....
			return ( info != null );
		}

		/// <summary>
		/// Access is validated first, so an authentication failure leaves a frob and URL ready
		/// before anything is sent. The privacy flags are converted to the 0 or 1 values the upload
		/// call takes. Progress is raised at zero, then from library events, then at the full
		/// length.
		/// </summary>
		public string UploadMedia( IContentDocument document )
		{
			#region parameter validation...
			ValidateCanAccessTarget();

			#region constant video properties for jing
			string title = document.Title;
			string description = "Captured and shared with the Jing Project";
			string fullPath = document.FullPathToMediaFile;
			// The quotes keep the two words together as a single Flickr tag.
			string tags = "\"Jing Project\"";
			FlickrNet.ContentType contentType = FlickrNet.ContentType.Screenshot;
			bool isPublic = _credentials.IsPublic;
			bool isFamily = _credentials.IsFamily;
			bool isFriend = _credentials.IsFriend;
			SafetyLevel safetyLevel = SafetyLevel.None;
			HiddenFromSearch hiddenFromSearch = HiddenFromSearch.None;
			string photoId = null;
			#endregion

			#endregion

			try
			{
				int documentLength = ( int )document.MediaStream.Length;
				_documentLength = documentLength;
				TransferProgressEventArgs progressArgs = new TransferProgressEventArgs( 0, documentLength );
				OnProgressChanged( progressArgs );

				int isPublicInt = isPublic ? 1 : 0;
				int isFamilyInt = isFamily ? 1 : 0;
				int isFriendInt = isFriend ? 1 : 0;

				//our stream based interface which is the only one we use...
				photoId = _flickrApi.Flickr_UploadPicture( document.MediaStream, //valid stream from document
				title, //valid title is required
				description, //however we like it
				tags, //jing default tag
				isPublicInt, isFamilyInt, isFriendInt, //friends and family settings
				contentType, //screenshot type
				safetyLevel, //not a safety issue
				hiddenFromSearch ); //don't hide from making (public) search


				//post-upload triggers progress==100%
				progressArgs.BytesTransfered = documentLength;
				OnProgressChanged( progressArgs );
			}
			catch( FlickrNet.FlickrWebException e )
			{
				//Network issue
				throw new NetworkException( "Flickr Server is unavailable", e );
			}
			catch( FlickrNet.FlickrApiException e )
			{
				if( e.Code == 98 )//invalid auth_token
				{
					throw new AuthenticationException( "Could not get auth token", e );
				}
				if( e.Code == 108 )// invalid frob
				{
					throw new AuthenticationException( "Invalid Frob", e );
				}
				//a second attempt might correct the error ?
				throw;
			}
			
			//File was succesfully uploaded as photoId
			//Don't let photoset handle crash this function.
			if( !string.IsNullOrEmpty( photoId ) )
			{
				AddToPhotoset( photoId );
			}

			return photoId;
		}

		/// <summary>
		/// IsMediaOnServer validates access and confirms the photo, then the info is fetched again
		/// to read its page URL. An empty MediaIdOnServer ends in ArgumentNullException from that
		/// check.
		/// </summary>
		public string GetUrl( IContentDocument document )
		{
			string url = string.Empty;
			if( IsMediaOnServer( document.MediaIdOnServer ) )
			{
				try
				{
					FlickrNet.PhotoInfo oPhotoInfo = _flickrApi.Flickr_PhotosGetInfo( document.MediaIdOnServer );
					url = _flickrApi.GetWebUrlFromPhotoInfo( oPhotoInfo );
				}
				catch( FlickrNet.FlickrWebException e )
				{
					//Network issue
					throw new NetworkException( "Flickr Server is unavailable", e );
				}
				catch( FlickrNet.FlickrApiException e )
				{
					if( e.Code == 98 )//invalid auth_token
					{
						throw new AuthenticationException( "Could not get auth token", e );
					}
					if( e.Code == 108 )// invalid frob
					{
						throw new AuthenticationException( "Invalid Frob", e );
					}
					if( e.Code == 1 )// photo not found
					{
						throw new MediaNotFoundException( "Media not found", e );
					}
					//a second attempt might correct the error ?
					throw;
				}
			}
			else
			{
				throw new MediaNotFoundException( "Media not found" );
			}

			return url;
		}


		public string GetEmbed( IContentDocument document )
		{
			string embed = string.Empty;
			if( IsMediaOnServer( document.MediaIdOnServer ) )
			{
				try
				{
					FlickrNet.PhotoInfo oPhotoInfo = _flickrApi.Flickr_PhotosGetInfo( document.MediaIdOnServer );
					string url = _flickrApi.GetWebUrlFromPhotoInfo( oPhotoInfo );

					string urlMedium = oPhotoInfo.MediumUrl;

					// Builds a link to the photo's page around its medium-size image. For example,
					// page P with image M gives <a href="P"><img src="M" /></a>.
					embed = string.Format( "<a href=\"{0}\"><img src=\"{1}\" /></a>", url, urlMedium );
				}
				catch( FlickrNet.FlickrWebException e )
				{
					//Network issue
					throw new NetworkException( "Flickr Server is unavailable", e );
				}
				catch( FlickrNet.FlickrApiException e )
				{
					if( e.Code == 98 )//invalid auth_token
					{
						throw new AuthenticationException( "Could not get auth token", e );
					}
					if( e.Code == 108 )// invalid frob
					{
						throw new AuthenticationException( "Invalid Frob", e );
					}
					if( e.Code == 1 )// photo not found
					{
						throw new MediaNotFoundException( "Media not found", e );
					}
					//a second attempt might correct the error ?
					throw;
				}
			}
			else
			{
				throw new MediaNotFoundException( "Media not found" );
			}

			return embed;
		}

		public void ValidateCredentials()
		{
			ValidateCanAccessTarget();
		}

		/// <summary>
		/// An empty token throws before any network call. The server's answer must echo the stored
		/// token exactly. The AuthenticationException thrown inside the try is not one of the
		/// caught library types, so it propagates.
		/// </summary>
		private void ValidateAuthCode()
		{
			if( string.IsNullOrEmpty( _credentials.AuthToken ) )
			{
				throw new AuthenticationException( "No AuthToken in credentials." );
			}

			FlickrNet.Auth auth = null;
			try
			{
				auth = _flickrApi.Flickr_AuthCheckToken( _credentials.AuthToken );
				if( auth.Token != _credentials.AuthToken )
				{
					throw new AuthenticationException( "Invalid Auth Token" );
				}
			}
			catch( FlickrNet.FlickrWebException e )
			{
				//Network issue
				throw new NetworkException( "Flickr Server is unavailable", e );
			}
			catch( FlickrNet.FlickrApiException e )
			{
				if( e.Code == 98 )//invalid auth_token
				{
					throw new AuthenticationException( "Could not get auth token", e );
				}
				if( e.Code == 108 )// invalid frob
				{
					throw new AuthenticationException( "Invalid Frob", e );
				}
			}
		}
		#endregion

		private void OnAuthTokenChanged( string newToken )
		{
			_flickrApi.SetAuthToken( newToken );
		}

		/// <summary>
		/// When no photoset id is stored, a set is created with this photo as its primary photo. A
		/// FlickrException during creation leaves the id empty, so the add step is skipped and the
		/// next upload tries to create a set again.
		/// </summary>
		private void AddToPhotoset( string photoId )
		{
			if( string.IsNullOrEmpty( photoId ) )
				throw new ArgumentNullException( "photoId" );

			//if we don't have a photoset yet ... let's create one!
			if( string.IsNullOrEmpty( _credentials.PhotosetId ) )
			{
				try
				{
					FlickrNet.Photoset photoset = _flickrApi.Flickr_PhotosetsCreate( _credentials.PhotosetTitle, photoId );
					// The new id goes into the credentials, so it is saved with the settings and
					// later uploads join the same set.
					_credentials.PhotosetId = photoset.PhotosetId;
				}
				catch( FlickrException )
				{
				}
			}

			//if we've successfully created a photoset, add the photo to it.
			if( !string.IsNullOrEmpty( _credentials.PhotosetId ) )
			{
				try
				{
					_flickrApi.Flickr_PhotosetsAddPhoto( _credentials.PhotosetId, photoId );
				}
				catch( FlickrException )
				{
				}
			}
		}

		#region IUrlAuthTarget Members

		/// <summary>
		/// First authorization step. Afterwards the caller reads Frob and AuthUrl from the
		/// credentials and shows the URL to the user.
		/// </summary>
		public void GetUrlForAuth()
		{
			FillAuthUrlInfo();
		}

		/// <summary>
		/// Second step, called after the user has approved the URL. On success the credentials hold
		/// the token and user name.
		/// </summary>
		public void GetUpdatedAuthToken()
		{
			FillAuthTokenInfo();
		}

		#endregion
	}
}

/*
 * Adapts the FlickrNet Flickr client to IFlickrApi, so FlickrTarget can run against a substitute
 * in tests. Each member forwards to one library call or property. A single client serves every
 * call, so a token set through SetAuthToken applies to all later requests. The library's upload
 * progress is re-raised with this adapter as the sender.
 */
using System;
using FlickrNet;
using System.IO;

namespace ObsaDex.Jing.Engine
{
	//Flickr API implementation
	//implements the low level API to Flickr.
	internal class FlickrApi : IFlickrApi
	{
		#region variables
		private Flickr _flickr;
		#endregion

		#region events
		/// <summary>
		/// Raised while UploadPicture is sending bytes. FlickrTarget turns each notice into its own
		/// ProgressChanged event.
		/// </summary>
		public event Flickr.UploadProgressHandler OnUploadProgress;

		private void OnUploadProgressHandler( object sender, FlickrNet.UploadProgressEventArgs e )
		{
			if( OnUploadProgress != null )
			{
				OnUploadProgress( this, e );
			}
		}
		#endregion

		#region construction
		public FlickrApi()
		{
			// The client is created once, with the application's key and shared secret. It is
			// subscribed to progress here, so uploads are relayed from the first call.
			_flickr = new Flickr( "FLICKR_API_KEY_PLACEHOLDER", "FLICKR_SHARED_SECRET_PLACEHOLDER" );
			_flickr.OnUploadProgress += new Flickr.UploadProgressHandler( OnUploadProgressHandler );
		}
		#endregion

		#region IFlickrApi Members

		public void Flickr_PhotosDelete( string photoId )
		{
			_flickr.PhotosDelete( photoId );
		}

		public FlickrNet.PhotoInfo Flickr_PhotosGetInfo( string photoId )
		{
			return _flickr.PhotosGetInfo( photoId );
		}

		public string Flickr_UploadPicture( Stream stream, string title, string description, string tags, int isPublic, int isFamily, int isFriend, FlickrNet.ContentType contentType,
			SafetyLevel safetyLevel, FlickrNet.HiddenFromSearch hiddenFromSearch )
		{
			return _flickr.UploadPicture( stream, title, description, tags, isPublic, isFamily, isFriend, contentType, safetyLevel, hiddenFromSearch );
		}

		public FlickrNet.Auth Flickr_AuthCheckToken( string token )
		{
			return _flickr.AuthCheckToken( token );
		}

		public string GetWebUrlFromPhotoInfo( FlickrNet.PhotoInfo info )
		{
			return info.WebUrl;
		}

		public FlickrNet.Auth Flickr_AuthGetToken( string frob )
		{
			return _flickr.AuthGetToken( frob );
		}

		public string Flickr_AuthGetFrob()
		{
			return _flickr.AuthGetFrob();
		}

		public string Flickr_AuthCalcUrl( String frob, AuthLevel authLevel )
		{
			return _flickr.AuthCalcUrl( frob, authLevel );
		}

		public FlickrNet.Photoset Flickr_PhotosetsCreate( string title, string primaryPhotoId )
		{
			return _flickr.PhotosetsCreate( title, primaryPhotoId );
		}

		public void Flickr_PhotosetsAddPhoto( string photosetId, string photoId )
		{
			_flickr.PhotosetsAddPhoto( photosetId, photoId );
		}

		/// <summary>
		/// Expects an Auth whose User is filled in, which AuthGetToken returns after the user
		/// approves access.
		/// </summary>
		public string GetUsernameFromAuth( FlickrNet.Auth auth )
		{
			return auth.User.Username;
		}

		/// <summary>
		/// Passing null clears the client's token. FlickrTarget does this before requesting a frob.
		/// </summary>
		public void SetAuthToken( string token )
		{
			_flickr.AuthToken = token;
		}

		#endregion

	}
}

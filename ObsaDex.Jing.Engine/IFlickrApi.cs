/*
 * Flickr operations over FlickrNet types: photo upload, info and delete, photosets, and the frob
 * login, where Flickr_AuthGetFrob's frob yields a sign-in URL and then an Auth token.
 */
using System.IO;
using FlickrNet;

namespace ObsaDex.Jing.Engine
{
	public interface IFlickrApi
	{
		void Flickr_PhotosDelete( string photoId );
		PhotoInfo Flickr_PhotosGetInfo( string photoId );
		/// <summary>
		/// isPublic, isFamily and isFriend are integer flags, as in Flickr's upload API, where 1
		/// grants access and 0 withholds it.
		/// </summary>
		string Flickr_UploadPicture( Stream stream, string title, string description, string tags, int isPublic, int isFamily, int isFriend, FlickrNet.ContentType contentType, SafetyLevel safetyLevel, HiddenFromSearch hiddenFromSearch );
		Auth Flickr_AuthCheckToken( string token );
		Auth Flickr_AuthGetToken( string frob);
		string Flickr_AuthGetFrob();
		string Flickr_AuthCalcUrl( string frob, AuthLevel authLevel );
		Photoset Flickr_PhotosetsCreate( string title, string primaryPhotoId );
		void Flickr_PhotosetsAddPhoto( string photosetId, string photoId );
		void SetAuthToken( string token );
		string GetWebUrlFromPhotoInfo( PhotoInfo info );
		string GetUsernameFromAuth( Auth auth );
		event Flickr.UploadProgressHandler OnUploadProgress;
	}
}

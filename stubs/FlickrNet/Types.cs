/*
 * Stand-in for the FlickrNet library and the Flickr service, neither of which can be had here: the
 * values, results and errors that the engine uses.
 */
using System;

namespace FlickrNet
{
	public enum AuthLevel
	{
		Delete
	}

	public enum ContentType
	{
		Screenshot
	}

	public enum SafetyLevel
	{
		None
	}

	public enum HiddenFromSearch
	{
		None
	}

	public class User
	{
		public string Username;
	}

	public class Auth
	{
		public string Token;
		public User User;
	}

	public class PhotoInfo
	{
		public string WebUrl;
		public string MediumUrl;
	}

	public class Photoset
	{
		public string PhotosetId;
	}

	public class UploadProgressEventArgs : EventArgs
	{
		public long Bytes;
	}

	[Serializable]
	public class FlickrException : Exception
	{
		public FlickrException( string message ) : base( message ) { }
	}

	/// <summary>
	/// The service refused the call; Code is its error number.
	/// </summary>
	[Serializable]
	public class FlickrApiException : FlickrException
	{
		private int _code;

		public FlickrApiException( int code, string message ) : base( message )
		{
			_code = code;
		}

		public int Code
		{
			get { return _code; }
		}
	}

	/// <summary>
	/// The service could not be reached.
	/// </summary>
	[Serializable]
	public class FlickrWebException : FlickrException
	{
		public FlickrWebException( string message ) : base( message ) { }
	}
}

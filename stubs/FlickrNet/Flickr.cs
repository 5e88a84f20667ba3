/*
 * Stand-in for the FlickrNet library and the Flickr service, neither of which can be had here.
 * The service's state is the process's, shared by every Flickr object: frobs handed out, tokens,
 * photos and photosets. Sign-in is a plain stand-in with one account: a frob that it handed out is
 * turned into a token once, with no user to approve it. Errors carry the service's codes: 1 for a
 * missing photo or photoset, 98 for an unknown token, 108 for an unknown or spent frob.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace FlickrNet
{
	public class Flickr
	{
		public delegate void UploadProgressHandler( object sender, UploadProgressEventArgs e );

		#region service state
		private class StoredPhoto
		{
			public PhotoInfo Info;
			public string Title;
			public string Tags;
			public int IsPublic, IsFamily, IsFriend;
			public byte[] Data;
		}

		private const string AuthAddress = "https://www.flickr.com/services/auth/";
		private const string PhotoPageAddress = "https://www.flickr.com/photos/";
		private const string ImageAddress = "https://live.staticflickr.com/";
		private const int UploadPieceSize = 8192;

		private static readonly User Account = new User { Username = "standin" };
		private static readonly object Lock = new object();
		private static readonly HashSet<string> Frobs = new HashSet<string>();
		private static readonly HashSet<string> Tokens = new HashSet<string>();
		private static readonly Dictionary<string, StoredPhoto> Photos = new Dictionary<string, StoredPhoto>();
		private static readonly Dictionary<string, List<string>> Photosets = new Dictionary<string, List<string>>();
		private static long _lastId = 5000000000;
		#endregion

		private string _apiKey;

		public event UploadProgressHandler OnUploadProgress;

		public Flickr( string apiKey, string sharedSecret )
		{
			_apiKey = apiKey;
		}

		/// <summary>
		/// The token that uploads, deletes and photoset changes act under.
		/// </summary>
		public string AuthToken { get; set; }

		private static string NewId()
		{
			return ( ++_lastId ).ToString();
		}

		private void RequireToken()
		{
			if( AuthToken == null || !Tokens.Contains( AuthToken ) )
				throw new FlickrApiException( 98, "Invalid auth token" );
		}

		private static StoredPhoto PhotoOf( string photoId )
		{
			StoredPhoto photo;
			if( photoId == null || !Photos.TryGetValue( photoId, out photo ) )
				throw new FlickrApiException( 1, "Photo not found" );
			return photo;
		}

		#region authorization
		public string AuthGetFrob()
		{
			lock( Lock )
			{
				string frob = Guid.NewGuid().ToString( "N" ) + "-" + NewId();
				Frobs.Add( frob );
				return frob;
			}
		}

		/// <summary>
		/// The address where a user would approve the frob for the given level.
		/// </summary>
		public string AuthCalcUrl( string frob, AuthLevel authLevel )
		{
			return AuthAddress + "?api_key=" + Uri.EscapeDataString( _apiKey ) + "&perms=" +
				authLevel.ToString().ToLowerInvariant() + "&frob=" + Uri.EscapeDataString( frob );
		}

		public Auth AuthGetToken( string frob )
		{
			lock( Lock )
			{
				if( frob == null || !Frobs.Remove( frob ) )
					throw new FlickrApiException( 108, "Invalid frob" );

				string token = Guid.NewGuid().ToString( "N" ) + "-" + NewId();
				Tokens.Add( token );
				return new Auth { Token = token, User = Account };
			}
		}

		public Auth AuthCheckToken( string token )
		{
			lock( Lock )
			{
				if( token == null || !Tokens.Contains( token ) )
					throw new FlickrApiException( 98, "Invalid auth token" );
				return new Auth { Token = token, User = Account };
			}
		}
		#endregion

		#region photos
		/// <summary>
		/// Reads the stream in pieces, reporting the bytes read so far after each, and keeps the
		/// photo. Returns its new id.
		/// </summary>
		public string UploadPicture( Stream stream, string title, string description, string tags, int isPublic, int isFamily,
			int isFriend, ContentType contentType, SafetyLevel safetyLevel, HiddenFromSearch hiddenFromSearch )
		{
			lock( Lock )
			{
				RequireToken();
			}

			MemoryStream data = new MemoryStream();
			byte[] buffer = new byte[ UploadPieceSize ];
			int read;
			while( ( read = stream.Read( buffer, 0, buffer.Length ) ) > 0 )
			{
				data.Write( buffer, 0, read );
				if( OnUploadProgress != null )
					OnUploadProgress( this, new UploadProgressEventArgs { Bytes = data.Length } );
			}

			lock( Lock )
			{
				string id = NewId();
				string secret = Guid.NewGuid().ToString( "N" ).Substring( 0, 10 );
				Photos.Add( id, new StoredPhoto
				{
					Info = new PhotoInfo
					{
						WebUrl = PhotoPageAddress + Account.Username + "/" + id + "/",
						MediumUrl = ImageAddress + id + "_" + secret + ".jpg"
					},
					Title = title,
					Tags = tags,
					IsPublic = isPublic,
					IsFamily = isFamily,
					IsFriend = isFriend,
					Data = data.ToArray()
				} );
				return id;
			}
		}

		public PhotoInfo PhotosGetInfo( string photoId )
		{
			lock( Lock )
			{
				return PhotoOf( photoId ).Info;
			}
		}

		public void PhotosDelete( string photoId )
		{
			lock( Lock )
			{
				RequireToken();
				PhotoOf( photoId );
				Photos.Remove( photoId );
				foreach( List<string> set in Photosets.Values )
				{
					set.Remove( photoId );
				}
			}
		}
		#endregion

		#region photosets
		public Photoset PhotosetsCreate( string title, string primaryPhotoId )
		{
			lock( Lock )
			{
				RequireToken();
				PhotoOf( primaryPhotoId );
				string id = NewId();
				Photosets.Add( id, new List<string> { primaryPhotoId } );
				return new Photoset { PhotosetId = id };
			}
		}

		public void PhotosetsAddPhoto( string photosetId, string photoId )
		{
			lock( Lock )
			{
				RequireToken();
				List<string> set;
				if( photosetId == null || !Photosets.TryGetValue( photosetId, out set ) )
					throw new FlickrApiException( 1, "Photoset not found" );
				PhotoOf( photoId );
				if( !set.Contains( photoId ) )
					set.Add( photoId );
			}
		}
		#endregion
	}
}

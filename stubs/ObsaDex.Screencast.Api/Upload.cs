/*
 * Stand-in for the hosting service's client library, which can't be had here: uploads in chunks
 * into the process's service state, under the account term and storage limit named in Service.cs.
 */
using System;
using System.IO;

namespace ObsaDex.Screencast.Api
{
	public static class Upload
	{
		/// <summary>
		/// Starts a media of dataLength bytes in the set and returns its id.
		/// </summary>
		public static string BeginUpload( long dataLength, string fileName, string mediaSetId, int width, int height, string authCode )
		{
			lock( Service.Lock )
			{
				AccountRecord account = Service.AccountOf( authCode );
				SetRecord set = Service.SetOf( mediaSetId, account, ScreencastException.ErrorCode.NoMediaSet );
				if( DateTime.UtcNow > account.Created.AddDays( Service.AccountTermDays ) )
					throw new ScreencastException( ScreencastException.ErrorCode.VIdierDatabaseUserExpired, "The account has expired" );
				if( account.StoredBytes + dataLength > Service.StorageLimitBytes )
					throw new ScreencastException( ScreencastException.ErrorCode.VIdierDatabaseOverDiskUsage, "The account is over its storage limit" );

				MediaRecord media = new MediaRecord { Id = Service.NewId(), Set = set, FileName = fileName, Width = width, Height = height };
				Service.Media.Add( media.Id, media );
				return media.Id;
			}
		}

		/// <summary>
		/// Reads dataLength bytes at offset of fileData into the media at the same offset, and
		/// returns how many it stored.
		/// </summary>
		public static int AppendData( string mediaId, int dataLength, long offset, Stream fileData, string authCode )
		{
			lock( Service.Lock )
			{
				AccountRecord account = Service.AccountOf( authCode );
				MediaRecord media;
				if( mediaId == null || !Service.Media.TryGetValue( mediaId, out media ) || media.Set.Owner != account )
					throw new ScreencastException( ScreencastException.ErrorCode.MediaNotFound, "No such media" );

				byte[] buffer = new byte[ dataLength ];
				fileData.Seek( offset, SeekOrigin.Begin );
				int stored = 0;
				int read;
				while( stored < dataLength && ( read = fileData.Read( buffer, stored, dataLength - stored ) ) > 0 )
				{
					stored += read;
				}

				long before = media.Data.Length;
				media.Data.Seek( offset, SeekOrigin.Begin );
				media.Data.Write( buffer, 0, stored );
				account.StoredBytes += media.Data.Length - before;
				return stored;
			}
		}

		public static int GetMaxChunkSize()
		{
			return Service.MaxChunkSize;
		}
	}

	public static class Media
	{
		/// <summary>
		/// Markup that shows the media at its address and size.
		/// </summary>
		public static string GetEmbedCode( string mediaId, string mediaGroupId, string password, string authCode )
		{
			lock( Service.Lock )
			{
				MediaRecord media;
				if( mediaId == null || !Service.Media.TryGetValue( mediaId, out media ) )
					throw new ScreencastException( ScreencastException.ErrorCode.MediaNotFound, "No such media" );

				string address = string.Format( "{0}/users/{1}/media/{2}/{3}", Service.SiteAddress,
					Uri.EscapeDataString( media.Set.Owner.UserName ), media.Id, Uri.EscapeDataString( media.FileName ) );
				return string.Format( "<iframe src=\"{0}\" width=\"{1}\" height=\"{2}\" frameborder=\"0\"></iframe>",
					address, media.Width, media.Height );
			}
		}
	}

	public static class Info
	{
		/// <summary>
		/// The version of the service's API.
		/// </summary>
		public static Version Version()
		{
			return new Version( 3, 1 );
		}
	}
}

/*
 * Stand-in for the hosting service's client library, which can't be had here: the media sets of
 * the process's service state, each owned by an account and placed in one of its folders.
 */
using System;

namespace ObsaDex.Screencast.Api.MediaSet
{
	public class MediaSetInfo
	{
		public string DefaultMediaId;
	}

	public static class MediaSet
	{
		public static string Create( string title, string description, string authCode )
		{
			lock( Service.Lock )
			{
				SetRecord set = new SetRecord { Id = Service.NewId(), Owner = Service.AccountOf( authCode ), Title = title };
				Service.Sets.Add( set.Id, set );
				return set.Id;
			}
		}

		/// <summary>
		/// Removes the set and its media; their bytes no longer count against the account's storage.
		/// </summary>
		public static bool Delete( string mediaSetId, string authCode )
		{
			lock( Service.Lock )
			{
				AccountRecord account = Service.AccountOf( authCode );
				SetRecord set = Service.SetOf( mediaSetId, account, ScreencastException.ErrorCode.NoMediaSet );
				foreach( MediaRecord media in new System.Collections.Generic.List<MediaRecord>( Service.Media.Values ) )
				{
					if( media.Set == set )
					{
						account.StoredBytes -= media.Data.Length;
						Service.Media.Remove( media.Id );
					}
				}
				Service.Sets.Remove( set.Id );
				return true;
			}
		}

		/// <summary>
		/// Looks the set up in the given folder; a set in another folder is not found there.
		/// </summary>
		public static MediaSetInfo GetInfo( string setId, string groupId, string password, string authCode )
		{
			lock( Service.Lock )
			{
				SetRecord set = Service.SetOf( setId, null, ScreencastException.ErrorCode.MediaSetNotFound );
				if( set.FolderId != groupId )
					throw new ScreencastException( ScreencastException.ErrorCode.MediaSetNotFound, "The media set is not in that folder" );
				return InfoOf( set );
			}
		}

		public static MediaSetInfo GetInfo( string setId, string authCode )
		{
			lock( Service.Lock )
			{
				return InfoOf( Service.SetOf( setId, Service.AccountOf( authCode ), ScreencastException.ErrorCode.MediaSetNotFound ) );
			}
		}

		private static MediaSetInfo InfoOf( SetRecord set )
		{
			return new MediaSetInfo { DefaultMediaId = set.DefaultMediaId };
		}

		/// <summary>
		/// The set's page: the account's folder on the service's site, then the set.
		/// </summary>
		public static string GetUrl( string mediaSetId, string groupId, string authCode )
		{
			lock( Service.Lock )
			{
				AccountRecord account = Service.AccountOf( authCode );
				SetRecord set = Service.SetOf( mediaSetId, account, ScreencastException.ErrorCode.MediaSetNotFound );
				FolderRecord folder = Service.FolderOf( groupId, account );
				if( set.FolderId != folder.Id )
					throw new ScreencastException( ScreencastException.ErrorCode.MediaSetNotFound, "The media set is not in that folder" );

				return string.Format( "{0}/users/{1}/folders/{2}/media/{3}", Service.SiteAddress,
					Uri.EscapeDataString( account.UserName ), Uri.EscapeDataString( folder.Title ), set.Id );
			}
		}

		public static bool SetDefaultMedia( string mediaSetId, string mediaId, string fileName, int width, int height, int duration,
			string authCode )
		{
			lock( Service.Lock )
			{
				SetRecord set = Service.SetOf( mediaSetId, Service.AccountOf( authCode ), ScreencastException.ErrorCode.NoMediaSet );
				MediaRecord media;
				if( !Service.Media.TryGetValue( mediaId, out media ) || media.Set != set )
					throw new ScreencastException( ScreencastException.ErrorCode.MediaNotFound, "The media is not in that set" );

				set.DefaultMediaId = media.Id;
				return true;
			}
		}
	}
}

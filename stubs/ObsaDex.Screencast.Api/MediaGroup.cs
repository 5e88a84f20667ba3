/*
 * Stand-in for the hosting service's client library, which can't be had here: the folders of the
 * process's service state, each owned by one account.
 */
using ObsaDex.Screencast.Api.Enumerations;

namespace ObsaDex.Screencast.Api
{
	public static class MediaGroup
	{
		public static string Create( string title, string description, string authCode )
		{
			lock( Service.Lock )
			{
				FolderRecord folder = new FolderRecord { Id = Service.NewId(), Owner = Service.AccountOf( authCode ), Title = title };
				Service.Folders.Add( folder.Id, folder );
				return folder.Id;
			}
		}

		/// <summary>
		/// The id of the named account's folder of that title.
		/// </summary>
		public static string FindByUserAndTitle( string title, AccountIdentifier accountId, string authCode )
		{
			lock( Service.Lock )
			{
				AccountRecord account = Service.FindAccount( accountId );
				foreach( FolderRecord folder in Service.Folders.Values )
				{
					if( folder.Owner == account && folder.Title == title )
						return folder.Id;
				}
				throw new ScreencastException( ScreencastException.ErrorCode.NoMediaGroup, "No folder of that title" );
			}
		}

		public static bool SetAccess( string mediaGroupId, PrivacyLevel access, string authCode )
		{
			lock( Service.Lock )
			{
				Service.FolderOf( mediaGroupId, Service.AccountOf( authCode ) ).Access = access;
				return true;
			}
		}

		/// <summary>
		/// Moves the set into the folder; a set is in one folder at a time.
		/// </summary>
		public static bool AddMediaSet( string mediaGroupId, string mediaSetId, string authCode )
		{
			lock( Service.Lock )
			{
				AccountRecord account = Service.AccountOf( authCode );
				FolderRecord folder = Service.FolderOf( mediaGroupId, account );
				Service.SetOf( mediaSetId, account, ScreencastException.ErrorCode.NoMediaSet ).FolderId = folder.Id;
				return true;
			}
		}
	}
}

namespace ObsaDex.Screencast.Api.Customization
{
	public static class MediaGroup
	{
		/// <summary>
		/// Keeps the template on the folder and returns the guid of the customization made from it.
		/// </summary>
		public static string SetCustomizationGuidFromTemplate( string mediaGroupId, string templateName, string authCode )
		{
			lock( Service.Lock )
			{
				Service.FolderOf( mediaGroupId, Service.AccountOf( authCode ) ).Template = templateName;
				return System.Guid.NewGuid().ToString();
			}
		}
	}
}

/*
 * Implements IScreencastApi by forwarding each call unchanged to the static methods of the hosting
 * service's client library, so callers such as ScreencastTarget can be given a substitute
 * implementation. The constructor sets process-wide static state in the REST layer: the URL
 * provider and the API key pair. That state is shared by every later call, so an instance must be
 * constructed before any API method is used; constructing another instance sets the same values
 * again. Results and ScreencastException failures pass straight through without handling.
 */
using System.Collections.Generic;
using System.IO;
using ObsaDex.Net.Rest;
using ObsaDex.Screencast.Api;
using ObsaDex.Screencast.Api.Admin.Account;
using ObsaDex.Screencast.Api.Auth;
using ObsaDex.Screencast.Api.MediaSet;
using ObsaDex.Screencast.Api.User;

namespace ObsaDex.Jing.Engine
{
	public class ScreencastApi : IScreencastApi
	{
		/// <summary>
		/// These static assignments affect every REST call in the process, not only calls made
		/// through this instance.
		/// </summary>
		public ScreencastApi()
		{
			// make sure the API URL is pointing to the correct adddress
			ObsaDex.Screencast.Net.Rest.ApiUrl.UrlProvider = new ScreencastServiceUrlProvider();

			// Jing apiKey
			ObsaDex.Screencast.Net.Rest.RestCall.ApiKey = "YOUR_API_KEY";

			// Jing secretKey
			Screencast.Net.Rest.RestCall.SecretKey = "YOUR_SECRET_KEY";
		}

		#region class ScreencastServiceUrlProvider

		/// <summary>
		/// Supplies the fixed base address of the service API to the REST layer.
		/// </summary>
		private class ScreencastServiceUrlProvider : IRestApiUrlProvider
		{
			public string ProvideUrl()
			{
				return "https://www.screencast.com/api/";
			}
		}

		#endregion class ScreencastServiceUrlProvider

		public string Media_GetEmbedCode(string mediaId, string mediaGroupId, string password, string authCode)
		{
			return Screencast.Api.Media.GetEmbedCode(mediaId, mediaGroupId, password, authCode);
		}

		public bool MediaSet_Delete(string mediaId, string authCode)
		{
			return MediaSet.Delete(mediaId, authCode);
		}

		public MediaSetInfo MediaSet_GetInfo(string setId, string groupId, string password, string authCode)
		{
			return MediaSet.GetInfo(setId, groupId, password, authCode);
		}

		public MediaSetInfo MediaSet_GetInfo(string setId, string authCode)
		{
			return MediaSet.GetInfo(setId, authCode);
		}

		public string MediaSet_GetUrl(string mediaSetId, string jingGroupId, string authCode)
		{
			return MediaSet.GetUrl(mediaSetId, jingGroupId, authCode);
		}

		public string MediaSet_Create(string title, string description, string authCode)
		{
			return MediaSet.Create(title, description, authCode);
		}

		public bool MediaSet_SetDefaultMedia(string mediaSetId, string mediaId, string fileName, int width, int height, int duration,
				string authCode)
		{
			return MediaSet.SetDefaultMedia(mediaSetId, mediaId, fileName, width, height, duration, authCode);
		}

		/// <summary>
		/// Starts a chunked upload and returns the server media id that later AppendData calls must
		/// pass.
		/// </summary>
		public string Upload_BeginUpload(long dataLength, string fileName, string mediaSetId, int width, int height, string authCode)
		{
			return Upload.BeginUpload(dataLength, fileName, mediaSetId, width, height, authCode);
		}

		/// <summary>
		/// Sends dataLength bytes from fileData at the given offset; ScreencastTarget treats the
		/// returned int as the count of bytes the server accepted.
		/// </summary>
		public int Upload_AppendData(string mediaId , int dataLength, long offset, Stream fileData, string authCode)
		{
			return Upload.AppendData(mediaId, dataLength, offset, fileData, authCode);
		}

		/// <summary>
		/// This is the server-reported chunk limit; ScreencastTarget caps it further with its own
		/// maximum.
		/// </summary>
		public int Upload_GetMaxChunkSize()
		{
			return Upload.GetMaxChunkSize();
		}

		/// <summary>
		/// authCode may be null; ScreencastTarget passes null when it looks up a user by e-mail
		/// before logging in.
		/// </summary>
		public UserInfo User_GetInfo(AccountIdentifier accountId, string authCode)
		{
			return ObsaDex.Screencast.Api.User.User.GetInfo(accountId, authCode);
		}

		public string MediaGroup_Create(string title, string description, string authCode)
		{
			return MediaGroup.Create(title, description, authCode);
		}

		public string MediaGroup_FindByUserAndTitle(string title, AccountIdentifier accountId, string authCode)
		{
			return MediaGroup.FindByUserAndTitle(title, accountId, authCode);
		}

		public bool MediaGroup_SetAccess(string mediaGroupId, Screencast.Api.Enumerations.PrivacyLevel access, string authCode)
		{
			return MediaGroup.SetAccess(mediaGroupId, access, authCode);
		}

		public string Customization_MediaGroup_SetCustomizationGuidFromTemplate(string mediaGroupId, string templateName, string authCode)
		{
			return ObsaDex.Screencast.Api.Customization.MediaGroup.SetCustomizationGuidFromTemplate(mediaGroupId, templateName, authCode);
		}

		public bool MediaGroup_AddMediaSet(string mediaGroupId, string mediaSetId, string authCode)
		{
			return MediaGroup.AddMediaSet(mediaGroupId, mediaSetId, authCode);
		}

		public string Admin_User_Create(string userName, string email, string country, string password,
			ObsaDex.Screencast.Api.Enumerations.AccountAccessLevel accessLevel, ObsaDex.Screencast.Api.Enumerations.AccountLevel accountLevel)
		{
			return ObsaDex.Screencast.Api.Admin.User.Create(userName, email, country, password, accessLevel, accountLevel);
		}

		public string Admin_User_CreateActivateCode(string userName)
		{
			return ObsaDex.Screencast.Api.Admin.User.CreateActivateCode(userName);
		}

		public bool Admin_User_ActivateUser(string userName, string activateCode)
		{
			return ObsaDex.Screencast.Api.Admin.User.ActivateUser(userName, activateCode);
		}

		public IList<Country> Admin_Account_GetCountryList(string authCode)
		{
			return ObsaDex.Screencast.Api.Admin.Account.Account.GetCountryList(authCode);
		}

		public string Admin_Notify_SendActivateEmail(string userName, string authCode)
		{
			return ObsaDex.Screencast.Api.Admin.Notify.SendActivateEmail(userName, authCode);
		}

		/// <summary>
		/// The password arrives already in the form named by encryptType; ScreencastTarget passes a
		/// SHA-1 hash.
		/// </summary>
		public string Auth_GetCode(string userName, string password, PasswordEncryption encryptType)
		{
			return ObsaDex.Screencast.Api.Auth.Auth.GetCode(userName, password, encryptType);
		}

		/// <summary>
		/// ScreencastTarget.ValidateVersion compares only the major part of this version.
		/// </summary>
		public System.Version Info_Version()
		{
			return ObsaDex.Screencast.Api.Info.Version();
		}

		public CheckCodeInfo Auth_CheckCode(string authCode)
		{
			return ObsaDex.Screencast.Api.Auth.Auth.CheckCode(authCode);
		}

	}
}

/*
 * Screencast service calls for media sets, uploads, media groups, users, account administration
 * and authentication, each returning the service's answer as a string, boolean or info object.
 * Most calls take an authCode, which Auth_GetCode produces from a user name and password and
 * Auth_CheckCode inspects. Upload_GetMaxChunkSize, Info_Version, Auth_GetCode and the three
 * Admin_User calls take no authCode. MediaSet_GetInfo has a shorter overload that takes only the
 * set ID and the code.
 */
using System;
using System.IO;
using System.Collections.Generic;

using ObsaDex.Screencast.Api.Admin.Account;
using ObsaDex.Screencast.Api.Auth;
using ObsaDex.Screencast.Api.Enumerations;
using ObsaDex.Screencast.Api.MediaSet;
using ObsaDex.Screencast.Api.User;

using ObsaDex.Screencast.Api;

namespace ObsaDex.Jing.Engine
{
	public interface IScreencastApi
	{
		string Media_GetEmbedCode( string mediaId, string mediaGroupId, string password, string authCode );
		bool MediaSet_Delete( string mediaId, string authCode );
		MediaSetInfo MediaSet_GetInfo( string setId, string groupId, string password, string authCode );
		MediaSetInfo MediaSet_GetInfo( string setId, string authCode );
		string MediaSet_GetUrl( string mediaSetId, string jingGroupId, string authCode );
		string MediaSet_Create( string title, string description, string authCode );
		bool MediaSet_SetDefaultMedia( string mediaSetId, string mediaId, string fileName, int width, int height, int duration, string authCode );

		/// <summary>
		/// Upload_BeginUpload gets the whole length as a long, while each Upload_AppendData call
		/// carries an int length at a long offset, so files past int range still fit.
		/// </summary>
		string Upload_BeginUpload( long dataLength, string fileName, string mediaSetId, int width, int height, string authCode );
		int Upload_AppendData( string mediaId, int dataLength, long offset, Stream fileData, string authCode );
		int Upload_GetMaxChunkSize();

		UserInfo User_GetInfo( AccountIdentifier accountId, string authCode );
		string MediaGroup_Create( string title, string description, string authCode );
		string MediaGroup_FindByUserAndTitle( string title, AccountIdentifier accountId, string authCode );
		bool MediaGroup_SetAccess( string mediaGroupId, PrivacyLevel access, string authCode );
		bool MediaGroup_AddMediaSet( string mediaGroupId, string mediaSetId, string authCode );
		string Customization_MediaGroup_SetCustomizationGuidFromTemplate( string mediaGroupId, string templateName, string authCode );
		string Admin_User_Create( string userName, string email, string country, string password, AccountAccessLevel accessLevel, AccountLevel accountLevel );
		string Admin_User_CreateActivateCode( string userName );
		bool Admin_User_ActivateUser( string userName, string activateCode );
		IList<Country> Admin_Account_GetCountryList( string authCode );
		string Admin_Notify_SendActivateEmail( string userName, string authCode );

		string Auth_GetCode( string userName, string password, PasswordEncryption encryptType );
		CheckCodeInfo Auth_CheckCode( string authCode );
		Version Info_Version();
	}
}

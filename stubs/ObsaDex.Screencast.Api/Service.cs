/*
 * Stand-in for the hosting service and its client library, neither of which can be had here.
 * Every call of the library is static, so the service's state lives in this process: accounts,
 * auth codes, folders, media sets and the uploaded media, kept here under one lock, and each call
 * does the service's work on it. The stand-in's own terms: every account level runs for
 * AccountTermDays from the account's creation, and an account may store StorageLimitBytes in all.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ObsaDex.Screencast.Api
{
	internal static class Service
	{
		internal const int AccountTermDays = 365;
		internal const long StorageLimitBytes = 100L * 1024 * 1024;
		internal const int MaxChunkSize = 1024 * 1024;

		internal static readonly object Lock = new object();
		internal static readonly List<AccountRecord> Accounts = new List<AccountRecord>();
		internal static readonly Dictionary<string, AccountRecord> AuthCodes = new Dictionary<string, AccountRecord>();
		internal static readonly Dictionary<string, FolderRecord> Folders = new Dictionary<string, FolderRecord>();
		internal static readonly Dictionary<string, SetRecord> Sets = new Dictionary<string, SetRecord>();
		internal static readonly Dictionary<string, MediaRecord> Media = new Dictionary<string, MediaRecord>();
		/// <summary>
		/// There is no mail service here; each notice that would be mailed is kept instead.
		/// </summary>
		internal static readonly List<string> Notices = new List<string>();

		internal static string NewId()
		{
			return Guid.NewGuid().ToString( "N" );
		}

		internal static AccountRecord AccountOf( string authCode )
		{
			AccountRecord account;
			if( authCode == null || !AuthCodes.TryGetValue( authCode, out account ) )
				throw new ScreencastException( ScreencastException.ErrorCode.InvalidAuthCode, "The auth code is not valid" );
			return account;
		}

		internal static AccountRecord FindAccount( string userName )
		{
			AccountRecord found = Accounts.Find( a => a.UserName == userName );
			if( found == null )
				throw new ScreencastException( ScreencastException.ErrorCode.UserNotFound, "No such user" );
			return found;
		}

		internal static AccountRecord FindAccount( AccountIdentifier accountId )
		{
			AccountRecord found = Accounts.Find( a => accountId.Type == AccountIdentifier.IdentifierType.Email
				? string.Equals( a.Email, accountId.Identifier, StringComparison.OrdinalIgnoreCase )
				: a.Id == accountId.Identifier );
			if( found == null )
				throw new ScreencastException( ScreencastException.ErrorCode.UserNotFound, "No such user" );
			return found;
		}

		internal static FolderRecord FolderOf( string folderId, AccountRecord owner )
		{
			FolderRecord folder;
			if( folderId == null || !Folders.TryGetValue( folderId, out folder ) || folder.Owner != owner )
				throw new ScreencastException( ScreencastException.ErrorCode.NoMediaGroup, "No such folder" );
			return folder;
		}

		internal static SetRecord SetOf( string setId, AccountRecord owner, ScreencastException.ErrorCode missing )
		{
			SetRecord set;
			if( setId == null || !Sets.TryGetValue( setId, out set ) || ( owner != null && set.Owner != owner ) )
				throw new ScreencastException( missing, "No such media set" );
			return set;
		}

		/// <summary>
		/// The service's pages share the scheme and host of the API address that the client is set
		/// to.
		/// </summary>
		internal static string SiteAddress
		{
			get { return new Uri( ObsaDex.Screencast.Net.Rest.ApiUrl.UrlProvider.ProvideUrl() ).GetLeftPart( UriPartial.Authority ); }
		}
	}

	internal class AccountRecord
	{
		public string Id;
		public string UserName;
		public string Email;
		public string Country;
		public string PasswordHash;
		public string ActivateCode;
		public bool Activated;
		public DateTime Created;
		public long StoredBytes;
	}

	internal class FolderRecord
	{
		public string Id;
		public AccountRecord Owner;
		public string Title;
		public Enumerations.PrivacyLevel Access;
		public string Template;
	}

	internal class SetRecord
	{
		public string Id;
		public AccountRecord Owner;
		public string Title;
		public string FolderId;
		public string DefaultMediaId;
	}

	internal class MediaRecord
	{
		public string Id;
		public SetRecord Set;
		public string FileName;
		public int Width;
		public int Height;
		public MemoryStream Data = new MemoryStream();
	}
}

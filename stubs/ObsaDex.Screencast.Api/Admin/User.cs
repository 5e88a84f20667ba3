/*
 * Stand-in for the hosting service's client library, which can't be had here: makes and activates
 * accounts in the process's service state.
 */
using System;
using ObsaDex.Screencast.Api.Enumerations;

namespace ObsaDex.Screencast.Api.Admin
{
	public static class User
	{
		/// <summary>
		/// Returns the new account's id. A user name or e-mail that another account has is refused.
		/// </summary>
		public static string Create( string userName, string email, string country, string password,
			AccountAccessLevel accessLevel, AccountLevel accountLevel )
		{
			lock( Service.Lock )
			{
				if( Service.Accounts.Exists( a => a.UserName == userName ||
					string.Equals( a.Email, email, StringComparison.OrdinalIgnoreCase ) ) )
				{
					throw new ScreencastException( ScreencastException.ErrorCode.UserExists, "The user name or e-mail is taken" );
				}

				AccountRecord account = new AccountRecord
				{
					Id = Service.NewId(),
					UserName = userName,
					Email = email,
					Country = country,
					PasswordHash = ObsaDex.Screencast.Net.Rest.Cryptography.Sha1StringHash( password ),
					Created = DateTime.UtcNow
				};
				Service.Accounts.Add( account );
				return account.Id;
			}
		}

		public static string CreateActivateCode( string userName )
		{
			lock( Service.Lock )
			{
				AccountRecord account = Service.FindAccount( userName );
				account.ActivateCode = Service.NewId();
				return account.ActivateCode;
			}
		}

		/// <summary>
		/// Activates the account when the code is the one made for it last.
		/// </summary>
		public static bool ActivateUser( string userName, string activateCode )
		{
			lock( Service.Lock )
			{
				AccountRecord account = Service.FindAccount( userName );
				if( account.ActivateCode == null || account.ActivateCode != activateCode )
					return false;

				account.Activated = true;
				return true;
			}
		}
	}

	/// <summary>
	/// There is no mail service here: the notice is kept in the service state instead of mailed.
	/// </summary>
	public static class Notify
	{
		public static string SendActivateEmail( string userName, string authCode )
		{
			lock( Service.Lock )
			{
				AccountRecord account = Service.FindAccount( userName );
				Service.Notices.Add( "Welcome " + account.UserName + " <" + account.Email + ">" );
				return account.Email;
			}
		}
	}
}

/*
 * Stand-in for the hosting service's client library, which can't be had here: trades an activated
 * account's hashed password for an auth code, and checks codes, in the process's service state.
 */
namespace ObsaDex.Screencast.Api.Auth
{
	public enum PasswordEncryption
	{
		EncryptedAsSHA1
	}

	public class CheckCodeInfo
	{
		public bool IsValid;
	}

	public static class Auth
	{
		/// <summary>
		/// The password comes as the hex SHA-1 that Cryptography.Sha1StringHash makes.
		/// </summary>
		public static string GetCode( string userName, string password, PasswordEncryption encryptType )
		{
			lock( Service.Lock )
			{
				AccountRecord account = Service.Accounts.Find( a => a.UserName == userName );
				if( account == null || !account.Activated ||
					!string.Equals( account.PasswordHash, password, System.StringComparison.OrdinalIgnoreCase ) )
				{
					throw new ScreencastException( ScreencastException.ErrorCode.InvalidLogin, "The user name or password is wrong" );
				}

				string authCode = Service.NewId();
				Service.AuthCodes.Add( authCode, account );
				return authCode;
			}
		}

		public static CheckCodeInfo CheckCode( string authCode )
		{
			lock( Service.Lock )
			{
				return new CheckCodeInfo { IsValid = authCode != null && Service.AuthCodes.ContainsKey( authCode ) };
			}
		}
	}
}

/*
 * Stand-in for the hosting service's client library, which can't be had here: looks up an account
 * in the process's service state.
 */
namespace ObsaDex.Screencast.Api.User
{
	public class UserInfo
	{
		public string UserName;
		public string EmailAddress;
		public string UserId;
	}

	public static class User
	{
		/// <summary>
		/// authCode may be null: anyone may look an account up.
		/// </summary>
		public static UserInfo GetInfo( AccountIdentifier accountId, string authCode )
		{
			lock( Service.Lock )
			{
				AccountRecord account = Service.FindAccount( accountId );
				return new UserInfo { UserName = account.UserName, EmailAddress = account.Email, UserId = account.Id };
			}
		}
	}
}

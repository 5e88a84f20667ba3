/*
 * Runs the Screencast target against a live account service. Each test signs up a fresh account
 * through the manager's custom account interface, then logs in with its e-mail and password.
 * Validation trades the password for an auth code kept in the credentials, and a later validation
 * can use that code alone. Other tests cover refused logins, clearing an invalid saved code, the
 * server version check, and deleting a media set from the account's group.
 */
using System;
using System.Collections.Generic;
using ObsaDex.Jing.Engine;
using ObsaDex.Screencast.Api;
using ObsaDex.Screencast.Api.Admin.Account;
using Xunit;

namespace ObsaDex.Tests
{
	public class ScreencastTests
	{
		private const string Password = "correct horse";

		/// <summary>
		/// Creates an account through the manager, as the front end's sign-up dialog does, and
		/// returns its e-mail address.
		/// </summary>
		private static string CreateAccount( CommunicationManager manager )
		{
			// For Screencast, GetCustomAccountInterface returns an object that also implements
			// ICreateAccountTarget. Sign-up needs a country name, so the first entry of the
			// server's list is used.
			ICreateAccountTarget signUp = (ICreateAccountTarget)manager.GetCustomAccountInterface( ShareTargetType.Screencast );
			IList<Country> countries = signUp.GetCountryList();
			// Twelve hex characters of a GUID give each run a new user name, so repeated runs do
			// not clash with accounts made earlier.
			string userName = "user" + Guid.NewGuid().ToString( "N" ).Substring( 0, 12 );
			Assert.True( signUp.CreateAccount( userName, userName + "@example.com", countries[ 0 ].Name, Password ) );
			return userName + "@example.com";
		}

		private static ScreencastCredentials Login( string email, string password )
		{
			return new ScreencastCredentials { LoginToAttempt = email, PasswordToAttempt = password };
		}

		[Fact]
		public void CreatingTheSameUserAgainFails()
		{
			CommunicationManager manager = new CommunicationManager();
			string email = CreateAccount( manager );
			ICreateAccountTarget signUp = (ICreateAccountTarget)manager.GetCustomAccountInterface( ShareTargetType.Screencast );
			string userName = email.Split( '@' )[ 0 ];
			// Reusing the user name with a different e-mail is refused with ScreencastException.
			Assert.Throws<ScreencastException>( () => signUp.CreateAccount( userName, "other" + email, "Canada", Password ) );
		}

		[Fact]
		public void LoginKeepsAnAuthCodeThatLaterPasses()
		{
			CommunicationManager manager = new CommunicationManager();
			ScreencastCredentials credentials = Login( CreateAccount( manager ), Password );
			manager.SetCredentials( ShareTargetType.Screencast, credentials );
			manager.ValidateCredentials( ShareTargetType.Screencast );

			// After a successful login the auth code is filled and the password is reset to an
			// empty string.
			Assert.False( string.IsNullOrEmpty( credentials.authCode ) );
			Assert.Equal( string.Empty, credentials.PasswordToAttempt );
			Assert.True( manager.HasJingAccount );

			CommunicationManager later = new CommunicationManager();
			// A new manager holding only the saved code validates without any login or password.
			later.SetCredentials( ShareTargetType.Screencast, new ScreencastCredentials { authCode = credentials.authCode } );
			later.ValidateCredentials( ShareTargetType.Screencast );
			Assert.True( later.HasJingAccount );
		}

		[Fact]
		public void WrongPasswordOrNoCredentialsAreRefused()
		{
			CommunicationManager manager = new CommunicationManager();
			string email = CreateAccount( manager );
			manager.SetCredentials( ShareTargetType.Screencast, Login( email, "wrong" ) );
			Assert.Throws<AuthenticationException>( () => manager.ValidateCredentials( ShareTargetType.Screencast ) );
			// Credentials with neither a login nor a code are refused as well. After these
			// failures HasJingAccount stays false.
			manager.SetCredentials( ShareTargetType.Screencast, new ScreencastCredentials() );
			Assert.Throws<AuthenticationException>( () => manager.ValidateCredentials( ShareTargetType.Screencast ) );
			Assert.False( manager.HasJingAccount );
		}

		[Fact]
		public void AnInvalidSavedAuthCodeIsCleared()
		{
			CommunicationManager manager = new CommunicationManager();
			ScreencastCredentials credentials = new ScreencastCredentials { authCode = "not-a-code" };
			manager.SetCredentials( ShareTargetType.Screencast, credentials );
			// An invalid code on its own does not throw. Validation empties it and reports no
			// account.
			manager.ValidateCredentials( ShareTargetType.Screencast );
			Assert.Equal( string.Empty, credentials.authCode );
			Assert.False( manager.HasJingAccount );

			// With a login and password at hand, the invalid code is replaced at once.
			credentials = Login( CreateAccount( manager ), Password );
			credentials.authCode = "expired-code";
			manager.SetCredentials( ShareTargetType.Screencast, credentials );
			manager.ValidateCredentials( ShareTargetType.Screencast );
			// Checks with the auth service directly that the expired code was replaced by a valid
			// one.
			Assert.True( ObsaDex.Screencast.Api.Auth.Auth.CheckCode( credentials.authCode ).IsValid );
		}

		[Fact]
		public void ServerVersionIsSupported()
		{
			// Passes if ValidateVersion throws nothing for the running server.
			new ScreencastTarget( new ScreencastApi() ).ValidateVersion();
		}

		[Fact]
		public void MediaSetInTheAccountsFolderCanBeDeletedOnce()
		{
			ScreencastTarget target = new ScreencastTarget( new ScreencastApi() );
			ScreencastCredentials credentials = Login( CreateAccount( new CommunicationManager() ), Password );
			target.Credentials = credentials;
			// Validation fills credentials.authCode, which the direct API calls below need.
			target.ValidateCredentials();
			string mediaSetId = ObsaDex.Screencast.Api.MediaSet.MediaSet.Create( "shot", "", credentials.authCode );
			// The media set is created outside the target, then added to the group GetJingGroupId
			// returns. That is where the test expects the target to find and delete it.
			MediaGroup.AddMediaSet( target.GetJingGroupId(), mediaSetId, credentials.authCode );

			Assert.True( target.IsMediaOnServer( mediaSetId ) );
			target.DeleteMedia( mediaSetId );
			Assert.False( target.IsMediaOnServer( mediaSetId ) );
			Assert.Throws<MediaNotFoundException>( () => target.DeleteMedia( mediaSetId ) );
		}
	}
}

/*
 * Exercises the engine's Flickr target through its URL authorization: the frob and URL after the
 * first step, the token after the second, the refusal of a missing or unknown token, and deleting
 * an uploaded photo. Authorize runs both steps in the order the first test checks.
 * UploadedPhotoCanBeDeletedOnce uploads through a separate Flickr client that shares the target's
 * token, so the target must handle media it did not send itself.
 */
using System.IO;
using FlickrNet;
using ObsaDex.Jing.Engine;
using Xunit;

namespace ObsaDex.Tests
{
	public class FlickrTests
	{
		/// <summary>
		/// The two steps of the front end's authorization dialog.
		/// </summary>
		private static void Authorize( IUrlAuthTarget target )
		{
			// GetUrlForAuth must come first, since the first test shows it sets the frob that
			// GetUpdatedAuthToken then trades for a token.
			target.GetUrlForAuth();
			target.GetUpdatedAuthToken();
		}

		[Fact]
		public void AuthorizationThroughTheUrlGivesAToken()
		{
			CommunicationManager manager = new CommunicationManager();
			FlickrCredentials credentials = (FlickrCredentials)manager.GetCredentials( ShareTargetType.Flickr );
			IUrlAuthTarget target = (IUrlAuthTarget)manager.GetCustomAccountInterface( ShareTargetType.Flickr );

			target.GetUrlForAuth();
			Assert.False( string.IsNullOrEmpty( credentials.Frob ) );
			Assert.Contains( credentials.Frob, credentials.AuthUrl );
			target.GetUpdatedAuthToken();

			// After the trade the credentials hold a token and user name, and the frob and URL are
			// cleared.
			Assert.False( string.IsNullOrEmpty( credentials.AuthToken ) );
			Assert.False( string.IsNullOrEmpty( credentials.ConnectedUser ) );
			Assert.Null( credentials.Frob );
			Assert.Null( credentials.AuthUrl );
			manager.ValidateCredentials( ShareTargetType.Flickr );
		}

		[Theory]
		[InlineData( null )]
		[InlineData( "unknown-token" )]
		public void MissingOrUnknownTokenAsksForAuthorization( string token )
		{
			CommunicationManager manager = new CommunicationManager();
			FlickrCredentials credentials = (FlickrCredentials)manager.GetCredentials( ShareTargetType.Flickr );
			// Both null and a token the service never issued must fail validation and leave a
			// fresh frob and URL ready for a new authorization.
			credentials.AuthToken = token;

			Assert.Throws<AuthenticationException>( () => manager.ValidateCredentials( ShareTargetType.Flickr ) );
			Assert.False( string.IsNullOrEmpty( credentials.Frob ) );
			Assert.Contains( credentials.Frob, credentials.AuthUrl );
		}

		[Fact]
		public void UploadedPhotoCanBeDeletedOnce()
		{
			FlickrTarget target = new FlickrTarget( new FlickrApi() );
			Authorize( target );
			// A second client holding the target's token uploads a 20000-byte picture, so the
			// target has to find media it did not upload.
			Flickr service = new Flickr( "key", "secret" );
			service.AuthToken = ( (FlickrCredentials)target.Credentials ).AuthToken;
			string photoId = service.UploadPicture( new MemoryStream( new byte[ 20000 ] ), "shot", "", "", 1, 0, 0,
				FlickrNet.ContentType.Screenshot, SafetyLevel.None, HiddenFromSearch.None );

			Assert.True( target.IsMediaOnServer( photoId ) );
			target.DeleteMedia( photoId );
			Assert.False( target.IsMediaOnServer( photoId ) );
			// Deleting the same id again must report MediaNotFoundException instead of passing
			// silently.
			Assert.Throws<MediaNotFoundException>( () => target.DeleteMedia( photoId ) );

			// Credentials assigned with a stored token authorize the target's client too.
			photoId = service.UploadPicture( new MemoryStream( new byte[ 20000 ] ), "shot", "", "", 1, 0, 0,
				FlickrNet.ContentType.Screenshot, SafetyLevel.None, HiddenFromSearch.None );
			FlickrTarget restored = new FlickrTarget( new FlickrApi() );
			restored.Credentials = new FlickrCredentials { AuthToken = service.AuthToken };
			restored.DeleteMedia( photoId );
			// The first target's own session confirms that the photo is gone.
			Assert.False( target.IsMediaOnServer( photoId ) );
		}
	}
}

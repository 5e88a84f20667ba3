/*
 * Tests the file-based share targets against a temporary folder made fresh for each test instance.
 * FileTarget resolves media names inside its configured output folder, and SaveTarget takes full
 * paths. Both expect a second delete of the same file to throw MediaNotFoundException. The file
 * also checks how CommunicationManager validates File credentials, and checks the file-name
 * sanitiser.
 */
using System;
using System.IO;
using ObsaDex.Jing.Engine;
using Xunit;

namespace ObsaDex.Tests
{
	public class LocalTargetTests : IDisposable
	{
		/// <summary>
		/// The trailing separator lets the tests build paths by plain concatenation, as in _folder
		/// + "shot.png". xUnit creates one instance per test, so each test gets its own GUID-named
		/// folder, removed recursively in Dispose.
		/// </summary>
		private readonly string _folder = Path.Combine( Path.GetTempPath(), "out-" + Guid.NewGuid().ToString( "N" ) ) + Path.DirectorySeparatorChar;

		public LocalTargetTests()
		{
			Directory.CreateDirectory( _folder );
		}

		public void Dispose()
		{
			Directory.Delete( _folder, true );
		}

		[Fact]
		public void FileTargetNeedsAnExistingFolder()
		{
			CommunicationManager manager = new CommunicationManager();
			manager.SetCredentials( ShareTargetType.File, new FileCredentials { OutputDirectory = _folder } );
			manager.ValidateCredentials( ShareTargetType.File );

			// Credentials with no OutputDirectory fail validation with AuthenticationException,
			// and so does a folder that does not exist.
			manager.SetCredentials( ShareTargetType.File, new FileCredentials() );
			Assert.Throws<AuthenticationException>( () => manager.ValidateCredentials( ShareTargetType.File ) );
			manager.SetCredentials( ShareTargetType.File, new FileCredentials { OutputDirectory = _folder + "missing/" } );
			Assert.Throws<AuthenticationException>( () => manager.ValidateCredentials( ShareTargetType.File ) );
		}

		[Fact]
		public void FileTargetDeletesAFileInItsFolderOnce()
		{
			File.WriteAllText( _folder + "shot.png", "picture" );
			FileTarget target = new FileTarget( new FileApi() );
			target.Credentials = new FileCredentials { OutputDirectory = _folder };

			// FileTarget takes a bare file name and looks for it inside OutputDirectory.
			Assert.True( target.IsMediaOnServer( "shot.png" ) );
			target.DeleteMedia( "shot.png" );
			Assert.False( target.IsMediaOnServer( "shot.png" ) );
			Assert.Throws<MediaNotFoundException>( () => target.DeleteMedia( "shot.png" ) );
			// The access probe is removed again.
			Assert.Empty( Directory.GetFiles( _folder ) );
		}

		[Fact]
		public void SaveTargetDeletesAFullPathOnce()
		{
			string shot = _folder + "shot.png";
			File.WriteAllText( shot, "picture" );
			SaveTarget target = new SaveTarget( new FileApi() );

			Assert.True( target.IsMediaOnServer( shot ) );
			target.DeleteMedia( shot );
			Assert.False( target.IsMediaOnServer( shot ) );
			Assert.Throws<MediaNotFoundException>( () => target.DeleteMedia( shot ) );
			// A path inside a folder that does not exist gives AuthenticationException, not
			// MediaNotFoundException.
			Assert.Throws<AuthenticationException>( () => target.DeleteMedia( _folder + "missing/shot.png" ) );
		}

		[Fact]
		public void ForbiddenFileNameCharactersAreReplaced()
		{
			char[] forbidden = Path.GetInvalidFileNameChars();
			// Each forbidden character becomes one "_", so the expected name has as many
			// underscores as there are invalid characters.
			Assert.Equal( "shot" + new string( '_', forbidden.Length ) + ".png",
				FilenameValidation.GetFileSafeString( "shot" + new string( forbidden ) + ".png", "_" ) );
		}
	}
}

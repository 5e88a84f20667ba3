/*
 * Tests how CommunicationManager saves and loads its settings, and which preconditions Delete
 * checks. In the round trip, one manager fills each target's credentials through GetCredentials
 * and SaveShareSettings writes them as XML into a StringBuilder. A fresh manager then reads them
 * back with LoadShareSettings from a navigator built by Navigate. A second test loads the older
 * XML layout directly. The delete test steps through Delete's checks in order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using ObsaDex.Jing.Engine;
using ObsaDex.Utility;
using Xunit;

namespace ObsaDex.Tests
{
	public class ManagerTests
	{
		/// <summary>
		/// Wraps an XML string in a read-only XPathDocument, the form LoadShareSettings reads from.
		/// </summary>
		private static XPathNavigator Navigate( string xml )
		{
			return new XPathDocument( new StringReader( xml ) ).CreateNavigator();
		}

		[Fact]
		public void SavedShareSettingsLoadIntoANewManager()
		{
			CommunicationManager saved = new CommunicationManager();
			saved.DefaultImageShareTarget = ShareTargetType.Flickr;
			saved.DefaultVideoShareTarget = ShareTargetType.Ftp;
			saved.HasShared = true;
			// Values written to the object GetCredentials returns come back after the save and
			// load. So it is the manager's own credentials object for that target, not a copy.
			FtpCredentials ftp = (FtpCredentials)saved.GetCredentials( ShareTargetType.Ftp );
			ftp.ServerToConnectTo = "127.0.0.1";
			ftp.PortToConnectTo = 2121;
			ftp.LoginToAttempt = "uploader";
			ftp.PasswordToAttempt = "s3cret pass";
			ftp.FtpDirectory = "shots";
			( (FlickrCredentials)saved.GetCredentials( ShareTargetType.Flickr ) ).AuthToken = "flickr-token";
			FileCredentials file = (FileCredentials)saved.GetCredentials( ShareTargetType.File );
			file.OutputDirectory = "/srv/out/";
			file.UrlShareText = "http://host/{0}";
			file.EmbedShareText[ ContentType.Image ] = "<img src=\"{0}\"/>";
			( (SaveCredentials)saved.GetCredentials( ShareTargetType.Save ) ).LastDirectoryUsed = "/home/me";
			ScreencastCredentials screencast = (ScreencastCredentials)saved.GetCredentials( ShareTargetType.Screencast );
			screencast.authCode = "auth-code";
			screencast.userInfo.EmailAddress = "me@example.com";

			StringBuilder xml = new StringBuilder();
			// Disposing the writer flushes it; the XML is read from the StringBuilder only after
			// that.
			using( XmlWriter writer = XmlWriter.Create( xml ) )
			{
				saved.SaveShareSettings( writer );
			}
			CommunicationManager loaded = new CommunicationManager();
			loaded.LoadShareSettings( Navigate( xml.ToString() ) );

			Assert.Equal( ShareTargetType.Flickr, loaded.DefaultImageShareTarget );
			Assert.Equal( ShareTargetType.Ftp, loaded.DefaultVideoShareTarget );
			Assert.True( loaded.HasShared );
			FtpCredentials ftpBack = (FtpCredentials)loaded.GetCredentials( ShareTargetType.Ftp );
			Assert.Equal( "s3cret pass", ftpBack.PasswordToAttempt );
			Assert.Equal( "uploader", ftpBack.LoginToAttempt );
			// The u suffix matches the unsigned type of PortToConnectTo. The int 2121 assigned
			// above converts implicitly.
			Assert.Equal( 2121u, ftpBack.PortToConnectTo );
			Assert.Equal( "shots", ftpBack.FtpDirectory );
			Assert.Equal( "flickr-token", ( (FlickrCredentials)loaded.GetCredentials( ShareTargetType.Flickr ) ).AuthToken );
			FileCredentials fileBack = (FileCredentials)loaded.GetCredentials( ShareTargetType.File );
			Assert.Equal( "/srv/out/", fileBack.OutputDirectory );
			Assert.Equal( "http://host/{0}", fileBack.UrlShareText );
			Assert.Equal( "<img src=\"{0}\"/>", fileBack.EmbedShareText[ ContentType.Image ] );
			Assert.Equal( "/home/me", ( (SaveCredentials)loaded.GetCredentials( ShareTargetType.Save ) ).LastDirectoryUsed );
			ScreencastCredentials screencastBack = (ScreencastCredentials)loaded.GetCredentials( ShareTargetType.Screencast );
			Assert.Equal( "auth-code", screencastBack.authCode );
			// The e-mail set on userInfo comes back as LoginToAttempt. With a saved auth code, the
			// loaded manager reports HasJingAccount.
			Assert.Equal( "me@example.com", screencastBack.LoginToAttempt );
			Assert.True( loaded.HasJingAccount );
		}

		[Fact]
		public void OldSettingsLayoutGivesTheScreencastLogin()
		{
			CommunicationManager manager = new CommunicationManager();
			// In the older layout, the auth code and e-mail are attributes of a CommunicationMgr
			// element under the root. Loading it still fills the Screencast login and HasShared.
			manager.LoadShareSettings( Navigate(
				"<Settings><HasShared>True</HasShared><CommunicationMgr AuthCode=\"old-code\" Email=\"old@example.com\"/></Settings>" ) );

			ScreencastCredentials credentials = (ScreencastCredentials)manager.GetCredentials( ShareTargetType.Screencast );
			Assert.Equal( "old-code", credentials.authCode );
			Assert.Equal( "old@example.com", credentials.LoginToAttempt );
			Assert.True( manager.HasShared );
		}

		[Fact]
		public void DeleteNeedsItsEventsAndEnabledSharing()
		{
			CommunicationManager manager = new CommunicationManager();
			List<IContentDocument> none = new List<IContentDocument>();
			// With no CredentialsRequiredEvent handler, Delete throws even for an empty list. With
			// only that handler, which cancels, it still throws until a DeleteCompletedEvent
			// handler is attached too.
			Assert.Throws<ShareTargetException>( () => manager.Delete( none ) );
			manager.CredentialsRequiredEvent += ( sender, e ) => e.Canceled = true;
			Assert.Throws<ShareTargetException>( () => manager.Delete( none ) );

			DeleteCompletedEventArgs completed = null;
			manager.DeleteCompletedEvent += ( sender, e ) => completed = e;
			// With both handlers attached, an empty list completes at once and reports two empty
			// result lists.
			manager.Delete( none );
			Assert.NotNull( completed );
			Assert.Empty( completed.DocumentsDeleted );
			Assert.Empty( completed.DocumentsNotDeleted );

			manager.DisableSharing();
			// DisableSharing makes Delete throw InvalidVersionException even though both handlers
			// are attached.
			Assert.Throws<InvalidVersionException>( () => manager.Delete( none ) );
		}

		[Fact]
		public void WindowFinderDisposes()
		{
			// Disposing a WindowFinder that was never used must not throw.
			new WindowFinder().Dispose();
		}
	}
}

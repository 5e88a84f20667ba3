/*
 * Uses the engine as a capture application's front end would, for all that runs without WPF:
 * creates and logs in to a hosting account, authorizes Flickr, checks an FTP login and a File
 * target's folder, saves and reloads the share settings, and checks for an update. The hosting
 * service and Flickr are the stand-ins under stubs/, which live in this process.
 */
using System;
using System.IO;
using System.Threading;
using System.Xml;
using System.Xml.XPath;
using ObsaDex.Jing.Engine;
using ObsaDex.Net.Rest;
using ObsaDex.Screencast.Api.Admin.Account;

namespace ObsaDex.Example
{
	public static class Program
	{
		/// <summary>
		/// Hands the update server address from the command line to UpdateChecker. ProvideUrl
		/// returns the field exactly as it was set, with no checks, so whatever args[5] holds is
		/// used as the address.
		/// </summary>
		private class UpdateServerAddress : IRestApiUrlProvider
		{
			public string Url;

			public string ProvideUrl()
			{
				return Url;
			}
		}

		public static int Main( string[] args )
		{
			// All eight positional arguments are required. Any other count prints the usage line
			// and exits with code 2 before any target is touched.
			if( args.Length != 8 )
			{
				Console.WriteLine( "usage: ObsaDex.Example.exe FTP-HOST FTP-PORT FTP-USER FTP-PASSWORD OUTPUT-FOLDER UPDATE-SERVER-URL PLUGIN-ID RUNNING-VERSION" );
				return 2;
			}

			#region the manager and its events
			CommunicationManager manager = new CommunicationManager();
			// Setting Canceled to true declines every request for credentials instead of answering
			// it.
			manager.CredentialsRequiredEvent += ( sender, e ) =>
			{
				Console.WriteLine( "Credentials required for " + e.Target + ": canceled" );
				e.Canceled = true;
			};
			manager.ShareProgressEvent += ( sender, e ) => Console.WriteLine( "Sent " + e.BytesTransfered + " of " + e.TotalBytesToTransfer );
			// When e.Error is set, its message is printed in place of the URL.
			manager.ShareCompletedEvent += ( sender, e ) => Console.WriteLine( "Shared: " + ( e.Error == null ? e.Url : e.Error.Message ) );
			manager.DeleteCompletedEvent += ( sender, e ) => Console.WriteLine( "Deleted " + e.DocumentsDeleted.Count );
			#endregion

			#region hosting account
			ICreateAccountTarget signUp = (ICreateAccountTarget)manager.GetCustomAccountInterface( ShareTargetType.Screencast );
			// Index 0 needs the country list to hold at least one entry.
			Country country = signUp.GetCountryList()[ 0 ];
			Console.WriteLine( "Creating an account in " + country.Name + ": " +
				signUp.CreateAccount( "example-user", "example-user@example.com", country.Name, "example-password" ) );
			// The credentials are set before ValidateCredentials runs, so the check uses this
			// login and password.
			manager.SetCredentials( ShareTargetType.Screencast,
				new ScreencastCredentials { LoginToAttempt = "example-user@example.com", PasswordToAttempt = "example-password" } );
			manager.ValidateCredentials( ShareTargetType.Screencast );
			Console.WriteLine( "HasJingAccount: " + manager.HasJingAccount );
			#endregion

			#region Flickr
			IUrlAuthTarget flickr = (IUrlAuthTarget)manager.GetCustomAccountInterface( ShareTargetType.Flickr );
			FlickrCredentials flickrCredentials = (FlickrCredentials)manager.GetCredentials( ShareTargetType.Flickr );
			// The credentials object fetched at 542 is read after each call, so the values printed
			// are the ones it holds once that call returns.
			flickr.GetUrlForAuth();
			Console.WriteLine( "Flickr authorization address: " + flickrCredentials.AuthUrl );
			flickr.GetUpdatedAuthToken();
			Console.WriteLine( "Flickr user: " + flickrCredentials.ConnectedUser );
			#endregion

			#region FTP and File
			// FTP-PORT must parse as an unsigned whole number for uint.Parse, for example "21".
			manager.SetCredentials( ShareTargetType.Ftp, new FtpCredentials
			{
				ServerToConnectTo = args[ 0 ],
				PortToConnectTo = uint.Parse( args[ 1 ] ),
				LoginToAttempt = args[ 2 ],
				PasswordToAttempt = args[ 3 ]
			} );
			// FTP and File go through Validate, so a refused login is printed and the run goes on.
			// The hosting account check at 536 has no such wrapper.
			Validate( manager, ShareTargetType.Ftp );
			manager.SetCredentials( ShareTargetType.File, new FileCredentials { OutputDirectory = args[ 4 ] } );
			Validate( manager, ShareTargetType.File );
			#endregion

			#region share settings
			manager.DefaultImageShareTarget = ShareTargetType.Flickr;
			string settingsFile = Path.Combine( Path.GetTempPath(), "share-settings.xml" );
			// The using block disposes the writer, which writes out and closes the file before 570
			// reads it back.
			using( XmlWriter writer = XmlWriter.Create( settingsFile ) )
			{
				manager.SaveShareSettings( writer );
			}
			// A fresh manager loads the saved file, so the values printed at 572 show which
			// settings survive the round trip.
			CommunicationManager reloaded = new CommunicationManager();
			reloaded.LoadShareSettings( new XPathDocument( settingsFile ).CreateNavigator() );
			FtpCredentials ftpBack = (FtpCredentials)reloaded.GetCredentials( ShareTargetType.Ftp );
			Console.WriteLine( "Settings saved to " + settingsFile + " and loaded: default image target " + reloaded.DefaultImageShareTarget +
				", HasJingAccount " + reloaded.HasJingAccount +
				", Flickr user " + ( (FlickrCredentials)reloaded.GetCredentials( ShareTargetType.Flickr ) ).ConnectedUser +
				", FTP " + ftpBack.LoginToAttempt + "@" + ftpBack.ServerToConnectTo + ":" + ftpBack.PortToConnectTo +
				", File folder " + ( (FileCredentials)reloaded.GetCredentials( ShareTargetType.File ) ).OutputDirectory );
			#endregion

			#region update
			UpdateChecker checker = new UpdateChecker( new RestApiProvider(), new UpdateServerAddress { Url = args[ 5 ] }, args[ 6 ],
				new Version( args[ 7 ] ), new WrappedWebClient() );
			if( checker.CheckForUpdates() )
			{
				Console.WriteLine( "Update " + checker.CurrentVersion() + " (" + checker.UpdateInformation.UpdateType + ") is available" );
				// The main thread waits on this event until the completion handler sets it. The
				// handler sets it on success and on failure alike, so the wait ends either way. A
				// ManualResetEvent stays set, so WaitOne still returns even if completion comes
				// before the wait.
				ManualResetEvent downloaded = new ManualResetEvent( false );
				checker.UpdateDownloadCompletedEvent += ( sender, e ) =>
				{
					// e.UserState is printed as the place the update was downloaded to.
					Console.WriteLine( e.Error == null ? "Downloaded to " + e.UserState : "Download failed: " + e.Error.Message );
					downloaded.Set();
				};
				checker.DownloadUpdate();
				downloaded.WaitOne();
			}
			else
			{
				Console.WriteLine( "No update (" + checker.UpdateInformation.UpdateType + ")" );
			}
			#endregion

			return 0;
		}

		/// <summary>
		/// Only AuthenticationException is caught here. Any other exception ends the run.
		/// </summary>
		private static void Validate( CommunicationManager manager, ShareTargetType target )
		{
			try
			{
				manager.ValidateCredentials( target );
				Console.WriteLine( target + " login: accepted" );
			}
			catch( AuthenticationException e )
			{
				Console.WriteLine( target + " login refused: " + e.Message );
			}
		}
	}
}

/*
 * Tests UpdateChecker against a local HTTP update server. UpdateServer runs a Python script from
 * the repository's stubs folder on a free port, and hands its base URL to the checker as an
 * IRestApiUrlProvider. As a class fixture, one server serves every test in UpdateCheckerTests and
 * is disposed after them. The tests check version comparison, update-type parsing, how failures
 * are handled and the asynchronous installer download.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using ObsaDex.Jing.Engine;
using ObsaDex.Net.Rest;
using Xunit;

namespace ObsaDex.Tests
{
	public class UpdateServer : LocalServer, IRestApiUrlProvider
	{
		public UpdateServer()
		{
			// Five ".." steps climb from the test output folder back to the repository root. A
			// change in the output folder depth breaks this path.
			string script = Path.Combine( AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "..", "stubs", "update-server", "update_server.py" );
			// The script path is quoted in case it has spaces, and the port is its only argument.
			// Start returns once that port accepts connections.
			Start( "/usr/bin/python3", "\"" + Path.GetFullPath( script ) + "\" " + Port );
		}

		public string ProvideUrl()
		{
			return "http://127.0.0.1:" + Port + "/";
		}
	}

	public class UpdateCheckerTests : IClassFixture<UpdateServer>
	{
		/// <summary>
		/// Supplies a fixed URL, used to point a checker at a port where nothing listens.
		/// </summary>
		private class Address : IRestApiUrlProvider
		{
			public string Url;

			public string ProvideUrl()
			{
				return Url;
			}
		}

		private readonly UpdateServer _server;

		public UpdateCheckerTests( UpdateServer server )
		{
			_server = server;
		}

		private UpdateChecker Checker( string pluginId, string runningVersion )
		{
			// Each call builds a new checker with its own web client, so no state carries over
			// from one check to the next.
			return new UpdateChecker( new RestApiProvider(), _server, pluginId, new Version( runningVersion ), new WrappedWebClient() );
		}

		[Fact]
		public void NewerVersionOnTheServerIsAnUpdate()
		{
			UpdateChecker checker = Checker( "capture-client", "2.4.0.0" );
			Assert.True( checker.CheckForUpdates() );
			Assert.Equal( "2.5.0.1", checker.CurrentVersion() );
			UpdateChecker.UpdateInfo info = checker.UpdateInformation;
			Assert.Equal( "Capture client", info.Name );
			Assert.Equal( "Faster uploads & a new share menu", info.Description );
			Assert.Equal( UpdateChecker.UpdateType.Suggested, info.UpdateType );
			// The installer address is expected under the server's own base URL.
			Assert.Equal( _server.ProvideUrl() + "installers/capture-client-2.5.0.1.exe", info.Url );
			// Only the length of the hash string is checked, not its value.
			Assert.Equal( 40, info.FileHash.Length );

			Assert.False( Checker( "capture-client", "2.5.0.1" ).CheckForUpdates() );
		}

		[Theory]
		[InlineData( "capture-client-critical", UpdateChecker.UpdateType.Critical )]
		[InlineData( "capture-client-preview", UpdateChecker.UpdateType.Unknown )]
		public void UpdateTypeIsParsed( string pluginId, UpdateChecker.UpdateType expected )
		{
			UpdateChecker checker = Checker( pluginId, "1.0" );
			Assert.True( checker.CheckForUpdates() );
			// The preview plugin's type is expected to parse as Unknown, while the critical one
			// parses as Critical.
			Assert.Equal( expected, checker.UpdateInformation.UpdateType );
		}

		[Fact]
		public void UnknownPluginOrNoServerIsNoUpdate()
		{
			UpdateChecker unknown = Checker( "no-such-plugin", "1.0" );
			Assert.False( unknown.CheckForUpdates() );
			// An unknown plugin id gives no update and the type Unknown, without throwing.
			Assert.Equal( UpdateChecker.UpdateType.Unknown, unknown.UpdateInformation.UpdateType );

			// FreePort returns a port it has just released, so nothing listens there. The failed
			// request makes CheckForUpdates return false rather than throw.
			Address nobody = new Address { Url = "http://127.0.0.1:" + LocalServer.FreePort() + "/" };
			UpdateChecker unreachable = new UpdateChecker( new RestApiProvider(), nobody, "capture-client", new Version( 1, 0 ), new WrappedWebClient() );
			Assert.False( unreachable.CheckForUpdates() );
			Assert.Equal( UpdateChecker.UpdateType.Unknown, unreachable.UpdateInformation.UpdateType );
		}

		[Fact]
		public void DownloadPutsTheInstallerInTheTempFolder()
		{
			UpdateChecker checker = Checker( "capture-client", "2.4.0.0" );
			Assert.True( checker.CheckForUpdates() );
			AsyncCompletedEventArgs completed = null;
			ManualResetEventSlim done = new ManualResetEventSlim();
			checker.UpdateDownloadCompletedEvent += ( sender, e ) => { completed = e; done.Set(); };
			checker.DownloadUpdate();
			// A second call while the first download runs must not start another on the same client.
			checker.DownloadUpdate();
			// The completion event fires on another thread, so the test waits up to 20 seconds for
			// it.
			Assert.True( done.Wait( TimeSpan.FromSeconds( 20 ) ) );

			Assert.Null( completed.Error );
			Assert.Equal( UpdateChecker.UpdateDownloadStatus.PendingInstall, checker.UpdateStatus );
			// UserState carries the installer's full path, which must lie directly in the temp
			// folder.
			string installer = (string)completed.UserState;
			Assert.Equal( Path.GetTempPath(), Path.GetDirectoryName( installer ) + Path.DirectorySeparatorChar );
			Assert.StartsWith( "Stand-in installer", File.ReadAllText( installer ) );

			// Once the status is PendingInstall, another DownloadUpdate raises the completion
			// event before it returns, since IsSet is checked right after the call.
			done.Reset();
			checker.DownloadUpdate();
			Assert.True( done.IsSet );
		}
	}
}

/*
 * Runs the engine's FTP target and client against a real pyftpdlib server, started once per test
 * class, and against a fake client that refuses every file command. FtpServer makes a temporary
 * root with a shots folder and serves it to one user with write permission. Credentials points at
 * that folder, so files the tests drop into Root/shots are what the target sees. The tests check
 * how login failures are told apart, that a second delete reports a missing file, that a 450
 * refusal keeps its code, and that progress, Abort and negative replies reach the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ObsaDex.Jing.Engine;
using Xceed.Ftp;
using Xunit;

namespace ObsaDex.Tests
{
	/// <summary>
	/// Debian's pyftpdlib serving a fresh folder, with one user who may write.
	/// </summary>
	public class FtpServer : LocalServer
	{
		public const string User = "uploader";
		public const string Password = "ftp-secret";
		/// <summary>
		/// Each fixture gets a fresh folder under the temp path, so runs never see each other's
		/// files.
		/// </summary>
		public readonly string Root = Path.Combine( Path.GetTempPath(), "ftp-" + Guid.NewGuid().ToString( "N" ) );

		public FtpServer()
		{
			Directory.CreateDirectory( Path.Combine( Root, "shots" ) );
			// -w grants the write permission that uploads and deletes need. Port comes from
			// LocalServer.
			Start( "/usr/bin/python3", string.Format( "-m pyftpdlib -i 127.0.0.1 -p {0} -w -d \"{1}\" -u {2} -P {3}", Port, Root, User, Password ) );
		}
	}

	/// <summary>
	/// IClassFixture shares one server among all the tests in the class, so each test uses its own
	/// file names.
	/// </summary>
	public class FtpTests : IClassFixture<FtpServer>
	{
		private readonly FtpServer _server;

		public FtpTests( FtpServer server )
		{
			_server = server;
		}

		private FtpCredentials Credentials( string password )
		{
			// Each test starts from these values and changes one field to provoke a failure. The
			// directory is the shots folder that FtpServer made.
			return new FtpCredentials
			{
				ServerToConnectTo = "127.0.0.1",
				PortToConnectTo = (uint)_server.Port,
				LoginToAttempt = FtpServer.User,
				PasswordToAttempt = password,
				FtpDirectory = "shots"
			};
		}

		[Fact]
		public void LoginIsChecked()
		{
			CommunicationManager manager = new CommunicationManager();
			manager.SetCredentials( ShareTargetType.Ftp, Credentials( FtpServer.Password ) );
			manager.ValidateCredentials( ShareTargetType.Ftp );

			manager.SetCredentials( ShareTargetType.Ftp, Credentials( "wrong" ) );
			Assert.Throws<AuthenticationException>( () => manager.ValidateCredentials( ShareTargetType.Ftp ) );
			FtpCredentials noServer = Credentials( FtpServer.Password );
			// With no server name, the check must still fail as an authentication error, not a
			// network one.
			noServer.ServerToConnectTo = null;
			manager.SetCredentials( ShareTargetType.Ftp, noServer );
			Assert.Throws<AuthenticationException>( () => manager.ValidateCredentials( ShareTargetType.Ftp ) );

			FtpCredentials nobodyListening = Credentials( FtpServer.Password );
			// Nothing listens on this port, so the connection itself fails and must surface as
			// NetworkException.
			nobodyListening.PortToConnectTo = (uint)LocalServer.FreePort();
			manager.SetCredentials( ShareTargetType.Ftp, nobodyListening );
			Assert.Throws<NetworkException>( () => manager.ValidateCredentials( ShareTargetType.Ftp ) );
		}

		[Fact]
		public void FileInTheFolderCanBeDeletedOnce()
		{
			// The file is written straight into the served folder, so it exists without any
			// upload.
			File.WriteAllText( Path.Combine( _server.Root, "shots", "shot.png" ), "picture" );
			FtpTarget target = new FtpTarget( new ObsaDex.Jing.Engine.FtpClient() );
			target.Credentials = Credentials( FtpServer.Password );

			Assert.True( target.IsMediaOnServer( "shot.png" ) );
			Assert.False( target.IsMediaOnServer( "missing.png" ) );
			target.DeleteMedia( "shot.png" );
			Assert.False( File.Exists( Path.Combine( _server.Root, "shots", "shot.png" ) ) );
			Assert.Throws<MediaNotFoundException>( () => target.DeleteMedia( "shot.png" ) );
		}

		/// <summary>
		/// A server that takes the login and answers every file command with 450, file busy.
		/// </summary>
		private class BusyServer : IFtpClient
		{
			public event FileTransferStatusEventHandler FileTransferStatus { add { } remove { } }
			public bool Connected { get { return false; } }
			public void Connect( string serverName, uint port ) { }
			public void Login( string userName, string password ) { }
			public void ChangeCurrentFolder( string folder ) { }
			/// <summary>
			/// 450 is a temporary refusal, and the target must pass it on instead of treating the
			/// file as already gone.
			/// </summary>
			public void DeleteFile( string fileName ) { throw new WrappedFtpReplyException( "busy", 450 ); }
			public void Disconnect() { }
			public string SendCustomCommand( string command ) { throw new WrappedFtpReplyException( "busy", 450 ); }
			public void SendFile( string localFullPathToFile, string remoteFileName ) { }
			public void Abort() { }
		}

		[Fact]
		public void RefusedDeleteIsNotTakenForDone()
		{
			FtpTarget target = new FtpTarget( new BusyServer() );
			target.Credentials = Credentials( FtpServer.Password );
			Assert.Equal( 450, Assert.Throws<WrappedFtpReplyException>( () => target.DeleteMedia( "shot.png" ) ).ReplyCode );
		}

		private ObsaDex.Jing.Engine.FtpClient LoggedIn()
		{
			ObsaDex.Jing.Engine.FtpClient client = new ObsaDex.Jing.Engine.FtpClient();
			client.Connect( "127.0.0.1", (uint)_server.Port );
			client.Login( FtpServer.User, FtpServer.Password );
			return client;
		}

		private static string LocalFile( int length )
		{
			// The content is all zero bytes, because only the length matters to the transfer
			// tests.
			string path = Path.GetTempFileName();
			File.WriteAllBytes( path, new byte[ length ] );
			return path;
		}

		[Fact]
		public void SendFileReportsItsProgress()
		{
			ObsaDex.Jing.Engine.FtpClient client = LoggedIn();
			List<FileTransferStatusEventArgs> statuses = new List<FileTransferStatusEventArgs>();
			client.FileTransferStatus += ( sender, e ) => statuses.Add( e );
			// The folder is not changed after login, so the file lands in Root rather than in
			// shots.
			client.SendFile( LocalFile( 100000 ), "sent.bin" );
			client.Disconnect();

			Assert.Equal( 100000, new FileInfo( Path.Combine( _server.Root, "sent.bin" ) ).Length );
			// Only the last status is checked, and it must report the whole file in both counts.
			Assert.Equal( 100000, statuses[ statuses.Count - 1 ].BytesTransferred );
			Assert.Equal( 100000, statuses[ statuses.Count - 1 ].BytesTotal );
		}

		[Fact]
		public void AbortFromTheStatusHandlerStopsTheTransfer()
		{
			ObsaDex.Jing.Engine.FtpClient client = LoggedIn();
			// Abort is called from the status callback on the sending thread, and it must stop the
			// transfer before the file is complete.
			client.FileTransferStatus += ( sender, e ) => client.Abort();
			Assert.Throws<FtpAbortException>( () => client.SendFile( LocalFile( 100000 ), "aborted.bin" ) );
			Assert.True( new FileInfo( Path.Combine( _server.Root, "aborted.bin" ) ).Length < 100000 );
		}

		[Fact]
		public void NegativeReplyKeepsItsCode()
		{
			ObsaDex.Jing.Engine.FtpClient client = LoggedIn();
			// SIZE on a missing file draws 550 from the server, and that code must survive into
			// ReplyCode.
			WrappedFtpReplyException refused = Assert.Throws<WrappedFtpReplyException>( () => client.SendCustomCommand( "SIZE missing" ) );
			Assert.Equal( 550, refused.ReplyCode );
		}
	}
}

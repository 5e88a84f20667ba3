/*
 * Starts an external server process for tests and kills it on Dispose. The port is picked at
 * construction by briefly binding port 0 on loopback, so a subclass can pass Port to the process
 * it launches. Start then polls that port with TCP connects until one succeeds or 20 seconds pass.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace ObsaDex.Tests
{
	/// <summary>
	/// A server process that a test class starts on a free loopback port and stops when it ends.
	/// </summary>
	public abstract class LocalServer : IDisposable
	{
		/// <summary>
		/// Set before any constructor body runs, so a subclass constructor can already build its
		/// command line from Port.
		/// </summary>
		public readonly int Port = FreePort();
		private Process _process;

		public static int FreePort()
		{
			// Port 0 makes the system pick an unused port; stopping the listener releases it for
			// the server process to bind.
			TcpListener listener = new TcpListener( IPAddress.Loopback, 0 );
			listener.Start();
			int port = ( (IPEndPoint)listener.LocalEndpoint ).Port;
			listener.Stop();
			return port;
		}

		protected void Start( string fileName, string arguments )
		{
			_process = Process.Start( new ProcessStartInfo( fileName, arguments ) { UseShellExecute = false } );
			// Retries every 100 ms. A refused connect throws SocketException, which is ignored so
			// the loop tries again until the deadline.
			for( DateTime until = DateTime.Now.AddSeconds( 20 ); DateTime.Now < until; Thread.Sleep( 100 ) )
			{
				try
				{
					using( new TcpClient( "127.0.0.1", Port ) )
					{
						return;
					}
				}
				catch( SocketException )
				{
				}
			}
			throw new TimeoutException( fileName + " " + arguments + " did not start listening" );
		}

		public void Dispose()
		{
			// Kills only a process that is still running, then waits so it has fully exited before
			// the test class ends.
			if( !_process.HasExited )
				_process.Kill();
			_process.WaitForExit();
		}
	}
}

/*
 * FTP session contract. Connect to a server and port, log in, then run folder and file commands,
 * then disconnect. FileTransferStatus reports transfers and Abort stops one.
 */
using Xceed.Ftp;

namespace ObsaDex.Jing.Engine
{
	public interface IFtpClient
	{
		void Connect( string serverName, uint port );
		void Login( string userName, string password );
		void ChangeCurrentFolder( string folder );
		void DeleteFile( string fileName );
		void Disconnect();
		string SendCustomCommand( string command );
		void SendFile( string localFullPathToFile, string remoteFileName );
		void Abort();
		bool Connected { get; }
		event FileTransferStatusEventHandler FileTransferStatus;
	}
}

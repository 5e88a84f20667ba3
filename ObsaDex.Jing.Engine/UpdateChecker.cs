using System;
using System.Net;
using System.Xml;
using ObsaDex.Net.Rest;
using System.ComponentModel;
using System.IO;

namespace ObsaDex.Jing.Engine
{
	/// <summary>
	/// This class will check the server for updates and download them if asked to.
	/// 
	/// To use, pass the url provider and the updaterId ( the plugin ID of the updater you wish to check ) to the constructor.
	/// 
	/// Then, call the CheckForUpdates method.
	/// CheckForUpdates will return true if there is an update, false if there is no update.
	/// This data will be returned from the server.  If there is a problem, CheckForUpdates will return false.
	/// 
	/// The caller can set or hook up to the UpdateDownloadProgressEvent event to get information on how the
	/// download is working.
	/// 
	/// Then call the DownloadUpdate method to download the update.  When the download is finished, the UpdateDownloadCompletedEvent event will
	/// be fired, so hook up to that event to see when we're done.
	/// 
	/// The UpdateType field of the update information holds one of the following values:
	/// 
	/// Suggested - The update is not required.  You can use it if you wish.
	/// Critical - Update is required. 
	/// </summary>
	public class UpdateChecker
	{
		#region Constructors

		public UpdateChecker( IRestApiProvider restApiProvider, IRestApiUrlProvider urlProvider, string updaterID, Version applicationVersion, IFileDownloader downloadWorker )
		{
			if ( restApiProvider == null )
			{
				throw new ArgumentNullException( "restApiProvider" );
			}
			_restApiProvider = restApiProvider;
			if ( applicationVersion == null )
			{
				throw new ArgumentNullException( "applicationVersion" );
			}
			_applicationVersion = applicationVersion;
			if ( urlProvider == null )
			{
				throw new ArgumentNullException( "urlProvider" );
			}
			_urlProvider = urlProvider;
			if ( updaterID == null )
			{
				throw new ArgumentNullException( "updaterID" );
			}
			_updaterID = updaterID;
			if ( downloadWorker == null )
			{
				throw new ArgumentNullException( "downloadWorker" );
			}
			_downloadWorker = downloadWorker;
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// The update status as an enumeration.
		/// </summary>
		public UpdateDownloadStatus UpdateStatus
		{
			get { return _updateStatus; }
		}

		/// <summary>
		/// The update information from the last CheckForUpdates; its UpdateType tells whether the
		/// update is required.
		/// </summary>
		public UpdateInfo UpdateInformation
		{
			get { return _updateInfo; }
		}

		/// <summary>
		/// Current version as a string.
		/// </summary>
		/// <returns>Version number.</returns>
		public string CurrentVersion()
		{
			return _updateInfo.Version.ToString();
		}

		/// <summary>
		/// Check for updates.
		/// </summary>
		public bool CheckForUpdates()
		{
			return CheckForUpdates( false );
		}

		/// <summary>
		/// Check for updates with the ability to cause an exception to be thrown.
		/// </summary>		
		/// <param name="allowThrow">Indicates whether exceptions should be raised</param>
		/// <returns></returns>
		public bool CheckForUpdates( bool allowThrow )
		{
			// Assume we don't have an update
			bool updateMe = false;

			try
			{
				_updateInfo = GetLatestUpdateInfo( _updaterID );
			}
			catch ( Exception e )
			{
				if ( allowThrow )
				{
					throw e;
				}
			}
			// Did we get any information?
			if ( _updateInfo != null )
			{
				//we got some information,so check to see if the version number on the server is greater than the one we have
				updateMe = ( _updateInfo.Version > _applicationVersion );
			}
			else
			{
				//Something bad happened here...there was an error contacting the server
				//so we'll set the UpdateInfo here
				_updateInfo = new UpdateInfo();
				_updateInfo.UpdateType = UpdateType.Unknown;
			}

			return updateMe;
		}

		#endregion Public Methods
		
		#region Private Member Variables

		private Version _applicationVersion;
		private string _updateFile = string.Empty;
		private IRestApiUrlProvider _urlProvider;
		private string _updaterID;
		private UpdateInfo _updateInfo = new UpdateInfo();
		private IRestApiProvider _restApiProvider;
		private UpdateDownloadStatus _updateStatus;
		private IFileDownloader _downloadWorker;
		#endregion Private Member Variables

		#region Private Members

		/// <summary>
		/// This method will check the server to see if there is a new update available.
		/// </summary>
		/// <param name="pluginId">pluginID of the plugin who's updates you wish to check.</param>
		/// <returns>UpdateInfo class that contains all the update information.</returns>
		private UpdateInfo GetLatestUpdateInfo( string pluginId )
		{
			UpdateInfo updateInfo = null;
			bool success = false;
			XmlDocument xmlDoc = null;
			using ( RestCall call = _restApiProvider.CreateRestCall( RestCall.RestCallType.HTTP, _urlProvider ) )
			{
				//set up the call
				call.Parameters.Add( "method", "Updater.Plugin.GetLatestInfo" );
			    call.Parameters.Add( "pluginId", pluginId );

				//Perform the api call
			    try
			    {
			        success = call.PerformCall(RestCall.ResponseType.XML);
			        xmlDoc = call.ResponseDoc;
			    }
			    catch (WebException wex)
			    {
			        // Check for proxy auth stuff
			        if (wex.Status == WebExceptionStatus.ProtocolError)
			        {
			            HttpWebResponse webResponse = wex.Response as HttpWebResponse;
			            if ( webResponse != null && webResponse.StatusCode == HttpStatusCode.ProxyAuthenticationRequired )
			            {
			                throw new ProxyAuthenticationException("Need auth", wex);
			            }
			        }
			        success = false;
			    }
			    catch (Exception)
			    {
			        success = false;
			    }
			}
		   
			if ( success )
			{
				//make a local updateInfo object to hold the stuff
				updateInfo = new UpdateInfo();
				
				//Get our data from the XmlDocument
				updateInfo.ID = RestUtil.DecodeString( xmlDoc.SelectSingleNode( "//pluginInfo/pluginId" ).InnerText );
				updateInfo.Name = RestUtil.DecodeString( xmlDoc.SelectSingleNode( "//pluginInfo/name" ).InnerText );
				updateInfo.Description = RestUtil.DecodeString( xmlDoc.SelectSingleNode( "//pluginInfo/description" ).InnerText );
				updateInfo.Version = new Version( RestUtil.DecodeString( xmlDoc.SelectSingleNode( "//pluginInfo/version" ).InnerText ) );
				updateInfo.Language = RestUtil.DecodeString( xmlDoc.SelectSingleNode( "//pluginInfo/language" ).InnerText );
				updateInfo.Type = RestUtil.DecodeString( xmlDoc.SelectSingleNode( "//pluginInfo/type" ).InnerText );

				//This one needs some adjustments.
				string updateType = RestUtil.DecodeString( xmlDoc.SelectSingleNode( "//pluginInfo/updateType" ).InnerText );
				try
				{
					updateInfo.UpdateType = ( UpdateType ) Enum.Parse( typeof( UpdateType ), updateType, true );
				}
				catch ( ArgumentException )
				{
					updateInfo.UpdateType = UpdateType.Unknown;
				}

				updateInfo.Url = RestUtil.DecodeString( xmlDoc.SelectSingleNode( "//pluginInfo/url" ).InnerText );
				updateInfo.FileHash = RestUtil.DecodeString( xmlDoc.SelectSingleNode( "//pluginInfo/fileHash" ).InnerText );
			}
			return updateInfo;
		}

		/// <summary>
		/// Small class that holds all the update info.
		/// </summary>
		public class UpdateInfo
		{
            public string ID;
            public string Name;
			public string Description;
			public Version Version = new Version( 0, 0, 0 );
			public string Language;
			public string Type;
			public UpdateType UpdateType = UpdateType.None;
			public string Url;
			public string FileHash;
		}

		/// <summary>
		/// This method will download the update to the temp folder.
		/// </summary>
		public void DownloadUpdate()
		{
			//if we're already downloading, return.
			if ( _updateStatus == UpdateDownloadStatus.Downloading )
			{
				return;
			}

			_downloadWorker.DownloadProgressChanged += Update_DownloadProgressChanged;
			_downloadWorker.DownloadFileCompleted += Update_DownloadFileCompleted;

			if ( _updateStatus == UpdateDownloadStatus.PendingInstall )
			{
				AsyncCompletedEventArgs acea = new AsyncCompletedEventArgs( null, false, null );
				Update_DownloadFileCompleted( null, acea );
				return;
			}
			// Make a unique filename and download to the temp folder;
			string filePath = Path.GetTempPath() + "JingSetup" + _updateInfo.Version + ".exe";
			_updateStatus = UpdateDownloadStatus.Downloading;
			_downloadWorker.DownloadFileAsync( new Uri( _updateInfo.Url ), filePath, filePath );
		}

		/// <summary>
		/// Forward the download progress event to an external listener.
		/// </summary>
		private void Update_DownloadProgressChanged( object sender, DownloadProgressChangedEventArgs e )
		{
			if ( UpdateDownloadProgressEvent != null )
			{
				UpdateDownloadProgressEvent( sender, e );
			}
		}

		private void Update_DownloadFileCompleted( object sender, AsyncCompletedEventArgs e )
		{
			_updateStatus = e.Cancelled || e.Error != null ? UpdateDownloadStatus.None : UpdateDownloadStatus.PendingInstall;
			_downloadWorker.DownloadProgressChanged -= Update_DownloadProgressChanged;
			_downloadWorker.DownloadFileCompleted -= Update_DownloadFileCompleted;
			if ( UpdateDownloadCompletedEvent != null )
			{
				UpdateDownloadCompletedEvent( sender, e );
			}
		}

		/// <summary>
		/// Cancel the download.
		/// </summary>
		public void CancelDownload()
		{
			if ( _downloadWorker != null )
			{
				if ( _downloadWorker.IsBusy )
				{
					_downloadWorker.CancelAsync();
				}
			}
		}
		#endregion Private Methods

		#region Event Declarations

		/// <summary>
		/// Hook up to this event to get download progress updates.
		/// </summary>
		public EventHandler<DownloadProgressChangedEventArgs> UpdateDownloadProgressEvent;

		/// <summary>
		/// Hook up to this event to find out when the update has completed.
		/// </summary>
		public EventHandler<AsyncCompletedEventArgs> UpdateDownloadCompletedEvent;
		#endregion Event Declarations

		#region Enums

		/// <summary>
		/// This enum indicates the type of update.
		/// </summary>
		public enum UpdateType
		{
			/// <summary>
			/// Unknown implies some sort of error condition.
			/// </summary>
			Unknown,
			/// <summary>
			/// This update is suggested, but is not critical.
			/// </summary>
			Suggested,
			/// <summary>
			/// This update is critical and MUST be performed.
			/// </summary>
			Critical,
			/// <summary>
			/// There is no update.
			/// </summary>
			None
		}

		/// <summary>
		/// This enum indicates the status of the update.
		/// </summary>
		public enum UpdateDownloadStatus
		{
			/// <summary>
			/// No download is in progress.
			/// </summary>
			None,
			/// <summary>
			/// Download is in progress.
			/// </summary>
			Downloading,
			/// <summary>
			/// The update has been downloaded, but not installed.
			/// </summary>
			PendingInstall
		}

		#endregion Enums
	}
}

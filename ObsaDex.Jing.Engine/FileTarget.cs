/*
 * Publishes capture files by copying them into a configured output directory. All file-system
 * calls go through an IFileApi, so they can be replaced in tests. Delete, upload, link and embed
 * first run ValidateCanAccessTarget, which checks that the directory exists and proves write
 * access with a probe file. Uploads pick a free file name, copy the file, and raise progress at
 * zero and at full length. Links and embed markup are built from format strings held in
 * FileCredentials. Every path is OutputDirectory concatenated with a file name, so the directory
 * string must end with a separator.
 */
using System;
using System.Xml.XPath;
using System.IO;

namespace ObsaDex.Jing.Engine
{
	public class FileTarget : IShareTarget
	{
		/// <summary>
		/// Starts as an empty FileCredentials so the field is never null. Until OutputDirectory is
		/// set, every access check throws AuthenticationException.
		/// </summary>
		private FileCredentials _credentials = new FileCredentials();

		/// <summary>
		/// additional encapsulation that allows easier mocking for this class
		/// </summary>
		private IFileApi _fileApi;

		/// <summary>
		/// Takes in an object that allows us to control our FileApiWrapper calls
		/// This allows us to isolate these FileApiWrapper calls in our unit Tests easier
		/// </summary>
		/// <param name="fileApi"></param>
		public FileTarget( IFileApi fileApi )
		{
			_fileApi = fileApi;
		}

		#region Events
		/// <summary>
		/// Event that announces there is progress (or new byte count to announce) from the outputtting our file(s)
		/// </summary>
		public event EventHandler< TransferProgressEventArgs > ProgressChanged;

		/// <summary>
		/// Handlers run synchronously on the thread that calls UploadMedia, so a slow handler
		/// delays the upload.
		/// </summary>
		protected virtual void OnProgressChanged( TransferProgressEventArgs e )
		{
			if( ProgressChanged != null )
			{
				ProgressChanged( this, e );
			}
		}
		#endregion

		#region Properties
		/// <summary>
		/// For future proofing in the class :) and so we can have credentials that are specific
		/// to the instance that we pass in
		/// </summary>
		public IShareCredentials Credentials
		{
			get
			{
				return _credentials;
			}
			set
			{
				// A null value, or one that is not FileCredentials, is ignored and the current
				// credentials stay in place.
				if( null != ( value as FileCredentials ) )
					_credentials = ( FileCredentials )value;
			}
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Version is only used for web services
		/// </summary>
		public void ValidateVersion()
		{
		}

		/// <summary>
		/// Deletes the file with name mediaId in the current output directory
		/// </summary>
		/// <param name="mediaId"></param>
		public void DeleteMedia( string mediaId )
		{
			// An empty id is rejected along with null, since OutputDirectory plus an empty name
			// would point at the directory itself.
			if( String.IsNullOrEmpty( mediaId ) )
				throw new ArgumentNullException( "mediaId can not be null" );

			ValidateCanAccessTarget();

			// With OutputDirectory "C:\out\" and mediaId "shot.png" this gives "C:\out\shot.png".
			// Without the trailing separator the two parts would run together.
			string filename = _credentials.OutputDirectory + mediaId;

			// A missing file is reported as MediaNotFoundException before any delete is attempted.
			if( !_fileApi.File_Exists( filename ) )
				throw new MediaNotFoundException( "File does not exists" );

			_fileApi.File_Delete( filename );
		}

		/// <summary>
		/// Asks if a file exists in the current output directory
		/// </summary>
		/// <param name="mediaId"></param>
		/// <returns>True if the file exists, false otherwise</returns>
		public bool IsMediaOnServer( string mediaId )
		{
			if( String.IsNullOrEmpty( mediaId ) )
				throw new ArgumentNullException( "mediaId can not be null" );

			// This is a plain existence check with no access validation. GetUrl and GetEmbed
			// validate access themselves before calling it.
			return _fileApi.File_Exists( _credentials.OutputDirectory + mediaId );
		}

		/// <summary>
		/// Attempts to upload the specified document to the existing output directory, 
		/// on name collossions it appends unique 000 - 999
		/// </summary>
		/// <returns>The name given to the output of the content file, in the output directory</returns>
		public string UploadMedia( IContentDocument document )
		{
			//Validate our paremeters
			if( document == null )
				throw new ArgumentNullException( "Document can not be null" );

			ValidateCanAccessTarget();

			//suggest a filename for the file
			string proposedFilename = document.FilenameForServer;

			//pull out the extension seperatly
			string extension = Path.GetExtension( proposedFilename );
			string filenameWithoutExtension = Path.GetFileNameWithoutExtension( proposedFilename );

			// if a file exsits with our suggested filename let's figure out a new suffix
			// attach a three digit unique counter at the end of the file to resolve this (max of 1000 attempts)
			int maxUniqueAttempt = 1000;

			// Each suffix is built from the original base name, so "shot.png" is tried, then
			// "shot_001.png", then "shot_002.png", and suffixes never stack. The "000" format
			// keeps the counter at three digits, and at most 999 suffixed names are produced.
			for( int counter = 1; counter < maxUniqueAttempt; counter++ )
			{
				//file doesn't exist, break free and upload!
				if( !_fileApi.File_Exists( _credentials.OutputDirectory + proposedFilename ) )
				{
					break;
				}

				//figure out new suffix if file exists
				proposedFilename = filenameWithoutExtension + "_" + counter.ToString( "000" ) + extension;
			}

			// The total is read from the source file, so the final progress value equals the
			// number of bytes copied.
			long documentLength = _fileApi.File_Length( document.FullPathToMediaFile );

			// The same args object is raised twice and changed in between, so a subscriber that
			// keeps the reference will see BytesTransfered change. Progress is only zero before
			// the single copy call and full length after it.
			var progressArgs = new TransferProgressEventArgs( 0, documentLength );
			OnProgressChanged( progressArgs );

			_fileApi.File_Copy( document.FullPathToMediaFile, _credentials.OutputDirectory + proposedFilename );

			progressArgs.BytesTransfered = documentLength;
			OnProgressChanged( progressArgs );

			// The caller needs this actual name, which can differ from FilenameForServer by the
			// added suffix.
			return proposedFilename;
		}

		/// <summary>
		/// The URL to link people to a specific document on a server
		/// For isMe site this would literally be http://server-address/output_dir/mediaFileNameOnServer.swf
		/// </summary>
		/// <returns>web url link to document on file system</returns>
		public string GetUrl( IContentDocument document )
		{
			if( document == null )
				throw new ArgumentNullException( "Document can not be null" );

			ValidateCanAccessTarget();

			string mediaId = document.MediaIdOnServer;
			// UrlShareText fills {0} with the id, {1} with the width and {2} with the height. For
			// example, "{0}?w={1}&h={2}" with id "a.swf" at 640x480 yields "a.swf?w=640&h=480". A
			// format item above {2} makes String.Format throw FormatException.
			if( !IsMediaOnServer( mediaId ) )
				throw new MediaNotFoundException();

			//url share text has three wildcard's to fill in {0}=outputId,{1}=width,{2}=height 
			return String.Format( _credentials.UrlShareText, mediaId, document.ServerSize.Width, document.ServerSize.Height );
		}

		/// <summary>
		/// Legacy: Constructs some HTML prepared to display this screencast
		/// </summary>
		public string GetEmbed( IContentDocument document )
		{
			if( document == null )
				throw new ArgumentNullException( "Document can not be null" );

			ValidateCanAccessTarget();

			string mediaId = document.MediaIdOnServer;
			// The template is looked up by the document's ContentType, so every content type that
			// gets shared needs its own EmbedShareText entry. It uses the same three placeholders
			// as the URL text.
			if( !IsMediaOnServer( mediaId ) )
				throw new MediaNotFoundException();

			//embedText look-up uses our document.ContentType Enumeration to find an embedShareText for the given content type {Image,Video,Audio,etc.}
			string embedText = _credentials.EmbedShareText[ document.ContentType ];

			//embed text has three wildcard's to fill in {0}=outputId,{1}=width,{2}=height 
			return String.Format( embedText, mediaId, document.ServerSize.Width, document.ServerSize.Height );
		}

		/// <summary>
		/// Because we are the library that loads from Configuration.xml that our GUI passes us we can only do basic validations
		///  
		/// Common Library Defaults:
		/// 1) Should not be null or empty to make sense
		/// 2) File location should exist
		/// </summary>
		public void ValidateCredentials()
		{
			// This only requires that the setting names an existing directory. Unlike
			// ValidateCanAccessTarget it does no write probe, so a read-only directory passes.
			if( String.IsNullOrEmpty( _credentials.OutputDirectory ) || !_fileApi.Directory_Exists( _credentials.OutputDirectory ) )
				throw new AuthenticationException( "The directory is not valid" );
		}

		#endregion

		#region Private Methods
		/// <summary>
		/// Attempts to create a dummy file to see if we really do have access to our directory
		/// </summary>
		private void ValidateCanAccessTarget()
		{
			if( String.IsNullOrEmpty( _credentials.OutputDirectory ) || !_fileApi.Directory_Exists( _credentials.OutputDirectory ) )
				throw new AuthenticationException( "Directory is not valid" );

			bool canReadAndWrite = false;
			//generate a file name
			string uniqueTestFileName = Guid.NewGuid().ToString() + ".test";
			// A GUID name with a ".test" extension does not collide with captured media, so the
			// probe never overwrites or removes a real file.
			string absoluteFilePath = _credentials.OutputDirectory + uniqueTestFileName;

			// The using block disposes whatever File_Create returns right away, closing the handle
			// so the probe can be deleted next.
			try
			{
				// create our new dummy file
				using( _fileApi.File_Create( absoluteFilePath ) )
				{
					// dummy usage to hide warning, also use operator requires a statement we can't just have this by itself
				}
				// test our file exists successfully
				canReadAndWrite = _fileApi.File_Exists( absoluteFilePath );

				// cleanup our dummy file
				if( canReadAndWrite )
				{
					// Removes the probe so access checks leave nothing behind in the output
					// directory.
					_fileApi.File_Delete( absoluteFilePath );
					// retest for general info logging's sake
					canReadAndWrite |= !_fileApi.File_Exists( absoluteFilePath );
				}
			}
			catch( IOException e )
			{
				// Only IOException is turned into AuthenticationException here. Other exception
				// types thrown by the file calls propagate unchanged.
				throw new AuthenticationException( "Unable to get read/write access to directory", e );
			}

			// Reached when the probe could not be found after it was created.
			if( !canReadAndWrite )
				throw new AuthenticationException( "Unable to get read/write access to directory" );
		}
		#endregion

	}
}

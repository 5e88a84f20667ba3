/*
 * Base for captured image and video documents in the local store. Each document gets a GUID that
 * names three files in the store directory: the media file, whose extension comes from the
 * subclass; an XML metadata file written through IXmlSerializable; and a .tmb.png preview. Every
 * constructor runs Initialize first, where the subclass sets its extensions and serializer type.
 * The thumbnail stays in memory only until PersistContent writes it to the preview file; after
 * that the Thumbnail getter reloads it from disk. RestoreContent rebuilds a document from its
 * metadata file.
 */
namespace ObsaDex.Jing.Engine
{
	public abstract class ContentDocumentBase : IContentDocument, System.Xml.Serialization.IXmlSerializable,
		System.ComponentModel.INotifyPropertyChanged
	{
		#region Fields
		/// <summary>
		/// Thumbnails wider than this are scaled down to it, keeping the aspect ratio; for example,
		/// a 1000×600 frame scales by 0.2 to 200×120.
		/// </summary>
		public const int MaxThumbnailPixelWidth = 200;
		/// <summary>
		/// Written into every metadata file. ReadXml ignores files with a higher version, and a
		/// file without a version reads as 0.
		/// </summary>
		protected const uint s_currentMetaDataFileVersion = 1;

		protected string _metaDataFileExtension;
		protected string _mediaFileExtension;
		/// <summary>
		/// Set by subclasses in InitializeContentType. PersistMetadata serializes with this type,
		/// so the subclass's own serializer runs.
		/// </summary>
		protected System.Type _typeOfDocument;
		/// <summary>
		/// Guid.Empty means the id has not been assigned yet; see MediaIdInDataStore.
		/// </summary>
		protected System.Guid _mediaIdInDataStore;
		protected ShareTargetType _shareTarget;
		protected string _mediaIdOnServer;
		protected IFileApi _fileApi = new FileApi();
		/// <summary>
		/// MinValue here and 0 for _fileSize mark values not read yet; both are filled from the
		/// media file on demand.
		/// </summary>
		private System.DateTime _dateCreated = System.DateTime.MinValue;
		private long _fileSize;
		protected string _fullPathToMediaFile;
		protected string _fullPathToMetaDataFile;
		protected string _fullPathToPreviewFile;
		protected string _baseDirectoryLocation;
		protected string _title;
		protected System.Windows.Size _size;
		protected System.Windows.Media.Imaging.BitmapSource _thumbnail;

		/// <summary>
		/// Kept after ReadXml so derived readers can query the same document.
		/// </summary>
		protected System.Xml.XPath.XPathDocument _xDoc;
		protected System.Xml.XPath.XPathNavigator _rootNavigator;
		#endregion
		#region Constructor
		/// <summary>
		/// Leaves the thumbnail and size unset; ReadXml or the Thumbnail getter fills them in
		/// later.
		/// </summary>
		protected ContentDocumentBase()
		{
			Initialize();
		}

		/// <summary>
		/// The passed file API replaces the default FileApi from the field initializer; the other
		/// constructors keep that default.
		/// </summary>
		public ContentDocumentBase(IFileApi fileApi, System.Windows.Media.Imaging.BitmapSource initialFrame)
		{
			if (fileApi == null)
			{
				throw new System.ArgumentNullException("fileApi");
			}
			if (initialFrame == null)
			{
				throw new System.ArgumentNullException("initialFrame");
			}

			Initialize();
			InitializeThumbnail(initialFrame);
			_size = new System.Windows.Size(initialFrame.PixelWidth, initialFrame.PixelHeight);

			_fileApi = fileApi;
		}

		public ContentDocumentBase(System.Windows.Media.Imaging.BitmapSource initialFrame)
		{
			if (initialFrame == null)
			{
				throw new System.ArgumentNullException("initialFrame cannot be null");
			}

			Initialize();
			InitializeThumbnail(initialFrame);
			_size = new System.Windows.Size(initialFrame.PixelWidth, initialFrame.PixelHeight);
		}

		/// <summary>
		/// InitializeContentType has to run before anything uses the extensions or the document
		/// type. The default title is a local timestamp with minute resolution.
		/// </summary>
		private void Initialize()
		{
			InitializeContentType();
			Title = System.DateTime.Now.ToString("yyyy-MM-dd_HHmm");
		}

		protected abstract void InitializeContentType();

		/// <summary>
		/// Clones so the caller's frame is not tied to this document, then freezes the result,
		/// which makes it read-only and usable from other threads.
		/// </summary>
		protected void InitializeThumbnail(System.Windows.Media.Imaging.BitmapSource initialFrame)
		{
			System.Windows.Media.Imaging.BitmapSource newThumbnail = initialFrame.Clone();
			
			if (newThumbnail.PixelWidth > MaxThumbnailPixelWidth)
			{
				System.Windows.Media.Imaging.TransformedBitmap scaledThumbnail =
					new System.Windows.Media.Imaging.TransformedBitmap();
				System.Windows.Media.ScaleTransform scaleTransform = new System.Windows.Media.ScaleTransform();

				scaledThumbnail.BeginInit();
				scaleTransform.ScaleX = MaxThumbnailPixelWidth / (double)newThumbnail.PixelWidth;
				scaleTransform.ScaleY = scaleTransform.ScaleX;
				scaledThumbnail.Transform = scaleTransform;
				scaledThumbnail.Source = newThumbnail;
				scaledThumbnail.EndInit();

				newThumbnail = scaledThumbnail;
			}

			_thumbnail = newThumbnail;
			_thumbnail.Freeze();
		}
		#endregion Constructor
		#region IContentDocument Members

		/// <summary>
		/// Created lazily on first read unless ReadXml has already set it. Every file path is built
		/// from this id, so the first read fixes the document's file names.
		/// </summary>
		public string MediaIdInDataStore
		{
			get
			{
				if (_mediaIdInDataStore == System.Guid.Empty)
				{
					_mediaIdInDataStore = System.Guid.NewGuid();
				}

				return _mediaIdInDataStore.ToString();
			}
		}

		public ShareTargetType ShareTarget
		{
			get { return _shareTarget; }
			set
			{
				_shareTarget = value;
				OnPropertyChanged("ShareTarget");
			}
		}

		public string MediaIdOnServer
		{
			get { return _mediaIdOnServer; }
			set
			{
				_mediaIdOnServer = value;
				OnPropertyChanged("MediaIdOnServer");
			}
		}

		/// <summary>
		/// Removes all the invalid characters from the filename based on the rules set in
		/// System.IO.Path.GetInvalidFileNameChars().
		/// </summary>
		public string FilenameForServer
		{
			get
			{
				// Invalid characters are replaced with underscores rather than removed; for
				// example, a title a:b gives a_b followed by the media extension.
				return FilenameValidation.GetFileSafeString(Title, "_") + _mediaFileExtension;								
			}
		}

		public System.DateTime DateCreated
		{
			get
			{
				// A missing file leaves the sentinel in place, so the next read tries again.
				if (_dateCreated == System.DateTime.MinValue && _fileApi.File_Exists(FullPathToMediaFile))
				{
					_dateCreated = _fileApi.File_CreateDate(FullPathToMediaFile);
				}
				return _dateCreated;
			}
		}

		public long FileSize
		{
			get
			{
				// A zero-length file also stays at 0 and is read again every time.
				if (_fileSize == 0 && _fileApi.File_Exists(FullPathToMediaFile))
				{
					_fileSize = _fileApi.File_Length(FullPathToMediaFile);
				}
				return _fileSize;
			}
		}

		public string FullPathToMediaFile
		{
			get
			{
				// Built once, as the store directory, a backslash, the id and the extension. The
				// setter can point the media path elsewhere, but the metadata and preview paths
				// always stay in the store.
				if (string.IsNullOrEmpty(_fullPathToMediaFile))
				{
					_fullPathToMediaFile = BaseDirectoryLocation + "\\" + MediaIdInDataStore + _mediaFileExtension;
				}

				return _fullPathToMediaFile;
			}

			set
			{
				_fullPathToMediaFile = value;
			}
		}

		public string FullPathToMetaDataFile
		{
			get
			{
				if (string.IsNullOrEmpty(_fullPathToMetaDataFile))
				{
					_fullPathToMetaDataFile = BaseDirectoryLocation + "\\" + MediaIdInDataStore + _metaDataFileExtension;
				}

				return _fullPathToMetaDataFile;
			}
		}

		public string FullPathToPreviewFile
		{
			get
			{
				if (string.IsNullOrEmpty(_fullPathToPreviewFile))
				{
					_fullPathToPreviewFile = BaseDirectoryLocation + "\\" + MediaIdInDataStore + ".tmb.png";
				}
				return _fullPathToPreviewFile;
			}
		}

		public string BaseDirectoryLocation
		{
			get
			{
				if (string.IsNullOrEmpty(_baseDirectoryLocation))
				{
					_baseDirectoryLocation = JingDefines.DataStoreDirectory;
				}

				return _baseDirectoryLocation;
			}
		}

		public abstract System.Windows.Size ServerSize { get; }

		public string Title
		{
			get { return _title; }
			set
			{
				_title = value;
				OnPropertyChanged("Title");
			}
		}

		public System.Windows.Size Size
		{
			get { return _size; }
		}

		public System.Windows.Media.Imaging.BitmapSource Thumbnail
		{
			get
			{
				// Lookup order is the in-memory thumbnail, then the preview file, then a PNG named
				// after the id in the store. With none of these it throws MediaNotFoundException.
				// A file that fails to decode is swallowed and the getter returns null.
				if (_thumbnail == null)
				{
					if (_fileApi.File_Exists(FullPathToPreviewFile))
					{
						try
						{
							_thumbnail = DecodeBitmap(FullPathToPreviewFile);
							_thumbnail.Freeze();
						}
						catch (System.Exception)
						{ }
					}
					else
					{
						string pngMediaFile = BaseDirectoryLocation + "\\" + MediaIdInDataStore + ".png";

						if (_fileApi.File_Exists(pngMediaFile) )
						{
							try
							{
								System.Windows.Media.Imaging.BitmapFrame bitmap = DecodeBitmap(pngMediaFile);
								// Uses the PNG's embedded thumbnail when it has one, otherwise the
								// full image, which InitializeThumbnail then scales. The size
								// always comes from the full bitmap.
								System.Windows.Media.Imaging.BitmapSource thumbnail = bitmap.Thumbnail != null
									? bitmap.Thumbnail
									: bitmap;

								InitializeThumbnail(thumbnail);

								_size = new System.Windows.Size(bitmap.PixelWidth, bitmap.PixelHeight);
							}
							catch (System.Exception)
							{ }
						}
						else
						{
							throw new MediaNotFoundException("There is no thumbnail in this ContentDocument");
						}
					}
				}

				return _thumbnail;
			}

			set
			{
				_thumbnail = value;
			}
		}

		/// <summary>
		/// OnLoad decodes all the pixels before the stream is disposed. IgnoreImageCache makes WPF
		/// read the file again rather than reuse a cached image for the same path.
		/// </summary>
		private System.Windows.Media.Imaging.BitmapFrame DecodeBitmap(string filePath)
		{
			using (System.IO.Stream stream = _fileApi.File_Read(filePath))
			{
				System.Windows.Media.Imaging.BitmapFrame bitmap = System.Windows.Media.Imaging.BitmapFrame.Create(stream,
					System.Windows.Media.Imaging.BitmapCreateOptions.IgnoreImageCache, 
					System.Windows.Media.Imaging.BitmapCacheOption.OnLoad);

                stream.Close();
                return bitmap;
            }
		}

		public abstract ContentType ContentType { get; }

		public abstract IContentDocument Clone();

		/// <summary>
		/// Overwrites the metadata file through File_Create; serialization calls WriteXml on this
		/// object.
		/// </summary>
		public virtual void PersistMetadata()
		{
			using (System.IO.Stream stream = _fileApi.File_Create(FullPathToMetaDataFile))
			{
				System.Xml.Serialization.XmlSerializer metaDataSerializer = 
					new System.Xml.Serialization.XmlSerializer(_typeOfDocument);

				metaDataSerializer.Serialize(stream, this);

				stream.Flush();
				stream.Close();
			}
		}

		/// <summary>
		/// Writes the in-memory thumbnail to the preview file, then drops it to free memory; the
		/// Thumbnail getter reloads it from that file. Resetting the sentinels makes DateCreated
		/// and FileSize read the media file again. Metadata is written every time, whether or not a
		/// thumbnail was present.
		/// </summary>
		public virtual void PersistContent()
		{
			if (_thumbnail != null)
			{
				System.Windows.Media.Imaging.PngBitmapEncoder encoder =
					new System.Windows.Media.Imaging.PngBitmapEncoder();
				encoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(_thumbnail));

				using (System.IO.Stream fs = _fileApi.File_Create(FullPathToPreviewFile))
				{
					encoder.Save(fs);
					fs.Flush();
					fs.Close();
					_fileSize = 0;
					_dateCreated = System.DateTime.MinValue;
				}
				_thumbnail = null;
			}

			PersistMetadata();
		}

		/// <summary>
		/// Deletes the metadata, media and preview files, in that order.
		/// </summary>
		public void DeleteContent()
		{
			_fileApi.File_Delete(FullPathToMetaDataFile);
			_fileApi.File_Delete(FullPathToMediaFile);
			_fileApi.File_Delete(FullPathToPreviewFile);
		}

		/// <summary>
		/// Returns null when the media file is missing. The caller owns the open stream and must
		/// dispose it.
		/// </summary>
		public System.IO.Stream MediaStream
		{
			get
			{
				System.IO.FileStream stream = null;
				if (System.IO.File.Exists(FullPathToMediaFile))
				{
					stream = new System.IO.FileStream(FullPathToMediaFile,
						System.IO.FileMode.Open, System.IO.FileAccess.Read);
				}

				return stream;
			}
		}
		#endregion

		#region Static Methods
		/// <summary>
		/// Chooses the document type from the extension: .tsi gives an image, .tsd gives a video,
		/// and anything else gives null. A missing file or any read or parse failure also gives
		/// null. EndsWith is case-sensitive here, so .TSI gives null.
		/// </summary>
		public static IContentDocument RestoreContent(string fullPathToFile)
		{
			IContentDocument doc = null;
			if (System.IO.File.Exists(fullPathToFile))
			{
				try
				{
					using (System.IO.FileStream fileStream = System.IO.File.OpenRead(fullPathToFile))
					{
						if (fullPathToFile.EndsWith(".tsi"))
						{
							System.Xml.Serialization.XmlSerializer metaDataSerializer =
								new System.Xml.Serialization.XmlSerializer(typeof(ImageDocument));

							doc = (ImageDocument)metaDataSerializer.Deserialize(fileStream);
						}
						else if (fullPathToFile.EndsWith(".tsd"))
						{
							System.Xml.Serialization.XmlSerializer metaDataSerializer =
								new System.Xml.Serialization.XmlSerializer(
									typeof(VideoDocument));

							doc = (VideoDocument)metaDataSerializer.Deserialize(fileStream);
						}
						else
						{
							return null;
						}
					}
				}
				catch (System.Exception)
				{
					doc = null;
				}
			}

			return doc;
		}
		#endregion


		#region Serialization functions
		/// <summary>
		/// Returning null is the usual answer for IXmlSerializable.
		/// </summary>
		public System.Xml.Schema.XmlSchema GetSchema()
		{
			return null;
		}

		/// <summary>
		/// Loads the whole element into an XPathDocument and searches with //, so element order
		/// does not matter. An absent element leaves its field unchanged. A malformed
		/// MediaIdInDataStore makes the Guid constructor throw.
		/// </summary>
		public virtual void ReadXml(System.Xml.XmlReader reader)
		{
			_xDoc = new System.Xml.XPath.XPathDocument(reader);
			_rootNavigator = _xDoc.CreateNavigator();
			
			uint metaFileVersion = 0;
			System.Xml.XPath.XPathNavigator temp = null;

			//Check the version of this metadata file.  Version does not exist in file in older
			//versions so we need to take that into account in our code here.
			temp = _rootNavigator.SelectSingleNode("//MetaFileVersion");
			if (temp != null)
			{
				uint.TryParse(temp.Value,out metaFileVersion);
			}

			// Versions up to the current one are read; a higher version leaves every field at its
			// default.
			if (metaFileVersion <= ContentDocumentBase.s_currentMetaDataFileVersion )
			{
				temp = _rootNavigator.SelectSingleNode("//MediaIdInDataStore");
				_mediaIdInDataStore = (temp == null) ? _mediaIdInDataStore :
					new System.Guid(temp.Value);

				temp = _rootNavigator.SelectSingleNode("//MediaIdOnServer");
				_mediaIdOnServer = (temp == null) ? _mediaIdOnServer : temp.Value;

				temp = _rootNavigator.SelectSingleNode("//Title");
				_title = (temp == null) ? _title : temp.Value;

				temp = _rootNavigator.SelectSingleNode("//ShareTarget");
				if (temp != null)
				{
					if (!string.IsNullOrEmpty(temp.Value))
					{
						try
						{
							// The parse ignores case, so screencast and Screencast both work.
							_shareTarget = (ShareTargetType)
								System.Enum.Parse(typeof(ShareTargetType), temp.Value, true);
						}
						catch (System.ArgumentException)
						{
							// Previous document is trying to share to some fake media or version of media.
							// Just throw away the target and recreate it later of update hasn't taken place.
							_shareTarget = ShareTargetType.None;
						}
					}
				}
				else if (!string.IsNullOrEmpty(MediaIdOnServer))
				{
					// Older versions of Jing did not save out share target.  So if we have some
					// MediaIdOnServer, it came from Screencast.com
					ShareTarget = ShareTargetType.Screencast;
				}

				System.Xml.XPath.XPathNavigator width = _rootNavigator.SelectSingleNode("//Width");
				System.Xml.XPath.XPathNavigator height = _rootNavigator.SelectSingleNode("//Height");
				if (width != null && height != null)
				{
                    int intWidth = 0;
                    int intHeight = 0;
					// A failed parse leaves 0; for example, a stored width of 12.5 reads back as
					// 0.
					int.TryParse(width.Value, out intWidth) ;
					int.TryParse(height.Value, out intHeight);
					_size = new System.Windows.Size(intWidth, intHeight);
				}
			}
		}

		/// <summary>
		/// Reading MediaIdInDataStore here creates the id if needed. An unshared document writes
		/// ShareTarget as None, which ReadXml parses back.
		/// </summary>
		public void WriteXml(System.Xml.XmlWriter writer)
		{
			writer.WriteElementString("MetaFileVersion",
				ContentDocumentBase.s_currentMetaDataFileVersion.ToString());
			writer.WriteElementString("MediaIdInDataStore", MediaIdInDataStore);
			writer.WriteElementString("ShareTarget", ShareTarget.ToString());
			writer.WriteElementString("MediaIdOnServer", MediaIdOnServer);
			writer.WriteElementString("Title", Title);
			writer.WriteElementString("Width",  Size.Width.ToString());
			writer.WriteElementString("Height",  Size.Height.ToString());
		}
		#endregion

		#region INotifyPropertyChanged Interface
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Raised on the thread that set the property, including the background share thread when
		/// it sets MediaIdOnServer.
		/// </summary>
		private void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
			}
		}
		#endregion
	}
}

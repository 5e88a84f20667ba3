using System;
using System.Windows.Media.Imaging;

namespace ObsaDex.Jing.Engine
{
	public class VideoDocument : ContentDocumentBase
	{
		#region Contructors/Destructor/Initialize

		public VideoDocument() : base()
		{
		}

		public VideoDocument(IFileApi fileApi, System.Windows.Media.Imaging.BitmapSource initialFrame)	: base(fileApi, initialFrame)
		{
		}

		public VideoDocument(System.Windows.Media.Imaging.BitmapSource initialFrame)
			: base(initialFrame)
		{
		}

		protected override void InitializeContentType()
		{
			_typeOfDocument = typeof (VideoDocument);
			_metaDataFileExtension = ".tsd";
			_mediaFileExtension = ".swf";
		}
		#endregion

		public override IContentDocument Clone()
		{
			VideoDocument _clone = new VideoDocument();
			// Create the Temp directory if it doesn't exist, as SettingsDirectory does for itself
			System.IO.Directory.CreateDirectory(JingDefines.SettingsDirectory + "\\Temp");
			_clone.FullPathToMediaFile =
				JingDefines.SettingsDirectory + "\\Temp\\" + _clone.MediaIdInDataStore + _clone._mediaFileExtension;
			_fileApi.File_Copy(this.FullPathToMediaFile, _clone.FullPathToMediaFile);
			_clone._size = this.Size;
			_clone._thumbnail = this.Thumbnail.Clone();
			_clone._thumbnail.Freeze();
			_clone.Title = this.Title;
			_clone.ShareTarget = this.ShareTarget;
			return _clone;
		}

		public override void PersistContent()
		{
			string _mediaFileName = FullPathToMediaFile.Substring(FullPathToMediaFile.LastIndexOf('\\') + 1);
			string persistPath = this.BaseDirectoryLocation + "\\" + _mediaFileName;
			if (!_fileApi.File_Exists(persistPath))
			{
				_fileApi.File_Move(this.FullPathToMediaFile, persistPath);
				this.FullPathToMediaFile = persistPath;
			}
			base.PersistContent();
		}

		public override System.Windows.Size ServerSize
		{
			get
			{
				// Adding additional height to player -- This value was calculated by determining the current size of
				// the FlashDocumentPlayer's control bar(when playing videos) and then adding that value to the height.
				System.Windows.Size s = Size;
				return new System.Windows.Size(s.Width, Size.Height + 18);
			}
		}

		public override ContentType ContentType
		{
			get { return ContentType.Video; }
		}

	}
}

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
			VideoDocument clone = new VideoDocument();
			// Create the Temp directory if it doesn't exist, as SettingsDirectory does for itself
			System.IO.Directory.CreateDirectory(JingDefines.SettingsDirectory + "\\Temp");
			clone.FullPathToMediaFile =
				JingDefines.SettingsDirectory + "\\Temp\\" + clone.MediaIdInDataStore + clone._mediaFileExtension;
			_fileApi.File_Copy(this.FullPathToMediaFile, clone.FullPathToMediaFile);
			clone._size = this.Size;
			clone._thumbnail = this.Thumbnail.Clone();
			clone._thumbnail.Freeze();
			clone.Title = this.Title;
			clone.ShareTarget = this.ShareTarget;
			return clone;
		}

		public override void PersistContent()
		{
			string mediaFileName = FullPathToMediaFile.Substring(FullPathToMediaFile.LastIndexOf('\\') + 1);
			string persistPath = this.BaseDirectoryLocation + "\\" + mediaFileName;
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
				return new System.Windows.Size(Size.Width, Size.Height + 18);
			}
		}

		public override ContentType ContentType
		{
			get { return ContentType.Video; }
		}

	}
}

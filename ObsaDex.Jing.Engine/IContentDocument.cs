/*
 * Describes one media item kept locally as media, metadata and preview files, with its creation
 * date, size and thumbnail. ShareTarget names where it is shared, and MediaIdOnServer,
 * FilenameForServer and ServerSize give its server-side identity. Clone copies the item, and the
 * Persist and Delete methods act on its stored files.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;

namespace ObsaDex.Jing.Engine
{
	public interface IContentDocument
	{
		string MediaIdInDataStore { get; }
		ShareTargetType ShareTarget { get; set; }
		string MediaIdOnServer { get; set; }
		string FullPathToMediaFile { get; set; }
		string FullPathToMetaDataFile { get; }
		string FullPathToPreviewFile { get; }
		DateTime DateCreated { get; }
		long FileSize { get; }
		string BaseDirectoryLocation { get; }
		string Title { get; set; }
	    Size Size { get; }
		BitmapSource Thumbnail { get; set; }
		string FilenameForServer { get; }
		Size ServerSize { get; }
		Stream MediaStream { get; }
		ContentType ContentType { get; }

		IContentDocument Clone();
		void PersistContent();
		void PersistMetadata();
		void DeleteContent();
	}
}

/*
 * A content document that holds a still image. In memory it is a frozen BitmapSource, and on disk
 * it is a PNG media file stored next to a .tsi metadata file through IFileApi. When no bitmap is
 * in memory, the Image getter loads it lazily from FullPathToMediaFile.
 */
using System;
using System.IO;
using System.Windows.Media.Imaging;

using AuthenticationException = System.Security.Authentication.AuthenticationException;
using Size=System.Windows.Size;

namespace ObsaDex.Jing.Engine
{
	public class ImageDocument : ContentDocumentBase, IImageDocument
	{
		#region Contructors/Destructor/Initialize

		public ImageDocument() : base()
		{
		}

		public ImageDocument(IFileApi fileApi, BitmapSource image)
			: base(fileApi, image)
		{
			Image = image;
		}

		public ImageDocument(BitmapSource image)
			: base(image)
		{
			Image = image;
		}

		protected override void InitializeContentType()
		{
			_typeOfDocument = typeof (ImageDocument);
			_metaDataFileExtension = ".tsi";
			_mediaFileExtension = ".png";
		}
		#endregion

		public override IContentDocument Clone()
		{
			ImageDocument clone = new ImageDocument();
			clone.Title = this.Title;
			clone.ShareTarget = this.ShareTarget;
			clone.Image = this.Image;			
			return clone;
		}

		public override void PersistContent()
		{
			// Only a bitmap already in memory is written; otherwise the media file on disk is left
			// as it is.
			if (_imageBitmap != null)
			{
				var png = new PngBitmapEncoder();
				png.Frames.Add(BitmapFrame.Create(_imageBitmap));
				using (var file = _fileApi.File_Create(this.FullPathToMediaFile))
				{
					png.Save(file);
					file.Flush();
					file.Close();
				}
			}
			base.PersistContent();
		}

		public override Size ServerSize
		{
			// The server size is the pixel size itself, whereas videos add height for the player
			// bar.
			get { return Size; }
		}

		public override ContentType ContentType
		{
			get { return ContentType.Image; }
		}

		protected BitmapSource _imageBitmap = null;
		public BitmapSource Image
		{
			set
			{
				try
				{
					if (value != null)
					{
						// The value is cloned and frozen, so later edits to the caller's bitmap do
						// not reach the document, and the frozen copy can be read from any thread.
						_imageBitmap = value.Clone();
						_imageBitmap.Freeze();
						_size = new Size(_imageBitmap.PixelWidth, _imageBitmap.PixelHeight);
						InitializeThumbnail(_imageBitmap);
					}
					else
					{
						_imageBitmap = null;
					}
				}
				catch (Exception)
				{
					throw;
				}
			}
			get
			{
				if (_imageBitmap == null)
				{
					if (_fileApi.File_Exists(FullPathToMediaFile))
					{
						try
						{
							using (Stream imageStream = _fileApi.File_Read(FullPathToMediaFile))
							{
								// OnLoad reads the whole image before the stream closes, and
								// IgnoreImageCache avoids reusing a cached decode of an older file
								// at the same path.
								_imageBitmap =
									BitmapFrame.Create(
										imageStream,
										BitmapCreateOptions.IgnoreImageCache, BitmapCacheOption.OnLoad);
								_imageBitmap.Freeze();
								imageStream.Close();
							}
						}
						catch(Exception ex)
						{
							throw new MediaNotFoundException("The image in this ContentDocument could not be read", ex);
						}
					}
					else
					{
						throw new MediaNotFoundException("There is no image in this ContentDocument");
					}
				}
				return _imageBitmap;
			}
		}
	}
}

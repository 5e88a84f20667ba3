/*
 * Exposes a settable BitmapSource holding the document's image.
 */
using System.Windows.Media.Imaging;

namespace ObsaDex.Jing.Engine
{
	public interface IImageDocument
	{
		BitmapSource Image { get; set; }
	}
}

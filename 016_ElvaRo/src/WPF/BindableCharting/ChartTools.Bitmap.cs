// ChartTools.BitmapFrameTo32BGRA, written from its caller (Views/View3D/VolumeModel.cs keeps the result as a FormatConvertedBitmap and
// copies 4 bytes per pixel from it): the frame in 32-bit BGRA. 018's ChartTools holds the same name, converting 8 and 24 bpp frames
// to Bgra32 with its own loops and returning a BitmapFrame; WPF's FormatConvertedBitmap does that conversion for every source format.
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ElvaRo.WPF.BindableCharting
{
    internal static partial class ChartTools
    {
        internal static FormatConvertedBitmap BitmapFrameTo32BGRA(BitmapFrame img)
        {
            return new FormatConvertedBitmap(img, PixelFormats.Bgra32, null, 0);
        }
    }
}

// ChartTools.BitmapFrameTo32BGRA: the frame in 32-bit BGRA, through WPF's FormatConvertedBitmap, which
// converts every source format. Views/View3D/VolumeModel.cs keeps the result as a FormatConvertedBitmap and
// copies 4 bytes per pixel from it.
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

// ConvertImageToIBitmapData: SeriesXY/ImageLayer.AddImageData and the batch add convert each LayerImageData.Image,
// a BitmapFrame, to the chart's internal format with it and skip the entry when the result is null; the core's
// BitmapDataWpf is the IBitmapData made from a BitmapFrame.
// ConvertToIBitmap (VolumeModel.LoadFromSliceMap reads width * height * 4 bytes from the result and reports a
// FileNotFoundException as a wrong path): the image file read as Maps/TileDiskCache reads its tile files, through the
// engine's BitmapDataWpf(Stream), which always stores 32 bits per pixel.
using System.IO;
using System.Windows.Media.Imaging;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

namespace ElvaRo.WPF.BindableCharting
{
    internal static partial class ChartTools
    {
        internal static IBitmapData ConvertImageToIBitmapData(BitmapFrame image)
        {
            if (image == null)
                return null;
            return new BitmapDataWpf(image);
        }

        internal static IBitmapData ConvertToIBitmap(string filePath)
        {
            using (FileStream stream = File.OpenRead(filePath))
            {
                return new BitmapDataWpf(stream);
            }
        }
    }
}

// Written from its callers (SeriesXY/ImageLayer.AddImageData and the batch add convert each LayerImageData.Image, a
// BitmapFrame, to the chart's internal format and skip the entry when the result is null): no part holds
// ConvertImageToIBitmapData; the core's BitmapDataWpf is the IBitmapData made from a BitmapFrame.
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
    }
}

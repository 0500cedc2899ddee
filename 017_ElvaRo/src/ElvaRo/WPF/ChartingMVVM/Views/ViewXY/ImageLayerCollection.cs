// ImageLayerCollection: for the XY view's ImageLayers property (ViewXY.14 :703).
namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
    /// <summary>
    /// Strongly typed collection for ImageLayer.
    /// </summary>
    public class ImageLayerCollection : ChildObjectCollection<ElvaRo.WPF.ChartingMVVM.SeriesXY.ImageLayer>
    {
        /// <summary>
        /// A public parameterless constructor is needed for XAML creation; items are restricted to
        /// ImageLayer.
        /// </summary>
        public ImageLayerCollection() { }
    }
}

// ImageLayerCollection: moved verbatim from 017 Views/ViewXY/ViewXYCollections.cs (first commit; that file stays out of the
// build, the 018 view holds its other collections), for the XY view's ImageLayers property (017 ViewXY.14 :703).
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

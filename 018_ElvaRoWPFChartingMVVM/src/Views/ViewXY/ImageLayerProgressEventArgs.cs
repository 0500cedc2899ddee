// ImageLayerProgressEventArgs: joined from 016_ElvaRo/src/WPF/BindableCharting/Views/ViewXY/ImageLayerProgressEventArgs.cs (the 016_ElvaRo flavour's copy); 017 holds it only inside ViewXYCallbacks.cs beside classes that 018 holds, so that file stays out.
// Adapted to this flavour: namespace ElvaRo.WPF.ChartingMVVM.
using System.Windows;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
    /// <summary>
    /// Event data for image layer progress: the layer index, its image count and a Finished flag.
    /// </summary>
    public class ImageLayerProgressEventArgs : ChartEventArgs
    {
        public int LayerIndex;
        public int LayerImageCount;
        public bool Finished;

        public ImageLayerProgressEventArgs() { }
    }
}

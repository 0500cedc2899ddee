// ImageLayerProgressEventArgs: joined from 016_ElvaRo/src/WPF/BindableCharting/Views/ViewXY/ImageLayerProgressEventArgs.cs (the 016_ElvaRo flavour's copy); 017 and 018 hold none.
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

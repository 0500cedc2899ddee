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

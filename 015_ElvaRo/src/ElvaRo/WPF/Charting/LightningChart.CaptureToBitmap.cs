// CaptureToBitmap, the chart's public snapshot method (LiteZoomBar.xaml.cs:432/436 calls it). The engine takes the core's
// options type (ElvaRo.WPF.BindableCharting.BitmapAntialiasOptions, as the GDI engine's CaptureToBitmap does), so the
// public options are copied into it field by field.
using System.Windows.Media.Imaging;

namespace ElvaRo.WPF.Charting
{
    public sealed partial class LightningChart
    {
        /// <summary>
        /// Capture a snapshot into image presentation.
        /// </summary>
        /// <param name="aaOptions">BitmapAntialiasOptions Anti-Aliasing options for image capture</param>
        /// <returns>BitmapFrame contains the snapshot of the scene rendered by the control</returns>
        public BitmapFrame CaptureToBitmap(BitmapAntialiasOptions aaOptions = null)
        {
            if (this.m_rd != null)
            {
                global::ElvaRo.RenderingDefinitions.IBitmapData bitmapDataWpf = null;
                // Only the weight, blur radius and resolution divider are copied into a new
                // options object, so the engine never receives the caller's instance.
                global::ElvaRo.WPF.BindableCharting.BitmapAntialiasOptions newSemanticvalidbitmapoptions = null;
                if (aaOptions != null)
                {
                    newSemanticvalidbitmapoptions = new global::ElvaRo.WPF.BindableCharting.BitmapAntialiasOptions();
                    newSemanticvalidbitmapoptions.ActualPixelWeight = aaOptions.ActualPixelWeight;
                    newSemanticvalidbitmapoptions.BlurRadius = aaOptions.BlurRadius;
                    newSemanticvalidbitmapoptions.ResolutionDivider = aaOptions.ResolutionDivider;
                }

                // grab the data from engine
                bitmapDataWpf = this.m_rd.CaptureToBitmap(newSemanticvalidbitmapoptions);

                // Since CaptureToBitmap returns interface typed IBitmapData, we
                // need extra handling to create the BitmapFrame
                return BitmapFrame.Create(new global::ElvaRo.RenderingEngine.BitmapDataWpf(bitmapDataWpf).GetImage(bitmapDataWpf));
            }

            // Returns null when there is no rendering device.
            return null;
        }
    }
}

using System.ComponentModel;

namespace ElvaRo.WPF.BindableCharting
{
    [Description("Bitmap anti-aliasing options.")]
    public class BitmapAntialiasOptions
    {
        [Description("Use 1 to get high blur effect")]
        public int ActualPixelWeight = 1;

        [Description("Use ResolutionDivider to divide the output bitmap size.")]
        public int ResolutionDivider = 1;

        [Description("Use BlurRadius >= 1. With 1, blur takes current pixel and one pixel from all directions.")]
        public int BlurRadius = 1;
    }
}

using System.Windows.Interop;
using System.Windows.Media.Imaging;
namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// WPF D3DImage wrapper class allowing to get backbuffer source-bitmap.
    /// </summary>
    public class D3DImageCopy : D3DImage
    {
        public D3DImageCopy()
        {
        }
        /// <summary>
        /// Returns BitmapSource instance
        /// </summary>
        public BitmapSource GetBackBuffer()
        {
            // CopyBackBuffer is protected on D3DImage, so this subclass exposes it publicly.
            return base.CopyBackBuffer();
        }
    }
}

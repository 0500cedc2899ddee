using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// This is just subclass to let users to take a screencapture of the image
    /// </summary>
    [System.Serializable]
    public class D3DImageCopy : D3DImage
    {
        public D3DImageCopy()
        {
        }

        /// <summary>
        /// Copies the current back buffer out as a bitmap, so a capture can be taken without
        /// touching the live surface.
        /// </summary>
        internal BitmapSource BitmapSource()
        {
            return this.CopyBackBuffer();
        }

        internal string AsString()
        {
            return this.ToString();
        }
    }

}

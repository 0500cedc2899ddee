using System;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace ElvaRo.RenderingEngine
{
    /// <summary>D3DImage that gives access to a copy of its back buffer.</summary>
    [Serializable]
    public class D3DImageCopy : D3DImage
    {
        public D3DImageCopy()
        {
        }

        internal D3DImageCopy(double pixelWidth, double pixelHeight) : base(pixelWidth, pixelHeight)
        {
        }

        /// <summary>Returns a copy of the back buffer.</summary>
        internal BitmapSource getBackBufferCopy()
        {
            // Goes through the D3DImage base copy, so callers get a snapshot that does not share
            // the live back buffer.
            return base.CopyBackBuffer();
        }

        /// <summary>Returns the string representation of the image.</summary>
        internal string getDescription()
        {
            return base.ToString();
        }
    }
}

/*
 * Subclasses WPF's D3DImage so engine code can reach the protected CopyBackBuffer through the
 * internal GetBackBuffer, which returns a BitmapSource copy of the current back buffer.
 */
using System;
using System.Security;
using System.Windows.Media.Imaging;
using System.Windows.Interop;

namespace ElvaRo.RenderingEngine
{
    [Serializable]
    public class D3DImageCopy : D3DImage
    {
        public D3DImageCopy()
        {

        }

        internal D3DImageCopy(double dpiX, double dpiY)
            : base(dpiX, dpiY)
        {
                
        }

        internal new BitmapSource GetBackBuffer()
        {
            return base.CopyBackBuffer();
        }

        internal new string ToString()
        {
            return base.ToString();
        }
    }
}

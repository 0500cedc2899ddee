/*
 * Exposes the protected CopyBackBuffer of D3DImage as an internal method, so code in this assembly
 * can take a BitmapSource snapshot of the back buffer.
 */
namespace ElvaRo.WPF.BindableCharting
{

	[System.Serializable()]
    public class D3DImageCopy : System.Windows.Interop.D3DImage  
    {
		public D3DImageCopy() : base() { }

		internal System.Windows.Media.Imaging.BitmapSource GetBackBuffer()
        {
			return base.CopyBackBuffer();
		}

        internal new string ToString()
        {
            return base.ToString();
        }
    }

}

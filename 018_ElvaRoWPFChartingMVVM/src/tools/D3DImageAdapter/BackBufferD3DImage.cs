/*
 * Wraps the WPF D3DImage so code outside the class can take a snapshot of the current Direct3D
 * back buffer as a BitmapSource. Both constructors only forward to the base ones, the second
 * passing the width and height through.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Controls;
using SD_Imaging_Color = System.Drawing.Imaging.ColorMatrix;
using SD_Imaging_ImageAttributes = System.Drawing.Imaging.ImageAttributes;
using SD_Imaging_ColorMatrixFlag = System.Drawing.Imaging.ColorMatrixFlag;
using SD_Imaging_ImageFormat = System.Drawing.Imaging.ImageFormat;
using SD_Imaging_ColorAdjustType = System.Drawing.Imaging.ColorAdjustType;
using SWMI = System.Windows.Media.Imaging;
using SDI = System.Drawing.Imaging;
using ElvaRo.WPF.ChartingMVVM.tools.ImageAdapter;
using System.Windows.Interop;
using ElvaRo.RenderingDefinitions;
using D3D9 = SharpDX.Direct3D9;
using System.Drawing.Imaging;


namespace ElvaRo.WPF.ChartingMVVM.tools.D3DImageAdapter
{
    internal class BackBufferD3DImage :
      D3DImage
    {
        public BackBufferD3DImage()
        {
        }

        public BackBufferD3DImage(double width, double height)
          : base(width, height)
        {
        }

        /// <summary>
        /// Exposes the protected base CopyBackBuffer, which callers of a D3DImage cannot otherwise
        /// reach.
        /// </summary>
        public SWMI.BitmapSource GetBackBufferCopy()
        {
            return base.CopyBackBuffer();
        }
    }
}

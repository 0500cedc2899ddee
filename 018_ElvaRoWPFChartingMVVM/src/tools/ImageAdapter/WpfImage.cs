/*
 * Adapts any tasjl image to WPF imaging. It can wrap another image's pixel data, turn the pixels
 * into a BitmapSource, and save through a WPF bitmap encoder chosen from the tasjj value.
 */
using System;
using System.IO;
using System.Drawing.Imaging;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;


namespace ElvaRo.WPF.ChartingMVVM.tools.ImageAdapter
{
    internal class WpfImage : PixelImage
    {
        public WpfImage(tasjl img)
          : base(null, new SizeFloat(), 0)
        {
            // Takes the other image's array as angii returns it, so both images may share one
            // buffer. A null image leaves this one empty.
            if (img != null)
            {
                m_pixels = img.angii();
                m_sizeImage = img.angif();
                m_stride = img.angig();
            }

        }


        public static System.Windows.Media.Imaging.BitmapSource ToBitmapSource(tasjl img)
        {
            if (img == null)
                return null;
            SizeFloat sz = img.angif();
            var pixels = img.angii();
            unsafe
            {
                // Pinning holds the array still while BitmapSource.Create reads it, and an empty
                // array throws here. The pixels are read as 96-DPI Bgra32 rows of the source's
                // stride.
                fixed (byte* p2 = &pixels[0])
                {
                    IntPtr p = new IntPtr(p2);
                    return System.Windows.Media.Imaging.BitmapSource.Create((int)sz.Width, (int)sz.Height, 96, 96, System.Windows.Media.PixelFormats.Bgra32, null, p, pixels.Length, img.angig());
                }
            }
        }

        public override bool angij(Stream stream, tasjj itf)
        {
            try
            {
                var bitmapSource = ToBitmapSource(this);

                System.Windows.Media.Imaging.BitmapEncoder? encoder = null;
                // Any value not listed falls to the default branch and is saved as BMP, the same
                // as amvjt.
                switch (itf)
                {
                    case tasjj.amvjt:
                    default:
                        encoder = new System.Windows.Media.Imaging.BmpBitmapEncoder();
                        break;
                    case tasjj.amvju:
                        encoder = new System.Windows.Media.Imaging.GifBitmapEncoder();
                        break;
                    case tasjj.amvjv:
                        encoder = new System.Windows.Media.Imaging.JpegBitmapEncoder();
                        break;
                    case tasjj.amvjw:
                        encoder = new System.Windows.Media.Imaging.PngBitmapEncoder();
                        break;
                    case tasjj.amvjx:
                        encoder = new System.Windows.Media.Imaging.TiffBitmapEncoder();
                        break;
                    case tasjj.amvjy:
                        encoder = new System.Windows.Media.Imaging.WmpBitmapEncoder();
                        break;
                }
                encoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(bitmapSource));

                // Any failure, from building the bitmap through writing the stream, is caught and
                // reported as false.
                encoder.Save(stream);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}

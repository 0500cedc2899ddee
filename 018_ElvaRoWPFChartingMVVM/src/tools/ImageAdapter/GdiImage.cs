/*
 * Loads a System.Drawing bitmap into the PixelImage byte buffer and writes the image back out
 * through GDI+ encoders. Each constructor first calls the base with no pixels and an empty size.
 * LoadBitmap then fills the pixel array, size and stride from the locked bitmap. Saving goes
 * through the Bitmap returned by amwnc, with the encoder format picked from the tasjj value.
 */
using System.Drawing;
using System.Drawing.Imaging;
using ElvaRo.RenderingEngine;
using System.IO;
using SD = System.Drawing;
using SDI = System.Drawing.Imaging;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.ChartingMVVM.tools.ImageAdapter
{
    internal partial class GdiImage :
      PixelImage
    {
        public GdiImage()
          : base(null, new SizeFloat(), 0)
        {
        }

        /// <summary>
        /// A null image casts to null and leaves this image empty, while any Image that is not a
        /// Bitmap throws InvalidCastException here.
        /// </summary>
        public GdiImage(Image img)
          : base(null, new SizeFloat(), 0)
        {
            LoadBitmap((Bitmap)img);
        }

        public GdiImage(Stream stream)
          : base(null, new SizeFloat(), 0)
        {
            var img = (Bitmap)Image.FromStream(stream);
            LoadBitmap(img);
        }

        private void LoadBitmap(Bitmap img)
        {
            if (img != null)
            {
                // Locking with Format32bppPArgb has GDI+ convert the source into premultiplied
                // 32-bit pixels, so the buffer holds four bytes per pixel.
                SDI.BitmapData attr =
                  img.LockBits(new Rectangle(0, 0, img.Width, img.Height), SDI.ImageLockMode.ReadOnly, SDI.PixelFormat.Format32bppPArgb);
                m_sizeImage =
                  new SizeFloat(img.Width, img.Height);
                m_stride =
                  attr.Stride;
                // The buffer length is stride times height. For example, a 10×5 bitmap with stride
                // 40 gives 200 bytes.
                int size =
                  m_stride * img.Height;
                m_pixels =
                  new byte[size];
                System.Runtime.InteropServices.Marshal.Copy(attr.Scan0, m_pixels, 0, size);
                // Unlocking comes after the copy, so m_pixels is a separate array that no longer
                // depends on the bitmap.
                img.UnlockBits(attr);
                if (attr.PixelFormat == SD.Imaging.PixelFormat.Format32bppArgb)
                {
                    PremultiplyPixels();
                }
            }
        }

        public override bool angij(Stream stream, tasjj itf)
        {
            try
            {
                var bitmap = amwnc(this);
                // An unmatched value breaks into an attached debugger, saves nothing and still
                // returns true. Any exception during the save returns false.
                switch (itf)
                {
                    default:
                        System.Diagnostics.Debugger.Break();
                        break;
                    case tasjj.amvjt:
                        bitmap.Save(stream, ImageFormat.Bmp);
                        break;
                    case tasjj.amvju:
                        bitmap.Save(stream, ImageFormat.Gif);
                        break;
                    case tasjj.amvjv:
                        bitmap.Save(stream, ImageFormat.Jpeg);
                        break;
                    case tasjj.amvjw:
                        bitmap.Save(stream, ImageFormat.Png);
                        break;
                    case tasjj.amvjx:
                        bitmap.Save(stream, ImageFormat.Tiff);
                        break;
                    case tasjj.amvjy:
                        bitmap.Save(stream, ImageFormat.Wmf);
                        break;
                }
                return true;
            }
            catch
            {
            }

            return false;
        }
    }
}

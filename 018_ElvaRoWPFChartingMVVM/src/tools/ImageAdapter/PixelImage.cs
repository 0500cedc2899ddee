/*
 * Holds a raw 32-bit pixel buffer with its size and stride, and serves them through the tasjl
 * members. The constructor marks the pixels as premultiplied and sets format amvjp, and subclasses
 * fill the fields themselves. Saving by file name maps the extension to a tasjj value and calls
 * the stream overload. That overload returns false here, and GdiImage and WpfImage override it.
 */
using System;
using System.IO;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

namespace ElvaRo.WPF.ChartingMVVM.tools.ImageAdapter
{
    internal class PixelImage :
      tasjl
    {
        public PixelImage(
          byte[] pixels,
          SizeFloat imageSz, int stride)
        {
            m_pixels = pixels;
            m_sizeImage = imageSz;
            m_stride = stride;

            // This overwrites the amvjq field default, so an instance built through this
            // constructor reports amvjp unless a subclass changes the field.
            m_formatPixels =
              tasjh.amvjp;
            pixelsPremultiplied = true;
        }
        protected internal tasjh m_formatPixels = tasjh.amvjq;

        public virtual tasjh angih()
        {
            return m_formatPixels;
        }

        protected internal byte[] m_pixels;

        /// <summary>
        /// Returns the stored array itself, not a copy, and ignores unPremultiply, so writes by the
        /// caller change this image.
        /// </summary>
        public virtual byte[] angii(bool unPremultiply = false)
        {
            return m_pixels;
        }

        protected internal int m_patternSize = 32;

        protected internal SizeFloat m_sizeImage;


        protected internal int m_stride;

        public virtual int angig()
        {
            return m_stride;
        }

        public virtual SizeFloat angif()
        {
            return m_sizeImage;
        }

        public virtual bool angij(Stream stream, tasjj itf)
        {
            return false;
        }


        public virtual bool angij(string filename)
        {
            try
            {
                tasjj format =
                  tasjj.amvjt;

                // The match ignores case: "Chart.JPEG" gives "jpeg" and amvjv. An unknown or
                // absent extension breaks into an attached debugger and keeps the amvjt default.
                string ext = Path.GetExtension(filename).TrimStart('.')
                  .ToLower();
                switch (ext)
                {
                    case "bmp":
                        format =
                          tasjj.amvjt;
                        break;
                    case "gif":
                        format =
                          tasjj.amvju;
                        break;
                    case "jpg":
                    case "jpeg":
                        format =
                          tasjj.amvjv;
                        break;
                    case "png":
                        format =
                          tasjj.amvjw;
                        break;
                    case "tif":
                    case "tiff":
                        format =
                          tasjj.amvjx;
                        break;
                    case "wmf":
                        format =
                          tasjj.amvjy;
                        break;
                    default:
                        System.Diagnostics.Debugger.Break();
                        break;
                }
                // FileMode.Create creates or truncates the file before encoding, so a failed save
                // can leave an empty file. Any exception returns false.
                using (FileStream stream =
                  new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.None)) {
                    return this.angij(stream, format);
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The constructor sets this flag, so PremultiplyPixels only does work after it has been
        /// cleared.
        /// </summary>
        protected internal bool pixelsPremultiplied;

        internal void PremultiplyPixels()
        {
            if (pixelsPremultiplied)
                return;
            if (m_pixels != null)
            {
                // Each 4-byte group has its alpha in the fourth byte, and the three colour bytes
                // are scaled by alpha/255 with truncation. For example, 200,100,50 with alpha 128
                // becomes 100,50,25. A trailing partial group is skipped.
                for (int i = 0; i + 3 < m_pixels.Length; i += 4)
                {
                    float alpha = m_pixels[i + 3] / 255.0f;
                    m_pixels[i + 0] =
                      (byte)(m_pixels[i + 0] * alpha);
                    m_pixels[i + 1] =
                      (byte)(m_pixels[i + 1] * alpha);
                    m_pixels[i + 2] =
                      (byte)(m_pixels[i + 2] * alpha);
                }
                pixelsPremultiplied = true;
            }
        }
    }
}

/*
 * Holds bitmap pixels as byte buffers and converts WPF images into them and back. BitmapDataBase
 * keeps the buffer, size, stride, palette and premultiplied flag, and passes its own reads and
 * writes of the buffer through Compress and Decompress. BitmapDataWpf fills that state from a
 * BitmapFrame, a stream or another IBitmapData. It rebuilds a BitmapSource in GetImage and encodes
 * that with a WPF encoder in Save. Save(string) on the base maps a file extension to a format and
 * hands off to the virtual stream overload.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Drawing;
using System.Drawing.Imaging;
using System.Diagnostics;


using ElvaRo.RenderingDefinitions;
namespace ElvaRo.RenderingEngine
{
    /// <summary>
    /// Utility class to deal with images and bitmaps.
    /// </summary>
    internal class BitmapDataWpf : BitmapDataBase
    {
        // Constructors
        public BitmapDataWpf(BitmapFrame image, bool force32bImaging = false)
            : base(null, new SizeFloat(), 0)
        {
            // Indexed8 frames stay at one byte per pixel with a packed stride equal to the pixel
            // width, unless force32bImaging is set; every other format is stored as four bytes per
            // pixel.
            if (image != null)
            {
                byte[] data;
                if (force32bImaging == false && image.Format == PixelFormats.Indexed8)
                {
                    m_iStride = image.PixelWidth;
                    data = new byte[m_iStride * image.PixelHeight];
                    image.CopyPixels(data, m_iStride, 0);

                    // The palette is copied only on the indexed path; the premultiplied flag keeps
                    // the true value set by the base constructor here.
                    if (image.Palette != null && 0 < image.Palette.Colors.Count)
                    {
                        m_palette = new ElvaRo.RenderingDefinitions.ColorRD[image.Palette.Colors.Count];
                        for (int i = 0; i < m_palette.Length; i++)
                            m_palette[i] = image.Palette.Colors[i].ToColorRD();
                    }
                }
                else
                {
                    m_iStride = image.PixelWidth * 4;
                    data = new byte[m_iStride * image.PixelHeight];

                    // Bgra32 and Bgr32 pixels are copied as they are and marked as straight alpha,
                    // while Pbgra32 is copied and marked as already premultiplied.
                    if (image.Format == PixelFormats.Bgra32 || image.Format == PixelFormats.Bgr32)
                    {
                        //32b[not 24b] Image copied
                        image.CopyPixels(data, m_iStride, 0);
                        m_bConvertedToPremultiplied = false;
                    }
                    else if (image.Format == PixelFormats.Pbgra32)
                    {
                        //32b Image copied
                        image.CopyPixels(data, m_iStride, 0);
                        m_bConvertedToPremultiplied = true;
                    }
                    else
                    {
                        //Use bitmap transform to premultiplied alpha channel bitmap
                        MemoryStream ms = new MemoryStream();
                        // Other formats are round-tripped through an in-memory BMP so GDI+ can
                        // decode them and lock them as 32bpp premultiplied ARGB.
                        BmpBitmapEncoder encoder = new BmpBitmapEncoder();
                        encoder.Frames.Add(image);
                        encoder.Save(ms);
                        // Rewinding is required, or FromStream would start reading at the end of
                        // what the encoder wrote.
                        ms.Position = 0;
                        //Get bitmap buffer back and save it to array
                        using (Bitmap bmp = (Bitmap)System.Drawing.Image.FromStream(ms))
                        {
                            BitmapData locked = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);

                            m_bConvertedToPremultiplied = true;

                            // When the locked stride equals width × 4 the whole block is copied at
                            // once; otherwise each row is copied on its own and the source pointer
                            // advances by the GDI+ stride.
                            if (locked.Stride == m_iStride)
                                Marshal.Copy(locked.Scan0, data, 0, m_iStride * bmp.Height);
                            else
                            {//Retain aligmnet
                                IntPtr positionPtr = locked.Scan0;
                                for (int i = 0; i < bmp.Height; i++)
                                {
                                    // Each row lands at its own packed offset in the array.
                                    Marshal.Copy(positionPtr, data, i * m_iStride, m_iStride);
                                    positionPtr += locked.Stride;
                                }
                            }
                            bmp.UnlockBits(locked);
                        }
                    }
                }

                m_size = new SizeFloat(image.PixelWidth, image.PixelHeight);
                // Size is taken from the frame, and the buffer passes through Compress last, after
                // whichever branch filled it.
                m_aData = Compress(data);
            }
        }

        /// <summary>
        /// Stream input is always decoded by GDI+ and stored as 32bpp premultiplied ARGB with a
        /// packed stride of width × 4; a null stream leaves the empty defaults.
        /// </summary>
        public BitmapDataWpf(Stream image)
            : base(null, new SizeFloat(), 0)
        {
            if (image != null)
            {
                using (Bitmap bitmap = (Bitmap)System.Drawing.Image.FromStream(image))
                {
                    m_iStride = bitmap.Width * 4;
                    m_aData = new byte[m_iStride * bitmap.Height];
                    m_size = new SizeFloat(bitmap.Width, bitmap.Height);
                    BitmapData locked = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);

                    m_bConvertedToPremultiplied = true;

                    if (locked.Stride == m_iStride)
                        Marshal.Copy(locked.Scan0, m_aData, 0, m_iStride * bitmap.Height);
                    else
                    {//Retain aligmnet
                        IntPtr positionPtr = locked.Scan0;
                        for (int i = 0; i < bitmap.Height; i++)
                        {
                            // Each row lands at its own packed offset in the array.
                            Marshal.Copy(positionPtr, m_aData, i * m_iStride, m_iStride);
                            positionPtr += locked.Stride;
                        }
                    }
                    bitmap.UnlockBits(locked);
                }

                // The buffer is filled uncompressed first so Marshal.Copy can write into it, then
                // replaced by its Compress form.
                m_aData = Compress(m_aData);
            }
        }

        /// <summary>
        /// Copies the pixel bytes, size and stride of another IBitmapData. Palette, color order and
        /// premultiplied flag are not taken from the source but keep the base constructor values.
        /// </summary>
        public BitmapDataWpf(ElvaRo.RenderingDefinitions.IBitmapData data)
            : base(null, new SizeFloat(), 0)
        {
            if (data != null)
            {
                // If the source is a BitmapDataBase and neither object compresses, GetData and
                // Compress both return the same array, so the two objects share pixel memory.
                m_aData = Compress(data.GetData(false));
                m_size = data.GetSize();
                m_iStride = data.GetStride();
            }
        }

        /// <summary>
        /// Function to get image from internal bitmap data buffer
        /// </summary>
        /// <returns>Bitmap of current internal image</returns>
        public unsafe BitmapSource GetImage(ElvaRo.RenderingDefinitions.IBitmapData image)
        {
            // Decompresses the source buffer, pins it, and builds a 96 dpi BitmapSource with the
            // source stride. The format is Pbgra32 when the source is a BitmapDataBase marked
            // premultiplied and Bgra32 otherwise.
            if (image == null)
                return null;

            ElvaRo.RenderingDefinitions.SizeFloat size = image.GetSize();

            var data = Decompress(image.GetData(false));

            fixed (byte* ptr = &data[0])
            {
                IntPtr buff = (IntPtr)ptr;
                return BitmapSource.Create((int)size.Width, (int)size.Height, 96, 96, (image is BitmapDataBase && ((BitmapDataBase)image).m_bConvertedToPremultiplied) ? PixelFormats.Pbgra32 : PixelFormats.Bgra32, null, buff, data.Length, image.GetStride());
            }
        }

        /// <summary>
        /// Saves the image to given stream in given format
        /// </summary>
        /// <param name="stream">Save to given stream</param>
        /// <param name="format">Image format</param>
        /// <returns>True if saved successfully</returns>
        public override bool Save(Stream stream, ElvaRo.RenderingDefinitions.BitmapSaveFormat format)
        {
            try
            {
                // The temporary wrapper only supplies an instance for GetImage; the pixels
                // rendered are those of this object.
                BitmapSource src = new BitmapDataWpf(this).GetImage(this);
                BitmapEncoder encoder = null;
                // Unknown formats fall back to BMP; any exception from conversion or encoding
                // makes Save return false.
                switch (format)
                {
                    case ElvaRo.RenderingDefinitions.BitmapSaveFormat.Bmp: encoder = new BmpBitmapEncoder(); break;
                    case ElvaRo.RenderingDefinitions.BitmapSaveFormat.Gif: encoder = new GifBitmapEncoder(); break;
                    case ElvaRo.RenderingDefinitions.BitmapSaveFormat.Jpg: encoder = new JpegBitmapEncoder(); break;
                    case ElvaRo.RenderingDefinitions.BitmapSaveFormat.Png: encoder = new PngBitmapEncoder(); break;
                    case ElvaRo.RenderingDefinitions.BitmapSaveFormat.Tif: encoder = new TiffBitmapEncoder(); break;
                    case ElvaRo.RenderingDefinitions.BitmapSaveFormat.Wmf: encoder = new WmpBitmapEncoder(); break;
                    default: encoder = new BmpBitmapEncoder(); break;
                }

                encoder.Frames.Add(BitmapFrame.Create(src));
                encoder.Save(stream);
                return true;
            }
            catch { return false; }
        }
    }

    /// <summary>
    /// Class is used as a base class for bitmaps, stores raw data and enumerations needed by all bitmaps.
    /// </summary>
    internal class BitmapDataBase : ElvaRo.RenderingDefinitions.IBitmapData
    {
        #region member variables
        // Stores raw data
        internal byte[] m_aData;
        // Stores size
        internal ElvaRo.RenderingDefinitions.SizeFloat m_size;
        // Stride of the data
        internal int m_iStride;
        // Is data ready for rendering
        internal bool m_bConvertedToPremultiplied;
        // Bit depth of a pixel
        internal int m_iBitDepth = 32;
        // Pixel color order
        internal ElvaRo.RenderingDefinitions.BitmapColorOrder m_colorOrder = ElvaRo.RenderingDefinitions.BitmapColorOrder.RGBA;
        //Color chart if indexed picture was loaded
        internal ElvaRo.RenderingDefinitions.ColorRD[] m_palette;
        /// <summary>
        /// Selects whether Compress deflates and Decompress inflates; both read this one flag, so
        /// buffers stored under one setting must be read under the same setting.
        /// </summary>
        private bool m_bEnableCompression;
        #endregion

        #region IBitmapData methods

        /// <summary>
        /// Returns current bitmaps pixel color order
        /// </summary>
        /// <returns>Color order</returns>
        public virtual ElvaRo.RenderingDefinitions.BitmapColorOrder GetBitmapOrder()
        {
            return m_colorOrder;
        }

        /// <summary>
        /// Returns picture data storage
        /// </summary>
        /// <returns>Raw pixel data</returns>
        public virtual byte[] GetData(bool preMultiplied = false)
        {
            // The preMultiplied argument is not used. With compression off the stored array itself
            // is returned, so writing to the result changes this bitmap.
            return Decompress(m_aData);
        }

        /// <summary>
        /// Returns image stride.
        /// </summary>
        /// <returns>Stride value</returns>
        public virtual int GetStride()
        {
            // Stride is bytes per row, including any padding from the source;
            // BitmapDataWinForms.GetImage uses it to infer the pixel format.
            return m_iStride;
        }

        public virtual ElvaRo.RenderingDefinitions.SizeFloat GetSize()
        {
            return m_size;
        }

        public virtual ElvaRo.RenderingDefinitions.ColorRD[] GetPalette()
        {
            return m_palette;
        }

        public virtual bool Save(Stream stream, ElvaRo.RenderingDefinitions.BitmapSaveFormat format)
        {
            // The base class cannot encode, so it reports failure; Save(string) depends on
            // subclasses overriding this.
            return false;
        }

        public virtual bool Save(string fileName)
        {

            try
            {
                // BMP stays the format when the extension matches none of the cases.
                var format = ElvaRo.RenderingDefinitions.BitmapSaveFormat.Bmp;
                // Extensions are compared case-insensitively; an unknown one breaks into an
                // attached debugger and then saves as BMP.
                switch (Path.GetExtension(fileName).TrimStart('.').ToLower())
                {
                    case "bmp": format = ElvaRo.RenderingDefinitions.BitmapSaveFormat.Bmp; break;
                    case "gif": format = ElvaRo.RenderingDefinitions.BitmapSaveFormat.Gif; break;
                    case "jpg":
                    case "jpeg": format = ElvaRo.RenderingDefinitions.BitmapSaveFormat.Jpg; break;
                    case "png": format = ElvaRo.RenderingDefinitions.BitmapSaveFormat.Png; break;
                    case "tif":
                    case "tiff": format = ElvaRo.RenderingDefinitions.BitmapSaveFormat.Tif; break;
                    case "wmf": format = ElvaRo.RenderingDefinitions.BitmapSaveFormat.Wmf; break;
                    default: if (Debugger.IsAttached) Debugger.Break(); break;
                }

                // FileMode.Create truncates an existing file; failures opening or writing it
                // return false rather than throwing.
                using (FileStream file = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None))
                    return Save(file, format);
            }
            catch { return false; }
        }


        /// <summary>
        /// Compresses the given data and marks it BGRA and premultiplied. Subclass constructors
        /// pass null here, then fill the fields and override the flag as their source requires.
        /// </summary>
        public BitmapDataBase(byte[] data, ElvaRo.RenderingDefinitions.SizeFloat size, int stride)
        {
            m_aData = Compress(data);
            m_size = size;
            m_iStride = stride;
            m_colorOrder = ElvaRo.RenderingDefinitions.BitmapColorOrder.BGRA;
            m_bConvertedToPremultiplied = true;
        }

        #endregion

        #region Protected

        public byte[] Compress(byte[] data)
        {
            if (data == null)
                return null;

            if (m_bEnableCompression)
            {
                var output = new MemoryStream();
                // The DeflateStream must be disposed before ToArray so its final block is flushed
                // into output; MemoryStream.ToArray still works after the stream is closed.
                using (var dstream = new DeflateStream(output, CompressionLevel.Optimal))
                dstream.Write(data, 0, data.Length);

                return output.ToArray();
            }
            else
                return data;
        }

        public byte[] Decompress(byte[] data)
        {
            if (data == null)
                return null;

            if (m_bEnableCompression)
            {
                var input = new MemoryStream(data);
                var output = new MemoryStream();
                // The whole inflated stream is copied, so the result has the length of the
                // original data, not of the compressed input.
                using (var dstream = new DeflateStream(input, CompressionMode.Decompress))
                    dstream.CopyTo(output);

                return output.ToArray();
            }
            else
                return data;
        }

        /// <summary>
        /// Multiplies the first three bytes of every 4-byte pixel by alpha / 255 and truncates, so
        /// a pixel 200, 100, 50 with alpha 128 becomes 100, 50, 25. It reads the fourth byte as
        /// alpha and runs at most once per object because of the flag. Trailing bytes that do not
        /// fill a whole pixel are left alone.
        /// </summary>
        internal void ConvertToPremultiplied()
        {
            // Check if we need to do anything
            if (m_bConvertedToPremultiplied)
                return;

            if (m_aData != null)
            {
                var pixels = Decompress(m_aData);

                for (int i = 0; i <= pixels.Length - 4; i += 4)
                {
                    float af = ((float)(pixels[i + 3]) / 255.0f);
                    pixels[i + 0] = (byte)(pixels[i + 0] * af);
                    pixels[i + 1] = (byte)(pixels[i + 1] * af);
                    pixels[i + 2] = (byte)(pixels[i + 2] * af);
                }

                m_aData = Compress(pixels);
                m_bConvertedToPremultiplied = true;
            }
        }

        #endregion
    }
}

/*
 * Builds bitmap data from WPF frames, encoded image streams or another IBitmapData, and turns
 * stored data back into a BitmapSource. Every loading path leaves rows packed at the stride it
 * sets. The premultiplied flag later tells GetImage whether to read the bytes as Pbgra32 or
 * Bgra32. Frames in formats other than 8-bit indexed and the BGRA variants go through an in-memory
 * BMP reloaded with GDI+, which yields premultiplied 32-bit pixels. Save encodes the result of
 * GetImage with the WPF encoder chosen by format.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ElvaRo.Common.InternalExtensions;

namespace ElvaRo.RenderingEngine
{
    /// <summary>
    /// basic bitmap data storage class for different platforms
    /// 
    /// The intenal structure is:
    ///  4 bytes per pixel stored as BRGA (AAARRRGGGBBB) 
    ///  
    /// </summary>
    class BitmapDataWpf: BitmapDataBase
    {
        /// <summary>
        /// The base call marks the data premultiplied, and the branches below reset the flag to
        /// match the source format. A null frame leaves an empty bitmap with zero size and stride.
        /// </summary>
        public BitmapDataWpf(BitmapFrame image, bool force32bImaging = false) : base(null, new RenderingDefinitions.SizeFloat(), 0)
        {
            if (image != null)
            {
                byte[] data = null;
                // Indexed8 stays one byte per pixel with its palette unless force32bImaging asks
                // for BGRA.
                if (!force32bImaging && image.Format == PixelFormats.Indexed8)
                {
                    // One byte per pixel with no padding, so width 10 gives stride 10.
                    m_iStride = image.PixelWidth;
                    data = new byte[m_iStride * image.PixelHeight];
                    image.CopyPixels(data, m_iStride, 0);
                    if (image.Palette != null && 0 < image.Palette.Colors.Count)
                    {
                        m_palette = new RenderingDefinitions.ColorRD[image.Palette.Colors.Count];
                        for (var i = 0; i < m_palette.Length; i++)
                        {
                            m_palette[i] = image.Palette.Colors[i].ToColorRD();
                        }
                    }
                }
                else
                {
                    // Defaults: assume full BGRA color, converted from other formats
                    m_iStride = image.PixelWidth * (4);
                    data = new byte[m_iStride * image.PixelHeight];
                    if (image.Format == PixelFormats.Bgra32 || image.Format == PixelFormats.Bgr32)
                    {
                        image.CopyPixels(data, m_iStride, 0);
                        // Alpha is straight rather than premultiplied, so GetImage later reads
                        // these bytes as Bgra32.
                        m_bConvertedToPremultiplied = false;
                    }
                    else if (image.Format == PixelFormats.Pbgra32)
                    {
                        image.CopyPixels(data, m_iStride, 0);
                        m_bConvertedToPremultiplied = true;
                    }
                    else
                    {
                        // Convert other formats to premultiplied 32-bit
                        MemoryStream stream = new MemoryStream();
                        BmpBitmapEncoder enc = new BmpBitmapEncoder();
                        enc.Frames.Add(image);
                        // Encoding to BMP lets GDI+ decode the frame. LockBits with
                        // Format32bppPArgb below then does the pixel conversion.
                        enc.Save(stream);
                        stream.Position = 0;
                        using (Bitmap _bitmap = (Bitmap)System.Drawing.Image.FromStream(stream))
                        {
                            System.Drawing.Imaging.BitmapData sourceData = _bitmap.LockBits(new Rectangle(0, 0, _bitmap.Width, _bitmap.Height),
                                ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
                            m_bConvertedToPremultiplied = true;
                            // When the strides match, all rows go in one bulk copy; otherwise rows
                            // are copied one at a time.
                            if (sourceData.Stride == m_iStride)
                            {
                                System.Runtime.InteropServices.Marshal.Copy(sourceData.Scan0, data, 0, m_iStride * _bitmap.Height);
                            }
                            else
                            {
                                IntPtr srcPtr = sourceData.Scan0;
                                for (int i = 0; i < _bitmap.Height; i++)
                                {
                                    // Each row is written at its own packed offset in data.
                                    System.Runtime.InteropServices.Marshal.Copy(srcPtr, data, i * m_iStride, m_iStride);
                                    srcPtr += sourceData.Stride;
                                }
                            }
                            _bitmap.UnlockBits(sourceData);
                        }

                    }
                }
                // Size is set from the frame in every branch. For indexed frames the palette was
                // already filled above.
                m_size.Width = image.PixelWidth;
                m_size.Height = image.PixelHeight;
                
                // set the member data
                m_aData = Compress(data);
            }
        }

        /// <summary>
        /// Decodes any image format GDI+ reads and stores it as premultiplied 32-bit pixels at
        /// width * 4 bytes per row. A null stream leaves an empty bitmap.
        /// </summary>
        public BitmapDataWpf(Stream image) : base(null, new RenderingDefinitions.SizeFloat(), 0)
        {
            if (image != null)
            {
                using (Bitmap _bitmap = (Bitmap)System.Drawing.Image.FromStream(image))
                {
                    m_iStride = _bitmap.Width * (4);
                    // The buffer is packed, so 100 x 50 gives stride 400 and 20000 bytes.
                    m_aData = new byte[m_iStride * _bitmap.Height];
                    m_size.Width = _bitmap.Width;
                    m_size.Height = _bitmap.Height;
                    System.Drawing.Imaging.BitmapData sourceData = _bitmap.LockBits(new Rectangle(0, 0, _bitmap.Width, _bitmap.Height),
                        System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
                    m_bConvertedToPremultiplied = true;
                    if (sourceData.Stride == m_iStride)
                    {
                        System.Runtime.InteropServices.Marshal.Copy(sourceData.Scan0, m_aData, 0, m_iStride * _bitmap.Height);
                    }
                    else
                    {
                        IntPtr srcPtr = sourceData.Scan0;
                        for (int i = 0; i < _bitmap.Height; i++)
                        {
                            // As in the frame constructor, each row lands at its own packed offset
                            // of m_aData when the strides differ.
                            System.Runtime.InteropServices.Marshal.Copy(srcPtr, m_aData, i * m_iStride, m_iStride);
                            srcPtr += sourceData.Stride;
                        }
                    }
                    _bitmap.UnlockBits(sourceData);
                }
                m_aData = Compress(m_aData);
            }
        }
        /// <summary>
        /// Copies pixel bytes, size and stride from another bitmap. The palette is not copied, and
        /// the color order and premultiplied flag keep the base constructor's values.
        /// </summary>
        public BitmapDataWpf(RenderingDefinitions.IBitmapData data) : base(null, new RenderingDefinitions.SizeFloat(), 0)
        {
            if (data != null)
            {
                m_aData = Compress(data.GetData(false));
                m_size = data.GetSize();
                m_iStride = data.GetStride();
            }
        }

        /// <summary>
        /// Works on any IBitmapData, not only this instance, and reads the bytes as Bgra32 (Pbgra32
        /// when the data is marked premultiplied), so the stride must be at least width * 4.
        /// </summary>
        public BitmapSource GetImage(RenderingDefinitions.IBitmapData image)
        {
            if (image == null) return null;
            
            RenderingDefinitions.SizeFloat size = image.GetSize();
            var bitmap = Decompress(image.GetData(false));
            BitmapSource source;

            unsafe
            {
                fixed (byte* buffer = &bitmap[0])
                {
                    var ptr = new IntPtr(buffer);
                    // 96 dpi on both axes makes one pixel equal one device-independent unit. The
                    // fixed block keeps the array from moving while BitmapSource.Create reads
                    // through the pointer.
                    source = BitmapSource.Create((int)size.Width, (int)size.Height, 96d, 96d, (image is BitmapDataBase && ((BitmapDataBase)image).m_bConvertedToPremultiplied) ? PixelFormats.Pbgra32 : PixelFormats.Bgra32, null,
                        ptr, bitmap.Length, image.GetStride());
                }
            }
            
            return source;
        }

        public override bool Save(Stream stream, RenderingDefinitions.BitmapSaveFormat format)
        {
            try
            {
                // Encoding works from the BitmapSource made by GetImage, so this instance's
                // premultiplied flag decides how the bytes are read.
                var bitmappi = GetImage(this);

                BitmapEncoder encoder = null;
                switch (format)
                {
                    // Values without a case fall back to BMP, so encoder is always set before
                    // Frames is used.
                    default:
                        encoder = new BmpBitmapEncoder();
                        break;
                    case RenderingDefinitions.BitmapSaveFormat.Bmp:
                        encoder = new BmpBitmapEncoder();
                        break;
                    case RenderingDefinitions.BitmapSaveFormat.Gif:
                        encoder = new GifBitmapEncoder();
                        break;
                    case RenderingDefinitions.BitmapSaveFormat.Jpg:
                        encoder = new JpegBitmapEncoder();
                        break;
                    case RenderingDefinitions.BitmapSaveFormat.Png:
                        encoder = new PngBitmapEncoder();
                        break;
                    case RenderingDefinitions.BitmapSaveFormat.Tif:
                        encoder = new TiffBitmapEncoder();
                        break;
                    case RenderingDefinitions.BitmapSaveFormat.Wmf:
                        encoder = new WmpBitmapEncoder();
                        break;
                }
                encoder.Frames.Add(BitmapFrame.Create(bitmappi));
                encoder.Save(stream);
                return true;
            }
            catch
            {
                // Any exception, including one from GetImage or the encoder, is reported as false
                // rather than thrown.
                return false;
            }
        }
    }
}

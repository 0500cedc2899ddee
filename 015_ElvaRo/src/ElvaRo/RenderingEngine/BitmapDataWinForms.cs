/*
 * Moves pixel data between GDI+ Bitmaps and the shared byte-array storage. Loading locks the
 * bitmap either in its own 8-bit indexed format, keeping the palette, or as premultiplied 32-bit
 * ARGB. It copies whole padded rows, so the stored stride is the lock's stride. GetImage goes the
 * other way for any IBitmapData: it picks a pixel format from width and stride and repads rows
 * when strides differ. Save uses GetImage and then encodes with the GDI+ ImageFormat for the
 * requested format.
 */
using ElvaRo.Common.InternalExtensions;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace ElvaRo.RenderingEngine
{
    /// <summary>
    /// basic bitmap data storage class for different platforms
    /// 
    /// The intenal structure is:
    ///  4 bytes per pixel stored as BRGA (AAARRRGGGBBB) 
    ///  
    /// </summary>
    internal class BitmapDataWinForms: BitmapDataBase
    {
        /// <summary>
        /// Leaves size, stride and data empty for subclasses that fill the fields themselves.
        /// </summary>
        public BitmapDataWinForms() : base(null, new RenderingDefinitions.SizeFloat(), 0)
        {
        }

        /// <summary>
        /// The image is cast to Bitmap, so other Image kinds throw InvalidCastException. A null
        /// image leaves the bitmap empty.
        /// </summary>
        public BitmapDataWinForms(Image image, bool force32Imaging = false):base(null, new RenderingDefinitions.SizeFloat(), 0)
        {
            GetBitmapData((Bitmap)image, force32Imaging);
        }

        public BitmapDataWinForms(Stream image) : base(null, new RenderingDefinitions.SizeFloat(), 0)
        {
            // Decodes the stream with GDI+ and then stores the result as for an Image.
            GetBitmapData((Bitmap)Bitmap.FromStream(image));
        }

        private void GetBitmapData(Bitmap bitmap, bool force32bImaging = false)
        {
            if (bitmap != null)
            {
                m_size = new RenderingDefinitions.SizeFloat(bitmap.Width, bitmap.Height);

                System.Drawing.Imaging.BitmapData bitmapData = null;
                // Any format other than 8-bit indexed, or any format when forced, is converted by
                // GDI+ to premultiplied 32-bit during LockBits.
                if (force32bImaging || bitmap.PixelFormat != PixelFormat.Format8bppIndexed)
                {
                    m_iStride = bitmap.Width * (4);
                    bitmapData = bitmap.LockBits(
                                     new Rectangle(0, 0, bitmap.Width, bitmap.Height),
                                     ImageLockMode.ReadOnly, PixelFormat.Format32bppPArgb);
                }
                else
                {
                    // Provisional value only. GDI+ pads rows to 4 bytes, so the lock's stride
                    // replaces this below; width 10 becomes 12.
                    m_iStride = bitmap.Width;
                    bitmapData = bitmap.LockBits(
                                     new Rectangle(0, 0, bitmap.Width, bitmap.Height),
                                     ImageLockMode.ReadOnly, bitmap.PixelFormat);
                }
                
                // length uses the padded GDI+ stride of the lock, so whole rows are copied.
                int length = bitmapData.Stride * bitmap.Height;
                // For example, a 10 x 3 indexed bitmap gives 12 * 3 = 36 bytes, including two
                // padding bytes per row.
                byte[] tempBytes = new byte[length];

                if (force32bImaging == false)
                {
                    // Palette entries are kept only when the data stays indexed; forced 32-bit
                    // pixels already carry their resolved colors.
                    if (bitmap.PixelFormat == PixelFormat.Format8bppIndexed && bitmap.Palette != null && bitmap.Palette.Entries.Length > 0)
                    {
                        m_palette = new RenderingDefinitions.ColorRD[bitmap.Palette.Entries.Length];
                        for (var i = 0; i < m_palette.Length; i++)
                        {
                            m_palette[i] = bitmap.Palette.Entries[i].ToColorRD();
                        }
                    }
                }

                // alignment can be different!
                m_iStride = bitmapData.Stride;

                Marshal.Copy(bitmapData.Scan0, tempBytes, 0, length);
                // The bytes are copied out before unlocking because Scan0 is only valid while the
                // lock is held.
                bitmap.UnlockBits(bitmapData);

                if (bitmapData.PixelFormat == PixelFormat.Format32bppArgb)
                    ConvertToPremultiplied();

                // set the member data
                m_aData = Compress(tempBytes);
            }
        }

        /// <summary>
        /// The pixel format is inferred only from stride/width: 8 bytes per pixel means 64bpp, 2
        /// means 16-bit grayscale, 1 (or one byte per pixel padded to 4-byte rows) means 8bpp
        /// indexed, and anything else means 32bpp ARGB.
        /// </summary>
        public static unsafe Bitmap GetImage(RenderingDefinitions.IBitmapData data)
        {
            if (data == null) return null;
            RenderingDefinitions.SizeFloat size = data.GetSize();
            var stride = data.GetStride();
            var format = (data is BitmapDataBase && ((BitmapDataBase)data).m_bConvertedToPremultiplied) ? PixelFormat.Format32bppPArgb : PixelFormat.Format32bppArgb;
            // Checks run from widest to narrowest. For width 100, stride 800 maps to 64bpp, 200 to
            // 16-bit grayscale, 100 to 8bpp indexed and 400 to 32bpp.
            if (size.Width * 4 * 2 == stride)
                format = PixelFormat.Format64bppArgb;
            else if (size.Width * 2 == stride)
                format = PixelFormat.Format16bppGrayScale;
            else if (size.Width == stride)
                format = PixelFormat.Format8bppIndexed;
            else if (size.Width * 4 != stride && ((int)size.Width + 3) / 4 * 4 == stride)
                format = PixelFormat.Format8bppIndexed;

            // The format taken from the premultiplied flag only survives when none of the checks
            // above matched.
            Bitmap bitmap = new System.Drawing.Bitmap((int)size.Width, (int)size.Height, format);
            System.Drawing.Imaging.BitmapData bitmapData = bitmap.LockBits(
                                        new Rectangle(0, 0, (int)size.Width,  (int)size.Height),
                                        ImageLockMode.WriteOnly, format);

            var stride2 = data.GetStride();
            // When the strides differ, each source row is copied and the rest of the destination
            // row is padded with diff zero bytes; 16-bit grayscale is always converted per pixel.
            if (stride2 != bitmapData.Stride || format == PixelFormat.Format16bppGrayScale)
            {
                IntPtr currentLoc = bitmapData.Scan0; ;
                var bytes = data.GetData(false);
                // diff is the extra bytes per destination row; a packed 10-byte indexed row in a
                // 12-byte GDI+ row gives diff 2. paddingArray is at least 2 bytes so the grayscale
                // path can reuse it as a two-byte buffer.
                var diff = (bitmapData.Stride - stride2);
                var paddingArray = new byte[Math.Max(diff, 2)];
                var current = 0;

                for (int i = 0; i < bitmap.Height; i++)
                {
                    if (format == PixelFormat.Format16bppGrayScale)
                    {
                        fixed (byte* src = bytes)
                        {
                            for (int j = 0; j < size.Width; j++)
                            {
                                short f16 = *(short*)(&src[current]);
                                // Reads each pixel as an IEEE half float, with bits 10-14 as the
                                // exponent (bias 15) and the low 10 bits as the mantissa, and
                                // scales it to a signed 16-bit value. For example, 0x3C00 is 1.0,
                                // which gives 32000, written as bytes 0x7D then 0x00. Math.Sign on
                                // the short makes a set top bit negate the result.
                                var f16a = (short)(32000 * Math.Sign(f16) * (Math.Pow(2, (((f16 & 0x7FFF) >> 10) - 15)) * (1.0f + (f16 & 1023) / 1024f)));

                                paddingArray[0] = (byte)(f16a >> 8);
                                paddingArray[1] = (byte)(f16a & 0xFF);

                                Marshal.Copy(paddingArray, 0, currentLoc, 2);
                                currentLoc = new IntPtr(currentLoc.ToInt64() + 2);
                                current += 2;
                            }
                        }

                        // Skips the destination row padding. The source needs no skip because
                        // current advances exactly two bytes per pixel.
                        currentLoc += diff;
                    }
                    else
                    {
                        Marshal.Copy(bytes, current, currentLoc, stride2);
                        current += stride2;

                        currentLoc = new IntPtr(currentLoc.ToInt64() + stride2);

                        // Writes zero bytes into the destination padding, leaving currentLoc at
                        // the start of the next row.
                        Marshal.Copy(paddingArray, 0, currentLoc, diff);
                        currentLoc = new IntPtr(currentLoc.ToInt64() + diff);
                    }
                }
            }
            else
            {
                // Equal strides mean the source layout matches the locked bitmap, so every row
                // goes in one copy.
                var length = bitmapData.Stride * bitmap.Height;
                Marshal.Copy(data.GetData(false), 0, bitmapData.Scan0, length);
            }

            bitmap.UnlockBits(bitmapData);
            // The caller owns the returned Bitmap and is responsible for disposing it.
            return bitmap;
        }
        /// <summary>
        /// Save bitmap data to filestreamX
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public override bool Save(Stream stream, RenderingDefinitions.BitmapSaveFormat format)
        {
            try
            {
                // Built from this instance's current bytes, size and stride.
                var bitmapack = GetImage(this);
                switch (format)
                {
                    default:
                        System.Diagnostics.Debugger.Break();
                        break;
                    case RenderingDefinitions.BitmapSaveFormat.Bmp:
                        bitmapack.Save(stream, ImageFormat.Bmp);
                        break;
                    case RenderingDefinitions.BitmapSaveFormat.Gif:
                        bitmapack.Save(stream, ImageFormat.Gif);
                        break;
                    case RenderingDefinitions.BitmapSaveFormat.Jpg:
                        bitmapack.Save(stream, ImageFormat.Jpeg);
                        break;
                    case RenderingDefinitions.BitmapSaveFormat.Png:
                        bitmapack.Save(stream, ImageFormat.Png);
                        break;
                    case RenderingDefinitions.BitmapSaveFormat.Tif:
                        bitmapack.Save(stream, ImageFormat.Tiff);
                        break;
                    case RenderingDefinitions.BitmapSaveFormat.Wmf:
                        bitmapack.Save(stream, ImageFormat.Wmf);
                        break;
                }
                return true;
            }
            catch
            {
                // Failures from GetImage or from encoding are returned as false.
                return false;
            }
        }
    }
}

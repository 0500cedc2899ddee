/*
 * Converts System.Drawing bitmaps to and from the engine's raw byte buffers. Construction locks
 * the bitmap either as 32bpp premultiplied ARGB or, for 8bpp indexed images, in its own format
 * with the palette copied. It then stores the GDI+ stride and the bytes passed through Compress.
 * GetImage goes the other way: it guesses a pixel format from width and stride, creates a GDI+
 * bitmap and copies rows into it, padding or converting as needed. Save uses it and lets GDI+
 * encode the result.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;

using ElvaRo.RenderingDefinitions;

using Bitmap = System.Drawing.Bitmap;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;
using Rectangle = System.Drawing.Rectangle;

using ImageFormat = System.Drawing.Imaging.ImageFormat;
using BitmapData = System.Drawing.Imaging.BitmapData;
using ImageLockMode = System.Drawing.Imaging.ImageLockMode;
using PixelFormat = System.Drawing.Imaging.PixelFormat;

using Image = System.Drawing.Image;

namespace ElvaRo.RenderingEngine
{
    internal class BitmapDataWinForms : BitmapDataBase
    {
        //Parameterized constructors
        public BitmapDataWinForms()
            : base(null, new SizeFloat(),0)
        {

        }

        /// <summary>
        /// With force32Imaging false, an 8bpp indexed image keeps one byte per pixel plus its
        /// palette; otherwise every format is converted to four bytes per pixel.
        /// </summary>
        public BitmapDataWinForms(Image image, bool force32Imaging = false)
            : base(null, new SizeFloat(),0)
        {
            GetBitmapData((Bitmap)image, force32Imaging);
        }
        /// <summary>
        /// Decodes the stream through GDI+; indexed images keep their 8bpp form because 32-bit
        /// conversion is not forced here.
        /// </summary>
        public BitmapDataWinForms(Stream image)
            : base(null, new SizeFloat(),0)
        {
            GetBitmapData((Bitmap)Bitmap.FromStream(image));
        }

        private void GetBitmapData(Bitmap bitmap, bool force32bImaging = false)
        {
            // A null bitmap leaves the empty defaults from the base constructor: no data, zero
            // size and zero stride.
            if (bitmap != null)
            {
                m_size = new SizeFloat(bitmap.Width, bitmap.Height);

                System.Drawing.Imaging.BitmapData data = null;
                if (force32bImaging || bitmap.PixelFormat != System.Drawing.Imaging.PixelFormat.Format8bppIndexed)
                {
                    // This packed stride is only provisional; it is replaced by the locked GDI+
                    // stride before the copy.
                    m_iStride = (int)(bitmap.Width * 4);
                    data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
                }
                else
                {
                    //8b bitmap
                    m_iStride = bitmap.Width;
                    data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, bitmap.PixelFormat);
                }

                // The size is computed from the locked stride, which can be wider than the packed
                // one.
                int size = data.Stride * bitmap.Height;
                var bytes = new byte[size];

                // Palette entries are copied only when the image stays indexed; a 32-bit
                // conversion needs none.
                if (force32bImaging == false && bitmap.PixelFormat == System.Drawing.Imaging.PixelFormat.Format8bppIndexed)
                {
                    if (bitmap.Palette != null && 0 < bitmap.Palette.Entries.Length)
                    {
                        //Assign chart color palette if pic has one
                        m_palette = new ElvaRo.RenderingDefinitions.ColorRD[bitmap.Palette.Entries.Length];
                        for (int p = 0; p < m_palette.Length; p++)
                            m_palette[p] = bitmap.Palette.Entries[p].ToColorRD();
                    }
                }

                // The stored stride becomes the GDI+ stride, the row spacing of the copied bytes.
                m_iStride = data.Stride;
                // The copy includes the row padding, so the stored buffer is exactly stride ×
                // height bytes.
                Marshal.Copy(data.Scan0, bytes, 0, size);
                bitmap.UnlockBits(data);

                // We need the bitmaps in a certain format, let's convert them
                if (data.PixelFormat == System.Drawing.Imaging.PixelFormat.Format32bppArgb)
                    ConvertToPremultiplied();

                m_aData = Compress(bytes);
            }
        }
        
        /// <summary>
        /// Converts internal data buffer to System.Drawing.Bitmap
        /// </summary>
        /// <param name="data">Bitmap data to convert</param>
        /// <returns>Bitmap object</returns>
        public unsafe static Bitmap GetImage(ElvaRo.RenderingDefinitions.IBitmapData data)
        {
            if (data == null)
                return null;

            SizeFloat size = data.GetSize();
            int stride = data.GetStride();

            // Sources marked premultiplied start as Format32bppPArgb so the already-scaled colour
            // channels are labelled as such; the stride checks below can still replace this
            // choice.
            PixelFormat format = (data is BitmapDataBase && ((BitmapDataBase)data).m_bConvertedToPremultiplied) ? PixelFormat.Format32bppPArgb : PixelFormat.Format32bppArgb;

            // The pixel format is inferred from bytes per row: 8 → 64bpp, 2 → 16-bit grey, 1 (or
            // one byte per pixel padded to 4-byte rows) → indexed, otherwise 32bpp.
            if (size.Width * 8 == stride)
                format = PixelFormat.Format64bppArgb;
            else if (size.Width * 2 == stride)
                format = PixelFormat.Format16bppGrayScale;
            else if (size.Width == stride)
                format = PixelFormat.Format8bppIndexed;
            else if (size.Width * 4 != stride && ((int)size.Width + 3) / 4 * 4 == stride)
                format = PixelFormat.Format8bppIndexed;

            Bitmap bitmap = new Bitmap((int)size.Width, (int)size.Height, format);
            BitmapData bitmapData = bitmap.LockBits(new Rectangle(0, 0, (int)size.Width, (int)size.Height),
                ImageLockMode.WriteOnly, format);

            int iStride = data.GetStride();

            // GDI+ rows are padded to 4 bytes, e.g. an 8bpp width of 10 has stride 12, so data is
            // copied row by row; 16-bit grey is always converted row by row.
            if (iStride != bitmapData.Stride || format == PixelFormat.Format16bppGrayScale)
            { //Align pitch, first go trough not alignmented
                IntPtr buff = bitmapData.Scan0;
                byte[] aData = data.GetData(false);

                // iOffset is the number of padding bytes GDI+ adds per row; outside the grey case
                // aOffset holds that many zero bytes, written after each source row.
                int iOffset = bitmapData.Stride - iStride;
                byte[] aOffset = new byte[format == PixelFormat.Format16bppGrayScale ? 2 : iOffset];
                int aOffsetpos = 0;

                int ioffset = 0;
                //Get stride aligned
                for (int y = 0; y < bitmap.Height; y++)
                {
                    if (format == System.Drawing.Imaging.PixelFormat.Format16bppGrayScale)
                    {
                        fixed (byte* ptr = aData)
                        {
                            for (int x = 0; x < size.Width; x++)
                            {
                                // Each 16-bit source value is read as a half-precision float and
                                // scaled by 32000. For 0x3C00 the exponent bits give 15, so 2^0 ×
                                // (1 + 0) = 1.0 and the output is 32000. The sign comes from
                                // Math.Sign of the raw short, so a zero word yields 0.
                                short sh16w = *(((short*)&ptr[ioffset]));
                                float fsgn = Math.Sign(sh16w);

                                // https://en.wikipedia.org/wiki/Half-precision_floating-point_format
                                double fout = 32000 * fsgn * (Math.Pow(2, ((sh16w & 0x7FFF) >> 10) - 15) * (1f + (sh16w & 0x3FF) / (float)(0x400)));

                                // The scaled value is written high byte first: 32000 is 0x7D00,
                                // giving 0x7D then 0x00.
                                aOffset[aOffsetpos++] = (byte)((short)fout >> 8);
                                aOffset[aOffsetpos++] = (byte)((short)fout & 0xff);
                                Marshal.Copy(aOffset, 0, buff, 2);
                                buff = new IntPtr(buff.ToInt64() + 2);

                                ioffset += 2;
                                aOffsetpos = 0;                                
                            }
                        }
                        // After a row of converted pixels the pointer skips the destination
                        // padding.
                        buff += iOffset;
                    }
                    else
                    {
                        // Copies one source row, then fills the destination padding with zeros
                        // before moving to the next row.
                        Marshal.Copy(aData, ioffset, buff, iStride);
                        ioffset += iStride;

                        buff = new IntPtr(buff.ToInt64() + iStride);
                        Marshal.Copy(aOffset, 0, buff, iOffset);
                        buff = new IntPtr(buff.ToInt64() + iOffset);
                    }
                }
            }
            else
            {
                //Plain copy
               var bufferSize = bitmapData.Stride * (bitmap.Height);
               // Strides match here, so one copy of stride × height bytes moves every row with its
               // padding; the source array must be at least that long.
               Marshal.Copy(data.GetData(false), 0, bitmapData.Scan0, bufferSize);
            }

            bitmap.UnlockBits(bitmapData);
            return bitmap;
        }

        /// <summary>
        /// Converts through GetImage and lets GDI+ encode. Any exception gives false, while an
        /// unrecognised format calls Debugger.Break, writes nothing and still returns true.
        /// </summary>
        public override bool Save(Stream stream, ElvaRo.RenderingDefinitions.BitmapSaveFormat format)
        {
            try
            {
                Bitmap upload = GetImage(this);

                switch (format)
                {
                    case ElvaRo.RenderingDefinitions.BitmapSaveFormat.Bmp: upload.Save(stream, ImageFormat.Bmp); break;
                    case ElvaRo.RenderingDefinitions.BitmapSaveFormat.Gif: upload.Save(stream, ImageFormat.Gif); break;
                    case ElvaRo.RenderingDefinitions.BitmapSaveFormat.Jpg: upload.Save(stream, ImageFormat.Jpeg); break;
                    case ElvaRo.RenderingDefinitions.BitmapSaveFormat.Png: upload.Save(stream, ImageFormat.Png); break;
                    case ElvaRo.RenderingDefinitions.BitmapSaveFormat.Tif: upload.Save(stream, ImageFormat.Tiff); break;
                    case ElvaRo.RenderingDefinitions.BitmapSaveFormat.Wmf: upload.Save(stream, ImageFormat.Wmf); break;
                    default: System.Diagnostics.Debugger.Break(); break;
                }

                return true;
            }
            catch { return false; }
        }
    }   
}

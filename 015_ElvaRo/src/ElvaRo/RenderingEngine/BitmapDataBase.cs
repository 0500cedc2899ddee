/*
 * Holds one bitmap as a raw byte array together with its size, stride, optional palette, channel
 * order and a flag that says whether color bytes are already multiplied by alpha. Constructors
 * store pixels through Compress, and every read goes back through Decompress, so the two must stay
 * symmetric. With m_bEnableCompression false, both return the array they were given. Platform
 * subclasses fill the fields and override Save(Stream, ...). Save(string) picks the format from
 * the file extension, opens the file and then delegates to that override.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ElvaRo.RenderingEngine
{
    /// <summary>
    /// basic bitmap data storage class for different platforms
    /// 
    /// The intenal structure is:
    ///  4 bytes per pixel stored as BRGA (AAARRRGGGBBB) 
    ///  
    /// </summary>
    class BitmapDataBase : RenderingDefinitions.IBitmapData
    {
        /// <summary>
        /// Bytes per pixel row in m_aData. It can exceed width times bytes per pixel when rows are
        /// padded, and it stays 0 until a constructor sets it.
        /// </summary>
        internal int m_iStride = 0;
        internal int m_iBitDepth = 32;
        internal byte[] m_aData;
        internal RenderingDefinitions.SizeFloat m_size;
        /// <summary>
        /// Only filled for 8-bit indexed data; 32-bit bitmaps leave it null.
        /// </summary>
        internal RenderingDefinitions.ColorRD[] m_palette;

        internal RenderingDefinitions.BitmapColorOrder m_colorOrder = RenderingDefinitions.BitmapColorOrder.RGBA;
        /// <summary>
        /// When true, color bytes are already scaled by alpha, and ConvertToPremultiplied returns
        /// at once.
        /// </summary>
        internal bool m_bConvertedToPremultiplied = false;

        /// <summary>
        /// Fixed at false here, so Compress and Decompress pass arrays through unchanged and
        /// callers share the stored array.
        /// </summary>
        private bool m_bEnableCompression = false;

        /// <summary>
        /// Sets the channel order to BGRA and marks the data premultiplied. Subclasses that pass
        /// null data inherit these two values unless they overwrite them.
        /// </summary>
        public BitmapDataBase(byte[] data, RenderingDefinitions.SizeFloat size, int stride) 
        {
            m_aData = Compress(data);
            m_size = size;
            m_iStride = stride;
            m_colorOrder = RenderingDefinitions.BitmapColorOrder.BGRA;
            m_bConvertedToPremultiplied = true;
        }

        public byte[] Compress(byte[] data)
        {
            if (data == null) return null;

            if (m_bEnableCompression)
            {
                System.IO.MemoryStream compressedStream = new System.IO.MemoryStream();
                // Disposing the DeflateStream flushes the last compressed block into
                // compressedStream, which is why ToArray runs after the using block.
                using (System.IO.Compression.DeflateStream compressor = new System.IO.Compression.DeflateStream(compressedStream, System.IO.Compression.CompressionLevel.Optimal))
                {
                    compressor.Write(data, 0, data.Length);
                }
                return compressedStream.ToArray();
            }
            else
                return data;
        }
        public byte[] Decompress(byte[] data)
        {
            if (data == null) return null;

            if (m_bEnableCompression)
            {
                System.IO.MemoryStream compressedStream = new System.IO.MemoryStream(data);
                System.IO.MemoryStream plainStream = new System.IO.MemoryStream();
                // CopyTo reads until the deflate stream ends, so the output length is whatever was
                // compressed; no size is stored beside the data.
                using (System.IO.Compression.DeflateStream decompressor = new System.IO.Compression.DeflateStream(compressedStream, System.IO.Compression.CompressionMode.Decompress))
                {
                    decompressor.CopyTo(plainStream);
                }
                return plainStream.ToArray();
            }
            else
                return data;
        }

        internal void ConvertToPremultiplied()
        {
            if (m_bConvertedToPremultiplied) return;
            // bgra -> pbgra
            if (m_aData != null)
            {
                var data = Decompress(m_aData);
                // Steps one 4-byte pixel at a time, with alpha at offset 3, and scales the other
                // three bytes by alpha/255. For example, 200 with alpha 128 becomes (byte)(200 *
                // 0.50196) = 100.
                for (int i = 0; i < data.Length - 4; i += 4)
                {
                    float alpha = data[i + 3] / 255.0f;
                    data[i] = (byte)(data[i] * alpha);
                    data[i + 1] = (byte)(data[i + 1] * alpha);
                    data[i + 2] = (byte)(data[i + 2] * alpha);
                }
                // The result is stored back through Compress so the field keeps its usual form,
                // then flagged so a second call does nothing.
                m_aData = Compress(data);
                m_bConvertedToPremultiplied = true;
            }
        }
        public virtual RenderingDefinitions.BitmapColorOrder GetBitmapOrder()
        {
            return m_colorOrder;
        }

        /// <summary>
        /// Returns the decompressed bytes. With compression off this is the stored array itself, so
        /// writes to it change the bitmap.
        /// </summary>
        public virtual byte[] GetData(bool preMultiplied = false)
        {
            return Decompress(m_aData);
        }
        public virtual int GetStride()
        {
            return m_iStride;
        }

        public virtual RenderingDefinitions.SizeFloat GetSize()
        {
            return m_size;
        }
        public virtual RenderingDefinitions.ColorRD[] GetPalette()
        {
            return m_palette;
        }

        /// <summary>
        /// Save bitmap data to filestreamX
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public virtual bool Save(Stream stream, RenderingDefinitions.BitmapSaveFormat format)
        {
            // The base class has no encoder, so saving to a stream reports failure unless a
            // subclass overrides this.
            return false;
        }


        /// <summary>
        /// Save as a file with an unconfigurable/automatic bitmap encoder based on the file extension
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public virtual bool Save(string fileName)
        {
            try
            {
                var format = RenderingDefinitions.BitmapSaveFormat.Bmp;
                // A name without an extension gives an empty string and lands in the default case.
                // Lower-casing makes "PNG" and "png" map the same.
                string fileExtension = System.IO.Path.GetExtension(fileName).TrimStart('.').ToLower();
                switch (fileExtension)
                {
                    // Unknown extensions keep the Bmp value set above, pausing first when a
                    // debugger is attached.
                    default:
                        if (System.Diagnostics.Debugger.IsAttached)
                            System.Diagnostics.Debugger.Break();
                        break;
                    case "bmp":
                        format = RenderingDefinitions.BitmapSaveFormat.Bmp;
                        break;
                    case "gif":
                        format = RenderingDefinitions.BitmapSaveFormat.Gif;
                        break;
                    case "jpg":
                    case "jpeg":
                        format = RenderingDefinitions.BitmapSaveFormat.Jpg;
                        break;
                    case "png":
                        format = RenderingDefinitions.BitmapSaveFormat.Png;
                        break;
                    case "tif":
                    case "tiff":
                        format = RenderingDefinitions.BitmapSaveFormat.Tif;
                        break;
                    case "wmf":
                        format = RenderingDefinitions.BitmapSaveFormat.Wmf;
                        break;
                }

                // FileMode.Create truncates an existing file, and the stream is closed once the
                // overriding Save returns. Any exception while opening or writing makes the method
                // return false.
                using (System.IO.FileStream fs = new System.IO.FileStream(fileName, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None))
                {
                    return Save(fs, format);
                }
            }
            catch
            {
                return false;
            }
        }
    }
}

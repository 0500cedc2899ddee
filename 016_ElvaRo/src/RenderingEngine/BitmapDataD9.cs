/*
 * Captures the contents of a Direct3D 9 surface into a CPU-side byte array with four bytes per
 * pixel, or wraps a System.Drawing image by always converting it to 32 bits per pixel. The surface
 * path copies into a lockable render target and locks it. When the driver pitch differs from the
 * packed width times four, it copies row by row.
 */
using System.IO.Compression;

using ElvaRo.RenderingDefinitions;

using Bitmap = System.Drawing.Bitmap;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;
using Rectangle = System.Drawing.Rectangle;

using ImageFormat = System.Drawing.Imaging.ImageFormat;
using ImageLockMode = System.Drawing.Imaging.ImageLockMode;
using PixelFormat = System.Drawing.Imaging.PixelFormat;

using SharpDX.Direct3D9;
using Image = System.Drawing.Image;
using SharpDX;
using TextureFilter = SharpDX.Direct3D9.TextureFilter;

namespace ElvaRo.RenderingEngine
{
    /// <summary>
    /// Bitmap which exists only in D3D9.
    /// </summary>
    internal class BitmapDataD9 : BitmapDataWinForms
    {
        /// <summary>
        /// Forces 32-bit conversion, so indexed images are also expanded to premultiplied ARGB
        /// instead of keeping one byte per pixel.
        /// </summary>
        public BitmapDataD9(Image image)
            : base(image, false)
        {
        }

        /// <summary>
        /// Takes ownership of the passed surface and disposes it after the copy, so the caller must
        /// not use it afterwards.
        /// </summary>
        public BitmapDataD9(Surface surface)
        {
            var source = surface.Description;

            var desc = source;
            int width = desc.Width;
            int height = desc.Height;

            Surface buffer = null;

            // CreateRenderTarget should be faster than CreateTexture
            buffer = Surface.CreateRenderTarget(surface.Device, width, height, surface.Description.Format, MultisampleType.None, 0, true);

           // StretchRectangle copies the pixels into the lockable target (created with its
           // lockable argument true), which is the surface that gets locked for reading below.
           surface.Device.StretchRectangle(surface, null, buffer, null, TextureFilter.None);
           surface.Dispose();
           DataStream dataStream;
           DataRectangle dataRect =  buffer.LockRectangle(LockFlags.None, out dataStream);

           if (dataStream != null)
           {
               // The buffer is sized for four bytes per pixel with no row padding; if the stream
               // is null it stays as the base left it.
               m_aData = new byte[width * height * 4];
                   
               int sourcePitch = dataRect.Pitch;

               int sourceOffset = 0;
               int destinationOffset = 0;

               //Pitch alignment needed, see more http://msdn.microsoft.com/en-us/library/windows/desktop/bb204562(v=vs.85).aspx
               uint destinationPitch = (uint)(4 * width);
               // With a padded pitch each row reads 4 × width bytes and then jumps to the next
               // pitch boundary; for width 10 and pitch 64, 40 bytes are read and 24 skipped per
               // row.
               if (sourcePitch != destinationPitch)
               {
                   for (int i = 0; i < height; i++)
                   {
                       dataStream.Read(m_aData, destinationOffset, (int)destinationPitch);
                       sourceOffset += sourcePitch;
                       destinationOffset += (int)destinationPitch;
                       dataStream.Position = sourceOffset;
                   }
               }
               else //We dont need to be memory consern cause memory size is already calculated and preallocated
                   dataStream.Read(m_aData, 0, (int)(dataStream.Length));

               buffer.UnlockRectangle();

               dataStream.Dispose(); 
           }
               
           buffer.Dispose();

            // Size and the packed stride are set even when no data could be read.
            m_size = new SizeFloat(width, height);
            m_iStride = width * 4;
        }
    }
}

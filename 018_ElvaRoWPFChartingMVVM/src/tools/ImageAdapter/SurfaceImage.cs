/*
 * Builds a pixel image either from a GDI image, through GdiImage, or by reading a Direct3D 9
 * surface back into the inherited pixel buffer.
 */
using System.Drawing.Imaging;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.ChartingMVVM.tools.ImageAdapter
{
    internal class SurfaceImage : GdiImage
    {
        public SurfaceImage(System.Drawing.Image img)
          : base(img)
        {
        }
        /// <summary>
        /// Takes ownership of the surface passed in and disposes it after copying. The copy goes to
        /// a new lockable render target of the same size and format, which is locked, read into
        /// m_pixels and then released.
        /// </summary>
        public SurfaceImage(SharpDX.Direct3D9.Surface openGlSurface)
        {
            int textureWidth =
              openGlSurface.Description.Width;
            int textureHeight =
              openGlSurface.Description.Height;

            SharpDX.Direct3D9.Format format =
              openGlSurface.Description.Format;

            SharpDX.Direct3D9.Surface output_surface = null;

            output_surface =
              SharpDX.Direct3D9.Surface.CreateRenderTarget(openGlSurface.Device, textureWidth, textureHeight,
                openGlSurface.Description.Format, SharpDX.Direct3D9.MultisampleType.None, 0, true);

            SharpDX.Mathematics.Interop.RawRectangle targetRectangle =
              new SharpDX.Mathematics.Interop.RawRectangle(0, 0, textureWidth, textureHeight);

            openGlSurface.Device.StretchRectangle(openGlSurface, default, output_surface, default, SharpDX.Direct3D9.TextureFilter.None);

            openGlSurface.Dispose();

            SharpDX.DataStream dataStream;
            SharpDX.DataRectangle surfaceDataRectangle =
              output_surface.LockRectangle(SharpDX.Direct3D9.LockFlags.None, out dataStream);

            if (dataStream != null)
            {
                // The buffer size here and the stride set at the end both assume four bytes per
                // pixel, whatever the surface format.
                m_pixels =
                  new byte[textureWidth * textureHeight * 4];

                int streamPosition = 0;
                int pitch = surfaceDataRectangle.Pitch;
                int pixelsPosition = 0;
                int pixelsTransferSz =
                  sizeof(int) * textureWidth;
                // When rows are padded, each row is read on its own and the stream is moved to the
                // next row start. With width 100 and pitch 512, 400 bytes are read from offsets 0,
                // 512, 1024 and so on.
                if (pitch != pixelsTransferSz)
                {
                    byte[] padding =
                      new byte[pixelsTransferSz];
                    for (int y = 0; y < textureHeight; y++)
                    {
                        dataStream.Read(m_pixels, pixelsPosition, pixelsTransferSz);
                        streamPosition += pitch;
                        pixelsPosition += pixelsTransferSz;
                        dataStream.Position = streamPosition;
                    }
                }
                else
                {
                    // Without padding the rows are contiguous, so a single read copies the whole
                    // surface.
                    dataStream.Read(m_pixels, 0, (int)dataStream.Length);
                }
                output_surface.UnlockRectangle();

                dataStream.Dispose();
            }

            output_surface.Dispose();

            m_sizeImage =
              new SizeFloat(textureWidth, textureHeight);


            m_stride =
              textureWidth * 4;
        }
    }
}

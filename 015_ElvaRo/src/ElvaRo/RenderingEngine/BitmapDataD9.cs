/*
 * Copies a Direct3D 9 surface into a tightly packed byte array. The surface is blitted onto a new
 * lockable render target of the same size and format, which is then locked and read row by row.
 * The incoming surface is disposed here, so the caller must not use it afterwards. Image input is
 * handled by the WinForms base class.
 */
using System.Drawing;
using System.Drawing.Imaging;
using SharpDX.Direct3D9;

namespace ElvaRo.RenderingEngine
{
    /// <summary>
    /// basic bitmap data storage class for different platforms
    /// 
    /// The intenal structure is:
    ///  4 bytes per pixel stored as BRGA (AAARRRGGGBBB) 
    ///  
    /// </summary>
    class BitmapDataD9 : BitmapDataWinForms
    {
        public BitmapDataD9(Image image):base(image)
        {
        }
        public BitmapDataD9(SharpDX.Direct3D9.Surface surface)
        {
            int _width = surface.Description.Width;
            int _height = surface.Description.Height;

            System.Diagnostics.Debug.Assert(surface.Description.Format == SharpDX.Direct3D9.Format.A8R8G8B8, "Unrecognized pixelformat on DX9 drawing!");

            // replace the incoming surface with a lockable, and convert it to a proper renderable type!
            SharpDX.Direct3D9.Surface converted_surface = null;
            converted_surface = Surface.CreateRenderTarget(surface.Device, _width, _height, surface.Description.Format, MultisampleType.None, 0, true);
            // Null rectangles copy the whole source surface onto the whole target.
            surface.Device.StretchRectangle(surface, null, converted_surface, null, TextureFilter.None);

            surface.Dispose();

            SharpDX.DataStream data;
            SharpDX.DataRectangle dr = converted_surface.LockRectangle(LockFlags.None, out data);
            if (data != null)
            {
                m_aData = new byte[_width * _height * 4];

                var i = 0;
                var pitch = dr.Pitch;
                var index = 0;
                var width = 4 * _width;
                // The lock pitch can include padding. For example, width 100 gives 400 bytes per
                // packed row; with a pitch of 512, each row reads 400 bytes and then moves the
                // stream to the next 512-byte boundary.
                if (pitch != width)
                {
                    for (int row = 0; row < _height; row++)
                    {
                        data.Read(m_aData, index, width);
                        i += pitch;
                        index += width;
                        data.Position = i;
                    }
                }
                else
                    data.Read(m_aData, 0, (int)data.Length);

                converted_surface.UnlockRectangle();
                data.Dispose();
            }

            converted_surface.Dispose();

            m_size = new RenderingDefinitions.SizeFloat(_width, _height);
            // Stride is the packed row width matching the buffer built above, not the lock pitch.
            m_iStride = _width * 4;
        }
    }
}

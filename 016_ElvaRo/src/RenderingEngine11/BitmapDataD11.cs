/*
 * Copies the first subresource of a Direct3D 11 texture into a managed byte array by mapping it
 * for reading, so the texture must allow CPU reads. The texture format sets the bytes per pixel
 * and the recorded bit depth or color order. The array is sized for tightly packed rows, and rows
 * are copied one at a time whenever the GPU row pitch differs from that packed width.
 */
using System;
using System.Runtime.InteropServices;

using SharpDX;
using SharpDX.DXGI;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using MapFlags = SharpDX.Direct3D11.MapFlags;

namespace ElvaRo.RenderingEngine11
{
    internal class BitmapDataD11 : ElvaRo.RenderingEngine.BitmapDataBase
    {
        public BitmapDataD11(Texture2D tex2D, DeviceContext context)
            : base(null, new RenderingDefinitions.SizeFloat(), 0)
        {
            SharpDX.DataStream ds;
            // Subresource 0 is the top mip level. It stays mapped until UnmapSubresource near the
            // end, so every copy below must finish before that call.
            DataBox db = context.MapSubresource(tex2D, 0, 0, MapMode.Read, MapFlags.None, out ds);

            int width = tex2D.Description.Width;
            int height = tex2D.Description.Height;
            int pixSize;

            // Formats not listed here fall back to four bytes per pixel.
            switch (tex2D.Description.Format)
            {
                case SharpDX.DXGI.Format.R16G16B16A16_UNorm:
                    pixSize = 8;
                    m_iBitDepth = 64;
                    break;
                case SharpDX.DXGI.Format.R8G8B8A8_UNorm:
                    pixSize = 4;
                    m_colorOrder = RenderingDefinitions.BitmapColorOrder.RGBA;
                    break;
                case SharpDX.DXGI.Format.B8G8R8A8_UNorm:
                    pixSize = 4;
                    m_colorOrder = RenderingDefinitions.BitmapColorOrder.BGRA;
                    break;
                case SharpDX.DXGI.Format.R16_Float:
                    pixSize = 2;
                    m_iBitDepth = 16;
                    break;
                case SharpDX.DXGI.Format.R8_UNorm:
                    pixSize = 1;
                    m_iBitDepth = 8;
                    break;
                default:
                    pixSize = 4;
                    break;
            }

            RenderingDefinitions.SizeFloat size = new RenderingDefinitions.SizeFloat(width, height);
            m_size = size;

            // Example: a 100-pixel-wide R8G8B8A8 texture gives a packed stride of 400 bytes.
            m_iStride = width * pixSize;
            m_aData = new byte[m_iStride * height];

            IntPtr source = ds.DataPointer;
            // GPU rows may be padded. With a RowPitch of 512 and a stride of 400, each row copies
            // 400 bytes and the source advances 512, which drops the padding.
            if (m_iStride != db.RowPitch)
            {
                int j = 0;
                for (int i = 0; i < height; ++i)
                {
                    Marshal.Copy(source, m_aData, j, m_iStride);
                    source = IntPtr.Add(source, db.RowPitch);
                    j += m_iStride;
                }
            }
            else
            {
                Marshal.Copy(ds.DataPointer, m_aData, 0, m_aData.Length);
            }
            context.UnmapSubresource(tex2D, 0);
            ds.Dispose();
        }
    }
}

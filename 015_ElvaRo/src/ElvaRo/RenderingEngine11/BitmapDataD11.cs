/*
 * Copies the first subresource of a Direct3D 11 texture into a managed byte array. It records the
 * size, the color order or bit depth, and a tightly packed stride. The texture must be mappable
 * for CPU reads, and the mapping is released once the copy ends.
 */
using System;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using System.Runtime.InteropServices;
using ElvaRo.ChartComponents;
using ChartColors = ElvaRo.ChartComponents.ChartColors;
using ElvaRo.Diagnostics; 
using SharpDX; 
using SharpDX.Direct3D; 
using SharpDX.Direct3D11; 
using SharpDX.DXGI;
using PointF = System.Drawing.PointF;
using d3d = SharpDX.Direct3D9;
using RectangleF = System.Drawing.RectangleF;
using Resource = SharpDX.Direct3D11.Resource;
using EffectFlags = ElvaRo.RenderingDefinitions.EffectFlags;
using Device = SharpDX.Direct3D11.Device;
 

namespace ElvaRo.RenderingEngine11
{
internal class BitmapDataD11 : BitmapDataBase
{
    /// <summary>
    /// The base gets placeholder values; the size, stride and pixel bytes are filled in below from
    /// the mapped texture.
    /// </summary>
    public BitmapDataD11(Texture2D tex2D, DeviceContext context) : base(null, new SizeFloat(), 0)
    {
        DataStream ds;
        DataBox db1 = context.MapSubresource(tex2D, 0, 0, MapMode.Read, SharpDX.Direct3D11.MapFlags.None, out ds);
        
        int iWidth = tex2D.Description.Width;
        int iHeight = tex2D.Description.Height;
        // Four bytes per pixel stays in effect for R32_Float and for any format not listed in the
        // switch, which leave color order and bit depth untouched.
        int iNumBytesPerPixel = 4;
        m_size = new SizeFloat(iWidth, iHeight);
                
        switch (tex2D.Description.Format)
        {                
            case Format.B8G8R8A8_UNorm:
                m_colorOrder = BitmapColorOrder.BGRA;
                break;
            case Format.R8G8B8A8_UNorm:
                m_colorOrder = BitmapColorOrder.RGBA;
                break;                
            case Format.R32_Float:
                break;
            case Format.R16_Float:
                iNumBytesPerPixel = 2;
                m_iBitDepth = 16;
                break;            
            case Format.R8_UNorm:
                iNumBytesPerPixel = 1;
                m_iBitDepth = 8;
                break;                  
            case Format.R16G16B16A16_Float:
                iNumBytesPerPixel = 8;
                m_iBitDepth = 64;
                break;        
        }  
                
        // The managed stride has no row padding; for example, a width of 100 at 4 bytes gives 400.
        m_iStride = iWidth * iNumBytesPerPixel;                

        m_aData = new byte[m_iStride * iHeight];        
       
        IntPtr ptr = ds.DataPointer;
        //Copy data (if stride is the same, all data can be copied at once)
        if (m_iStride != db1.RowPitch)
        {
            // Mapped rows can be padded: with a RowPitch of 512 and a stride of 400, each row
            // copies 400 bytes and the source pointer advances 512, skipping 112 padding bytes.
            int dstOffset = 0;
            for (int y = 0; y < iHeight; y++)
            {
                Marshal.Copy(ptr, m_aData, dstOffset, m_iStride);
                ptr += db1.RowPitch;
                dstOffset += m_iStride;
            }
        }
        else
        {
            Marshal.Copy(ptr, m_aData, 0, m_aData.Length);            
        }
        // Unmapping happens only after both copy paths finish, because the mapped pointer is no
        // longer valid afterwards.
        context.UnmapSubresource(tex2D, 0);
        ds.Dispose();
    }    
}    
}

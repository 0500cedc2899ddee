/*
 * Copies mip 0 of a texture into a managed byte array by mapping it for CPU read, which in
 * Direct3D 11 requires a staging texture with read access. Bytes per pixel follow the format, with
 * 4 for any unlisted one, and rows are packed tightly in seymb.
 */
using System;

internal class StagingTextureImage : gtann {
    public StagingTextureImage(SharpDX.Direct3D11.Texture2D texture, SharpDX.Direct3D11.DeviceContext context) : base(null, default(ElvaRo.RenderingDefinitions.SizeFloat), 0)
    {
        SharpDX.DataStream dataStream;
        SharpDX.DataBox dataBox = context.MapSubresource(texture, 0, 0, SharpDX.Direct3D11.MapMode.Read, SharpDX.Direct3D11.MapFlags.None, out dataStream);
        int width = texture.Description.Width;
        int height = texture.Description.Height;
        int num = 4;
        this.seymc = new ElvaRo.RenderingDefinitions.SizeFloat((float)width, (float)height);
        // seyme gets 8 times the byte count for the three formats that set it; the two 8-bit
        // four-channel orders set seymf instead.
        switch (texture.Description.Format)
        {
            case SharpDX.DXGI.Format.R16G16B16A16_Float:
                num = 8;
                this.seyme = 64;
                break;
            case SharpDX.DXGI.Format.R8G8B8A8_UNorm:
                this.seymf = gtaso.lbbns;
                break;
            case SharpDX.DXGI.Format.R16_Float:
                num = 2;
                this.seyme = 16;
                break;
            case SharpDX.DXGI.Format.R8_UNorm:
                num = 1;
                this.seyme = 8;
                break;
            case SharpDX.DXGI.Format.B8G8R8A8_UNorm:
                this.seymf = gtaso.lbbnr;
                break;
        }
        this.seymd = width * num;
        this.seymb = new byte[this.seymd * height];
        IntPtr dataPointer = dataStream.DataPointer;
        // Mapped rows may be padded, so when RowPitch differs from the packed width, each row is
        // copied separately. Example: width 100 at 4 bytes gives 400-byte rows; with a RowPitch of
        // 512, each copy takes 400 bytes and the source advances 512.
        if (this.seymd != dataBox.RowPitch)
        {
            int num2 = 0;
            for (int i = 0; i < height; i++)
            {
                System.Runtime.InteropServices.Marshal.Copy(dataPointer, this.seymb, num2, this.seymd);
                dataPointer += dataBox.RowPitch;
                num2 += this.seymd;
            }
        }
        else
        {
            System.Runtime.InteropServices.Marshal.Copy(dataPointer, this.seymb, 0, this.seymb.Length);
        }
        // Unmap comes before the stream is disposed; the data pointer is not valid after it.
        context.UnmapSubresource(texture, 0);
        dataStream.Dispose();
    }
}

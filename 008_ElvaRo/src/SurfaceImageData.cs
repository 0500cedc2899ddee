/*
 * Captures a Direct3D 9 surface into the 4-byte-per-pixel buffer of ImageData. The source is
 * copied into a new render target of the same size and format and then disposed, so the
 * constructor takes ownership of it. The copy is locked and its rows are read into Data.
 */
using SharpDX;
using SharpDX.Direct3D9;
using SharpDX.Mathematics.Interop;

internal class SurfaceImageData : BitmapImageData
{
	public SurfaceImageData(System.Drawing.Image image)
		: base(image)
	{
	}

	public SurfaceImageData(Surface source)
	{
		int width = source.Description.Width;
		int height = source.Description.Height;
		_ = source.Description.Format;
		Surface surface = null;
		surface = Surface.CreateRenderTarget(source.Device, width, height, source.Description.Format, MultisampleType.None, 0, true);
		source.Device.StretchRectangle(source, default(RawRectangle?), surface, default(RawRectangle?), TextureFilter.None);
		source.Dispose();
		SharpDX.DataStream data;
		DataRectangle dataRectangle = surface.LockRectangle(LockFlags.None, out data);
		if (data != null)
		{
			Data = new byte[width * height * 4];
			long num = 0L;
			int pitch = dataRectangle.Pitch;
			int num2 = 0;
			int num3 = 4 * width;
			// When the locked pitch differs from 4 × width, rows are read one at a time and the
			// stream jumps to the next pitch. For example, width 100 with pitch 416 reads 400
			// bytes per row.
			if (pitch != num3)
			{
				for (int i = 0; i < height; i++)
				{
					data.Read(Data, num2, num3);
					num += pitch;
					num2 += num3;
					data.Position = num;
				}
			}
			else
			{
				data.Read(Data, 0, (int)data.Length);
			}
			surface.UnlockRectangle();
			data.Dispose();
		}
		surface.Dispose();
		Size = new ElvaRo.RenderingDefinitions.SizeFloat(width, height);
		Stride = width * 4;
	}
}

using System;
using System.Runtime.InteropServices;
using ElvaRo.RenderingDefinitions;
using SharpDX.Direct3D11;
using SharpDX.DXGI;

/// <summary>
/// 2D buffer cache for reading d2d pm data back from gpu
/// </summary>
internal class StagingTexturePixelMap : jjksc
{
	/// <summary>
	/// Create a PixelMap from a texture cache.
	/// </summary>
	public StagingTexturePixelMap(Texture2D staging, DeviceContext deviceRef)
		: base(null, new SizeFloat(), 0)
	{
		// Map the staging resource to a CPU accessible memory
		Format texType = staging.Description.Format;
		// MapSubresource blocks until the GPU has finished writing the staging texture, so the
		// texture must be created with CPU read access for this call to succeed.
		SharpDX.DataStream ds;
		SharpDX.DataBox db = deviceRef.MapSubresource(staging, 0, 0, MapMode.Read, SharpDX.Direct3D11.MapFlags.None, out ds);
		// Create the pixel pmcache
		int wid = staging.Description.Width;
		int hei = staging.Description.Height;
		// Four bytes per pixel unless the format below says otherwise; formats not listed keep 4
		// and leave the bit depth and pixel layout fields untouched.
		int byts = 4;
		// Create internal buffer format
		this.mttpv = new SizeFloat(wid, hei);
		switch (texType)
		{
			case Format.R16G16B16A16_Float:
				byts = 8;
				this.mttpw = 64;
				break;
			case Format.R8G8B8A8_UNorm:
				this.mttpx = jjknl.mtsln;
				break;
			case Format.R16_Float:
				byts = 2;
				this.mttpw = 16;
				break;
			case Format.R8_UNorm:
				byts = 1;
				this.mttpw = 8;
				break;
			case Format.B8G8R8A8_UNorm:
				this.mttpx = jjknl.mtslm;
				break;
		}
		// Tightly packed row stride, e.g. a 100 pixel R16G16B16A16_Float texture gives 100 * 8 =
		// 800 bytes per row.
		this.mtqyf = wid * byts;
		this.mtrcb = new byte[this.mtqyf * hei];
		IntPtr p = ds.DataPointer;
		// Sometimes the texture rows are padded with extra width, copy row by row to match the exact width
		if (this.mtqyf != db.RowPitch)
		{
			// Only the first mtqyf bytes of each row are copied; the RowPitch padding past them is
			// skipped, so the managed buffer stays tightly packed.
			int off = 0;
			for (int h = 0; h < hei; h++)
			{
				Marshal.Copy(p, this.mtrcb, off, this.mtqyf);
				p += db.RowPitch;
				off += this.mtqyf;
			}
		}
		else
		{
			// Rows are already contiguous, so one copy of width * height * bytes moves the whole
			// image.
			Marshal.Copy(p, this.mtrcb, 0, this.mtrcb.Length);
		}
		// release lock on original unexpanded 2D buffer
		deviceRef.UnmapSubresource(staging, 0);
		// release the data stream
		ds.Dispose();
	}
}

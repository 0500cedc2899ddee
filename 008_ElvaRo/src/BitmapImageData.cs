/*
 * Converts between System.Drawing bitmaps and the raw pixel buffers kept by ImageData. The
 * constructors lock a bitmap, copy its rows into Data, copy the palette for 8-bit indexed input,
 * and set Size and Stride. ToBitmap goes the other way: it picks a pixel format from stride per
 * width and copies the rows back. ujcms saves that rebuilt bitmap in the chosen encoding.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using ElvaRo.RenderingDefinitions;

internal class BitmapImageData : ImageData
{
	public BitmapImageData()
		: base(null, default(SizeFloat), 0)
	{
	}

	public BitmapImageData(System.Drawing.Image image, bool forceArgb = false)
		: base(null, default(SizeFloat), 0)
	{
		// The cast throws for an Image that is not a Bitmap. A null image reaches LoadBitmap,
		// which returns at once and leaves the object empty.
		LoadBitmap((Bitmap)image, forceArgb);
	}

	public BitmapImageData(Stream stream)
		: base(null, default(SizeFloat), 0)
	{
		LoadBitmap((Bitmap)System.Drawing.Image.FromStream(stream));
	}

	private void LoadBitmap(Bitmap bitmap, bool forceArgb = false)
	{
		if (bitmap == null)
		{
			return;
		}
		Size = new ElvaRo.RenderingDefinitions.SizeFloat(bitmap.Width, bitmap.Height);
		BitmapData bitmapData = null;
		// Input other than 8-bit indexed, and any input when forceArgb is set, is read as 32-bit
		// premultiplied ARGB at 4 bytes per pixel. Indexed input keeps one palette index per byte.
		if (forceArgb || bitmap.PixelFormat != PixelFormat.Format8bppIndexed)
		{
			Stride = bitmap.Width * 4;
			bitmapData = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppPArgb);
		}
		else
		{
			Stride = bitmap.Width;
			bitmapData = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, bitmap.PixelFormat);
		}
		int num = bitmapData.Stride * bitmap.Height;
		byte[] array = new byte[num];
		// The palette is copied only for indexed data, with each entry converted through
		// gtawl.cwndp. Otherwise Palette keeps its previous value.
		if (!forceArgb && bitmap.PixelFormat == PixelFormat.Format8bppIndexed && bitmap.Palette != null && bitmap.Palette.Entries.Length != 0)
		{
			Palette = new ElvaRo.RenderingDefinitions.ColorRD[bitmap.Palette.Entries.Length];
			for (int i = 0; i < Palette.Length; i++)
			{
				Palette[i] = gtawl.cwndp(bitmap.Palette.Entries[i]);
			}
		}
		// The locked stride can be wider than the assumed one. The copy length comes from
		// the locked stride, so Stride now describes the row spacing of the copied bytes.
		Stride = bitmapData.Stride;
		Marshal.Copy(bitmapData.Scan0, array, 0, num);
		bitmap.UnlockBits(bitmapData);
		if (bitmapData.PixelFormat == PixelFormat.Format32bppArgb)
		{
			PremultiplyAlpha();
		}
		Data = Compress(array);
	}

	public unsafe static Bitmap ToBitmap(gtass image)
	{
		if (image == null)
		{
			return null;
		}
		ElvaRo.RenderingDefinitions.SizeFloat sizeFloat = image.ldlhg();
		int num = image.ldlhf();
		PixelFormat pixelFormat = PixelFormat.Format32bppArgb;
		// The format comes from stride per width. A ratio of 8 gives 64-bit ARGB, 2 gives 16-bit
		// grayscale, 1 gives 8-bit indexed, and anything else gives 32-bit ARGB. For example,
		// width 100 with stride 200 selects grayscale.
		if ((float)sizeFloat.Width * 8f == num)
		{
			pixelFormat = PixelFormat.Format64bppArgb;
		}
		else if ((float)sizeFloat.Width * 2f == num)
		{
			pixelFormat = PixelFormat.Format16bppGrayScale;
		}
		else if (sizeFloat.Width == num)
		{
			pixelFormat = PixelFormat.Format8bppIndexed;
		}
		Bitmap bitmap = new Bitmap((int)sizeFloat.Width, (int)sizeFloat.Height, pixelFormat);
		BitmapData bitmapData = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, (int)sizeFloat.Width, (int)sizeFloat.Height), ImageLockMode.WriteOnly, pixelFormat);
		int num2 = image.ldlhf();
		// When the source and bitmap strides differ, or the image is 16-bit grayscale, rows are
		// copied one at a time and each row is followed by the stride difference as padding.
		if (num2 != bitmapData.Stride || pixelFormat == PixelFormat.Format16bppGrayScale)
		{
			IntPtr destination = bitmapData.Scan0;
			byte[] array = image.ldlhe();
			// num3 is the padding each bitmap row needs beyond the source row. array2 holds that
			// many zero bytes, or serves as a 2-byte scratch buffer for grayscale samples.
			int num3 = bitmapData.Stride - num2;
			byte[] array2 = new byte[pixelFormat == PixelFormat.Format16bppGrayScale ? 2 : num3];
			int num4 = 0;
			for (int i = 0; i < bitmap.Height; i++)
			{
				if (pixelFormat == PixelFormat.Format16bppGrayScale)
				{
					fixed (byte* ptr = array)
					{
						for (int j = 0; (float)j < sizeFloat.Width; j++)
						{
							short num5 = *(short*)(ptr + num4);
							// Each sample is read as a half-precision float (sign bit, 5-bit
							// exponent with bias 15, 10-bit mantissa) and scaled by 32000. For
							// example, 0x3C00 has exponent 15 and mantissa 0, so 1.0 becomes
							// 32000. The result is written high byte first.
							short value = (short)(32000.0 * (double)Math.Sign(num5) * (Math.Pow(2.0, ((num5 & 0x7FFF) >> 10) - 15) * (double)(1f + (float)(num5 & 0x3FF) / 1024f)));
							array2[0] = (byte)(value >> 8);
							array2[1] = (byte)(value & 0xFF);
							Marshal.Copy(array2, 0, destination, 2);
							destination = new IntPtr(destination.ToInt64() + 2);
							num4 += 2;
						}
					}
					destination += num3;
					continue;
				}
				Marshal.Copy(array, num4, destination, num2);
				num4 += num2;
				destination = new IntPtr(destination.ToInt64() + num2);
				Marshal.Copy(array2, 0, destination, num3);
				destination = new IntPtr(destination.ToInt64() + num3);
			}
		}
		else
		{
			// When the strides are equal, the whole buffer of stride times height bytes goes
			// across in one copy.
			int byteCount = bitmapData.Stride * bitmap.Height;
			Marshal.Copy(image.ldlhe(), 0, bitmapData.Scan0, byteCount);
		}
		bitmap.UnlockBits(bitmapData);
		return bitmap;
	}

	/// <summary>
	/// Any exception returns false. An unlisted format breaks into the debugger, saves nothing and
	/// still returns true.
	/// </summary>
	public override bool ujcms(Stream stream, gtasq format)
	{
		try
		{
			Bitmap bitmap = ToBitmap(this);
			switch (format)
			{
			case gtasq.dciki:
				bitmap.Save(stream, ImageFormat.Bmp);
				break;
			case gtasq.dcikj:
				bitmap.Save(stream, ImageFormat.Gif);
				break;
			case gtasq.dcikk:
				bitmap.Save(stream, ImageFormat.Jpeg);
				break;
			case gtasq.dcikl:
				bitmap.Save(stream, ImageFormat.Png);
				break;
			case gtasq.dcikm:
				bitmap.Save(stream, ImageFormat.Tiff);
				break;
			default:
				System.Diagnostics.Debugger.Break();
				break;
			}
			return true;
		}
		catch
		{
			return false;
		}
	}
}

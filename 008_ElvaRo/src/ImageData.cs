/*
 * Holds one image's pixel buffer with its size, stride, format and optional palette, and exposes
 * them through the gtass accessors. Here Data is written through Compress and read through
 * Decompress. Both deflate only when compressData is set; otherwise they hand back the same array.
 */
using System.IO;
using System.IO.Compression;
using ElvaRo.RenderingDefinitions;

internal class ImageData : gtass
{
	internal byte[] Data;

	internal int BitsPerPixel = 32;

	internal gtaso Format = gtaso.lbbns;

	internal SizeFloat Size;

	internal int Stride;

	internal bool Premultiplied;

	internal ColorRD[] Palette;

	private bool compressData;

	public virtual gtaso ldlhd()
	{
		return Format;
	}

	public virtual byte[] ldlhe(bool compressed = false)
	{
		return Decompress(Data);
	}

	public virtual int ldlhf()
	{
		return Stride;
	}

	public virtual SizeFloat ldlhg()
	{
		return Size;
	}

	public virtual ColorRD[] ldlhh()
	{
		return Palette;
	}

	public virtual bool ujcms(Stream stream, gtasq format)
	{
		return false;
	}

	/// <summary>
	/// The format comes from the file extension, compared in lower case. An unknown extension
	/// breaks into the debugger and keeps gtasq.dciki, the same value "bmp" picks. FileMode.Create
	/// replaces an existing file, and any exception returns false.
	/// </summary>
	public virtual bool ujcms(string path)
	{
		try
		{
			gtasq format = gtasq.dciki;
			switch (Path.GetExtension(path).TrimStart('.').ToLower())
			{
			case "bmp":
				format = gtasq.dciki;
				break;
			case "jpg":
			case "jpeg":
				format = gtasq.dcikk;
				break;
			case "gif":
				format = gtasq.dcikj;
				break;
			case "png":
				format = gtasq.dcikl;
				break;
			case "tif":
			case "tiff":
				format = gtasq.dcikm;
				break;
			default:
				System.Diagnostics.Debugger.Break();
				break;
			}
			using (FileStream stream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None))
			{
				return ujcms(stream, format);
			}
		}
		catch
		{
			return false;
		}
	}

	public ImageData(byte[] data, SizeFloat size, int stride)
	{
		Data = Compress(data);
		Size = size;
		Stride = stride;
		// The constructor overrides the field initializers: Format becomes gtaso.lbbnr and the
		// buffer is marked premultiplied.
		Format = gtaso.lbbnr;
		Premultiplied = true;
	}

	public byte[] Compress(byte[] data)
	{
		if (data == null)
		{
			return null;
		}
		if (compressData)
		{
			MemoryStream memoryStream = new MemoryStream();
			using (DeflateStream deflateStream = new DeflateStream(memoryStream, CompressionLevel.Optimal))
			{
				deflateStream.Write(data, 0, data.Length);
			}
			return memoryStream.ToArray();
		}
		return data;
	}

	public byte[] Decompress(byte[] data)
	{
		if (data == null)
		{
			return null;
		}
		if (compressData)
		{
			MemoryStream stream = new MemoryStream(data);
			MemoryStream memoryStream = new MemoryStream();
			using (DeflateStream deflateStream = new DeflateStream(stream, CompressionMode.Decompress))
			{
				deflateStream.CopyTo(memoryStream);
			}
			return memoryStream.ToArray();
		}
		return data;
	}

	internal void PremultiplyAlpha()
	{
		if (Premultiplied)
		{
			return;
		}
		if (Data == null)
		{
			return;
		}
		byte[] array = Decompress(Data);
		// In each 4-byte pixel, bytes 0 to 2 are scaled by byte 3 over 255 and truncated. For
		// example, 200 with alpha 128 gives 200 × 0.502 = 100.4, which is stored as 100. Trailing
		// bytes short of a full pixel stay unchanged.
		for (int i = 0; i <= array.Length - 4; i += 4)
		{
			float num = (float)(int)array[i + 3] / 255f;
			array[i] = (byte)((float)(int)array[i] * num);
			array[i + 1] = (byte)((float)(int)array[i + 1] * num);
			array[i + 2] = (byte)((float)(int)array[i + 2] * num);
		}
		Data = Compress(array);
		Premultiplied = true;
	}
}

/*
 * Converts images between WPF bitmap frames, System.Drawing bitmaps, streams and Direct3D 9
 * surfaces and one in-memory form: a pixel byte array with a size, a stride in bytes and, for
 * 8-bit indexed data, a palette. ImageData holds that array and routes every store and read
 * through compressData and decompressData. isCompressed is private and stays false here, so both
 * return the array as given. Each subclass fills the fields from its source, mostly as 32-bit
 * premultiplied-alpha pixels, and encodes in Save through either a WPF BitmapSource or a
 * System.Drawing Bitmap. Save(string) picks the format from the file extension and hands a file
 * stream to the stream overload.
 */
using ElvaRo.RenderingDefinitions;
using SharpDX.Direct3D9;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using PixelFormat = System.Drawing.Imaging.PixelFormat;

/// <summary>
/// <para>Title: Image Processors</para>
/// <para>Description: Set of image processors for the LightningChart charting product.</para>
/// </summary>
internal class ImageData : IImageData
{

    /// <summary>Returns the texture interpolation mode of the image.</summary>
    public virtual TextureInterpolationMode getInterpolationMode() { return interpolationMode; }
    /// <summary>[Optional]. Get compressed image data.</summary>
    public virtual byte[] getImageData(bool isCompressed = false)
    {
        // Goes through decompressData; with compression off this returns the stored array itself,
        // so writing to it changes the image.
        return decompressData(imageData);
    }
    /// <summary>Returns the size of implemented image in bytes.</summary>
    public virtual int getStride() { return stride; }
    /// <summary>Returns the size as floating point.</summary>
    public virtual SizeFloat getSize() { return imageSize; }
    /// <summary>Returns color palette of the image, only if image pixed format is indexed.</summary>
    public virtual ColorRD[] getColorPalette() { return colorPalette; }
    /// <summary>Saves a representation of the Image to the specified stream, in the specified format.</summary>
    public virtual bool Save(Stream stream, BackendImageFormat format) { return false; }
    /// <summary>Saves a representation of the Image, in the specified format.</summary>
    public virtual bool Save(string filePath)
    {
        // Any failure, from a bad path to an encoding error, yields false instead of an exception.
        try
        {
            BackendImageFormat format = BackendImageFormat.Bmp;
            // The extension is compared without its dot and in lower case, so "Photo.JPG" selects
            // Jpeg.
            string extension = Path.GetExtension(filePath).TrimStart(new char[] { '.' }).ToLower();
            switch (extension)
            {
                case "bmp": { format = BackendImageFormat.Bmp; break; }
                case "gif": { format = BackendImageFormat.Gif; break; }
                case "jpeg":
                case "jpg": { format = BackendImageFormat.Jpeg; break; }
                case "png": { format = BackendImageFormat.Png; break; }
                case "tiff": { format = BackendImageFormat.Tiff; break; }
                // An unknown extension falls back to Bmp, breaking only when a debugger is attached,
                // so the file is still written.
                default: { if (Debugger.IsAttached) { Debugger.Break(); } break; } // should not happen
            }
            // FileMode.Create overwrites an existing file; the using block closes the stream after
            // the stream overload returns, whatever it returns.
            using (Stream resultStream = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None))
                return this.Save(resultStream, format);
        }
        catch { return false; }
    }

    #region "Data Members"

    /// <summary>
    /// Pixel rows of stride bytes each, stored through compressData.
    /// </summary>
    internal byte[] imageData;
    internal SizeFloat imageSize;
    /// <summary>
    /// Bytes per row, which can exceed width times bytes per pixel when the source pads its rows.
    /// </summary>
    internal int stride;

    /// <summary>Is pixel data premultiplied with alpha.</summary>
    internal bool isAlphaPremultiplied;

    /// <summary>Color palette in 8 bit indexed data only!</summary>
    internal ColorRD[] colorPalette;

    /// <summary>
    /// Switches Deflate storage on; while false, compressData and decompressData return their input
    /// unchanged.
    /// </summary>
    private bool isCompressed = false;
    internal int paletteMin = 32;
    internal TextureInterpolationMode interpolationMode = TextureInterpolationMode.NearestNeighbor;

    #endregion


    #region "Compression"
    /// <summary>
    /// Marks the data as premultiplied with linear filtering. Subclass constructors pass null here
    /// and then overwrite the fields from their source.
    /// </summary>
    public ImageData(byte[] data, SizeFloat size, int stride)
    {
        this.imageData = compressData(data);
        this.imageSize = size;
        this.stride = stride;
        this.interpolationMode = TextureInterpolationMode.Linear;
        isAlphaPremultiplied = true;
    }

    /// <summary>
    /// With compression on, the data is Deflate-encoded at the optimal level. ToArray is read only
    /// after the DeflateStream has been disposed, because disposing writes the final block.
    /// </summary>
    public byte[] compressData(byte[] data)
    {
        if (data == null) { return null; }
        if (isCompressed)
        {
            System.IO.MemoryStream compr = new System.IO.MemoryStream();

            using (System.IO.Compression.DeflateStream stream = new System.IO.Compression.DeflateStream(compr, System.IO.Compression.CompressionLevel.Optimal))
            {
                stream.Write(data, 0, data.Length);
            }
            return compr.ToArray();
        }
        else
        {
            return data;
        }
    }
    /// <summary>
    /// Reverses compressData by inflating the whole stream into a new array; null yields null in
    /// both methods.
    /// </summary>
    public byte[] decompressData(byte[] data)
    {
        if (data == null) { return null; }
        if (isCompressed)
        {
            System.IO.MemoryStream compr = new System.IO.MemoryStream(data);

            System.IO.MemoryStream decom = new System.IO.MemoryStream();
            using (System.IO.Compression.DeflateStream stream = new System.IO.Compression.DeflateStream(compr, System.IO.Compression.CompressionMode.Decompress))
            {
                stream.CopyTo(decom);
            }
            return decom.ToArray();
        }
        else
        {
            return data;
        }
    }

    #endregion
    /// <summary>
    /// Scales the first three bytes of every 4-byte pixel by the fourth byte divided by 255,
    /// truncating. For example, a channel of 200 with alpha 128 gives (byte)(200 * 0.502) = 100. A
    /// tail shorter than 4 bytes is left alone, and the flag stops the scaling from being applied
    /// twice.
    /// </summary>
    internal void premultiplyAlhpa()
    {
        if (isAlphaPremultiplied) { return; }
        if (imageData != null)
        {
            byte[] temp = decompressData(imageData);
            for (int i = 0; i <= temp.Length - 4; i += 4)
            {
                float a = temp[i + 3] / 255f;
                temp[i + 0] = (byte)(temp[i + 0] * a);
                temp[i + 1] = (byte)(temp[i + 1] * a);
                temp[i + 2] = (byte)(temp[i + 2] * a);
            }
            imageData = compressData(temp);
            isAlphaPremultiplied = true;
        }
    }
}
/// <summary>Image data wrapper: WPF ImageSource</summary>
internal class ImageDataWPFSource : ImageData
{
    /// <summary>
    /// Keeps an Indexed8 frame at one byte per pixel with its palette unless forceRGBA is set;
    /// every other case becomes 4 bytes per pixel. A null source leaves an empty image.
    /// </summary>
    public ImageDataWPFSource(System.Windows.Media.Imaging.BitmapFrame source, bool forceRGBA = false) : base(null, new SizeFloat(), 0)
    {
        if (source == null) { return; }
        byte[] array;
        if (!forceRGBA && source.Format == PixelFormats.Indexed8)
        {
            // Stride equals width: one index byte per pixel with no row padding.
            stride = source.PixelWidth;
            array = new byte[stride * source.PixelHeight];
            source.CopyPixels(array, stride, 0);

            if (source.Palette != null)
            {
                if (0 < source.Palette.Colors.Count)
                {
                    colorPalette = new ColorRD[source.Palette.Colors.Count];
                    for (int i = 0; i < colorPalette.Length; i++)
                    {
                        colorPalette[i] = ImageProcs.ToColorRD(source.Palette.Colors[i]);
                    }
                }
            }
        }
        else
        {
            stride = source.PixelWidth * 4;
            array = new byte[stride * source.PixelHeight];
            // Bgra32, Bgr32 and Pbgra32 are copied as they are and differ only in the
            // premultiplied flag.
            if (source.Format == PixelFormats.Bgra32 || source.Format == PixelFormats.Bgr32)
            {
                source.CopyPixels(array, stride, 0);
                isAlphaPremultiplied = false;
            }
            else if (source.Format == PixelFormats.Pbgra32)
            {
                source.CopyPixels(array, stride, 0);
                isAlphaPremultiplied = true;
            }
            else
            {
                // Any other format is re-encoded to BMP in memory and read back through
                // System.Drawing, where LockBits converts it to premultiplied 32-bit ARGB.
                MemoryStream ms = new MemoryStream();
                BitmapEncoder encoder = new BmpBitmapEncoder();
                encoder.Frames.Add(source);
                encoder.Save(ms);
                ms.Position = 0;
                using (System.Drawing.Image img = System.Drawing.Image.FromStream(ms))
                {
                    System.Drawing.Bitmap bmp = (System.Drawing.Bitmap)img;
                    BitmapData bitmapData = bmp.LockBits(new System.Drawing.Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
                    isAlphaPremultiplied = true;
                    // When the GDI+ row length equals the packed stride, all rows are copied in
                    // one call.
                    if (bitmapData.Stride == stride)
                    {
                        Marshal.Copy(bitmapData.Scan0, array, 0, stride * bmp.Height);
                    }
                    else
                    {
                        IntPtr src = bitmapData.Scan0;
                        for (int y = 0; y < bmp.Height; y++)
                        {
                            Marshal.Copy(src, array, 0, stride);
                            src += bitmapData.Stride;
                        }
                    }
                    // Unlocked before the using block disposes the image.
                    bmp.UnlockBits(bitmapData);
                }
            }
        }

        // Size in pixels, held as floats.
        imageSize = new SizeFloat(source.PixelWidth, source.PixelHeight);

        imageData = compressData(array);
    }

    /// <summary>
    /// Decodes any format GDI+ can read and stores it as 4-byte premultiplied pixels, with the
    /// stride set to width times 4.
    /// </summary>
    public ImageDataWPFSource(Stream stream) : base(null, new SizeFloat(), 0)
    {
        if (stream == null) { return; }
        using (System.Drawing.Bitmap bmp = (System.Drawing.Bitmap)System.Drawing.Image.FromStream(stream))
        {
            stride = bmp.Width * 4;
            imageData = new byte[stride * bmp.Height];
            imageSize = new SizeFloat(bmp.Width, bmp.Height);
            BitmapData bitmapData = bmp.LockBits(new System.Drawing.Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
            isAlphaPremultiplied = true;
            if (bitmapData.Stride == stride)
            {
                Marshal.Copy(bitmapData.Scan0, imageData, 0, stride * bmp.Height);
            }
            else
            {
                IntPtr src = bitmapData.Scan0;
                for (int y = 0; y < bmp.Height; y++)
                {
                    Marshal.Copy(src, imageData, 0, stride);
                    src += bitmapData.Stride;
                }
            }
            bmp.UnlockBits(bitmapData);
        }

        imageData = compressData(imageData);
    }

    /// <summary>
    /// Copies fields from another image. The pixels come through getImageData, so with compression
    /// off both objects share one array, and isAlphaPremultiplied keeps the base constructor's
    /// true.
    /// </summary>
    public ImageDataWPFSource(IImageData source) : base(null, new SizeFloat(), 0)
    {
        if (source == null) { return; }
        imageData = compressData(source.getImageData(false));
        imageSize = source.getSize();
        stride = source.getStride();
    }


    /// <summary>Returns image data associated with images, but in BitmapSource format</summary>
    public unsafe System.Windows.Media.Imaging.BitmapSource getWPFImageSource(IImageData imageData)
    {
        // Works on the image passed in, not on this instance. The pixel format is Pbgra32 only for
        // ImageData flagged as premultiplied and Bgra32 otherwise, so the data must be 4 bytes per
        // pixel.
        if (imageData == null) { return null; }
        var imgSize = imageData.getSize();
        byte[] bits = this.decompressData(imageData.getImageData());

        fixed (byte* array0Ptr = &bits[0])
        {
            var ptr = new IntPtr(array0Ptr);
            var img = System.Windows.Media.Imaging.BitmapSource.Create(
                (int)imgSize.Width, (int)imgSize.Height, 96.0, 96.0,
                (imageData is ImageData && ((ImageData)imageData).isAlphaPremultiplied) ? PixelFormats.Pbgra32 : PixelFormats.Bgra32, null, ptr,
                bits.Length, imageData.getStride());

            return img;
        }
    }

    public override bool Save(Stream stream, BackendImageFormat format)
    {
        try
        {
            // A new ImageDataWPFSource is built only to call getWPFImageSource, which reads its
            // pixels from this.
            System.Windows.Media.Imaging.BitmapSource bitmapSource = new ImageDataWPFSource(this).getWPFImageSource(this);

            BitmapEncoder bitmapEncoder = null;
            switch (format)
            {
                case BackendImageFormat.Gif: { bitmapEncoder = new GifBitmapEncoder(); break; }
                case BackendImageFormat.Jpeg: { bitmapEncoder = new JpegBitmapEncoder(); break; }
                case BackendImageFormat.Png: { bitmapEncoder = new PngBitmapEncoder(); break; }
                case BackendImageFormat.Tiff: { bitmapEncoder = new TiffBitmapEncoder(); break; }
                case BackendImageFormat.Bmp:
                // Bmp and any unrecognised value both use the BMP encoder.
                default: { bitmapEncoder = new BmpBitmapEncoder(); break; }
            }

            bitmapEncoder.Frames.Add(BitmapFrame.Create(bitmapSource));
            bitmapEncoder.Save(stream);
            
            return true;

        }
        catch
        {
            return false;
        }
    }

}
/// <summary>Image data wrapper: DirectX Surface</summary>
internal class ImageDataDX9Surface : ImageDataBitmap
{

    public ImageDataDX9Surface(Image img) : base(img, false)
    {
    }

    /// <summary>
    /// Copies the surface into a new lockable render target of the same size and format with
    /// StretchRectangle, then reads the pixels back through LockRectangle. The source surface is
    /// disposed here, so the caller hands over ownership.
    /// </summary>
    public ImageDataDX9Surface(SharpDX.Direct3D9.Surface dxSurface)
    {
        int w = dxSurface.Description.Width;
        int h = dxSurface.Description.Height;
        Format format = dxSurface.Description.Format;
        Surface newSurface = null;
        newSurface = Surface.CreateRenderTarget(dxSurface.Device, w, h, dxSurface.Description.Format, MultisampleType.None, 0, true);
        SharpDX.Mathematics.Interop.RawRectangle rect = new SharpDX.Mathematics.Interop.RawRectangle(0, 0, w, h);
        dxSurface.Device.StretchRectangle(dxSurface, null, newSurface, null, TextureFilter.None);
        dxSurface.Dispose();
        SharpDX.DataStream stream;
        SharpDX.DataRectangle dataRectangle = newSurface.LockRectangle(LockFlags.None, out stream);
        if (stream != null)
        {
            // The destination is packed at 4 bytes per pixel; the pitch reported by the lock can
            // be wider.
            imageData = new byte[w * h * 4];
            long loc = 0;
            int sourceStride = dataRectangle.Pitch; // can be a bit larger, 1024 for example
            long destLoc = 0;
            int destStride = 4 * w;
            // Pitch wider than a packed row: read one row, then seek to the next pitch boundary.
            // For example, w = 250 gives destStride 1000, so a 1024-byte pitch skips 24 bytes per
            // row.
            if (sourceStride != destStride)
            {
                byte[] temp = new byte[destStride];
                for (int i = 0; i < h; i++)
                {
                    stream.Read(imageData, (int)destLoc, destStride); // start index in target, count
                    loc += sourceStride;
                    destLoc += destStride;
                    stream.Position = loc;
                }
            }
            else
            {
                // Equal pitch: the whole locked stream is read in one contiguous copy.
                stream.Read(imageData, 0, (int)stream.Length);
            }

            newSurface.UnlockRectangle();
            stream.Dispose();
        }
        newSurface.Dispose();
        imageSize = new SizeFloat(w, h);
        // Stride is recorded as the packed row width.
        stride = w * 4; // in bytes!!!!
    }
}
/// <summary>Image data wrapper: File</summary>
internal class ImageDataBitmap : ImageData
{
    public ImageDataBitmap() : base(null, new SizeFloat(), 0) { }
    public ImageDataBitmap(Image img, bool forceRGBA = false) : base(null, new SizeFloat(), 0)
    {
        loadImage((Bitmap)img, forceRGBA);
    }
    public ImageDataBitmap(Stream stream) : base(null, new SizeFloat(), 0)
    {
        Image img = Image.FromStream(stream);
        loadImage((Bitmap)img, false);
    }


    /// <summary>
    /// Locks images that are not indexed, or any image when forceRGBA is set, as 32-bit
    /// premultiplied ARGB; 8-bit indexed images keep their format and palette. In both cases stride
    /// is finally taken from GDI+, so it includes row padding.
    /// </summary>
    private void loadImage(Bitmap bmp, bool forceRGBA = false)
    {
        if (bmp == null) { return; }

        imageSize = new SizeFloat(bmp.Width, bmp.Height);

        BitmapData bmpData = null;
        if (forceRGBA || bmp.PixelFormat != System.Drawing.Imaging.PixelFormat.Format8bppIndexed)
        {
            stride = bmp.Width * 4;
            bmpData = bmp.LockBits(new System.Drawing.Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
        }
        else
        {
            stride = bmp.Width;
            bmpData = bmp.LockBits(new System.Drawing.Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadOnly, bmp.PixelFormat);
        }

        // Copies whole locked rows including padding. GDI+ rows are 4-byte aligned, so an 8-bit
        // image 10 pixels wide has a 12-byte stride and yields 12 * height bytes.
        int byteCount = bmpData.Stride * bmp.Height;
        byte[] array = new byte[byteCount];

        if (!forceRGBA)
        {
            if (bmp.PixelFormat == System.Drawing.Imaging.PixelFormat.Format8bppIndexed)
            {
                if (bmp.Palette != null && 0 < bmp.Palette.Entries.Length)
                {
                    colorPalette = new ColorRD[bmp.Palette.Entries.Length];
                    for (int i = 0; i < colorPalette.Length; i++)
                    {
                        colorPalette[i] = ImageProcs.ToColorRD(bmp.Palette.Entries[i]);
                    }
                }
            }
        }


        stride = bmpData.Stride;
        // copy data in local buffer
        Marshal.Copy(bmpData.Scan0, array, 0, byteCount);
        bmp.UnlockBits(bmpData);


        if (bmpData.PixelFormat == System.Drawing.Imaging.PixelFormat.Format32bppArgb)
        {
            //  Make Direct3D use premultiplied alpha format
            premultiplyAlhpa();
        }
        imageData = compressData(array); // Save in compressed format.
    }


    /// <summary>Returns image data associated with images, but in Bitmap format</summary>
    public static Bitmap getImageBitmap(IImageData imageData)
    {
        // Picks the Bitmap pixel format from the ratio of stride to width. 8 bytes per pixel gives
        // 64-bit ARGB, 2 gives 16-bit grayscale and 1 gives 8-bit indexed. Any other ratio gives
        // 32-bit ARGB, premultiplied when the source is ImageData carrying that flag. For example,
        // width 100 with stride 200 selects Format16bppGrayScale.
        if (imageData == null) { return null; }

        // Read back the texture
        SizeFloat imgSize = imageData.getSize();
        int imgStride = imageData.getStride();
        PixelFormat format = (imageData is ImageData && ((ImageData)imageData).isAlphaPremultiplied) ? PixelFormat.Format32bppPArgb : PixelFormat.Format32bppArgb;
        if (imgSize.Width * 8 == imgStride)
        {
            format = PixelFormat.Format64bppArgb;
        }
        else if (imgSize.Width * 2 == imgStride)
        {
            format = PixelFormat.Format16bppGrayScale;
        }
        else if (imgSize.Width == imgStride)
        {
            format = PixelFormat.Format8bppIndexed;
        }

        Bitmap bmp = new Bitmap((int)imgSize.Width, (int)imgSize.Height, format);
        BitmapData bmpData = bmp.LockBits(new Rectangle(0, 0, (int)imgSize.Width, (int)imgSize.Height), ImageLockMode.WriteOnly,
          format);

        int currStride = imageData.getStride();
        if (currStride != bmpData.Stride)
        {
            //  Copy line by line
            IntPtr Scan0 = bmpData.Scan0;
            byte[] tempBytes = imageData.getImageData();
            // lineSize is how far the bitmap's row is longer than the source's; auxLine starts
            // zeroed and supplies the padding bytes.
            int lineSize = bmpData.Stride - currStride;
            byte[] auxLine = new byte[lineSize];
            int source = 0;
            for (int row = 0; row < bmp.Height; row++)
            {
                if (format == PixelFormat.Format16bppGrayScale)
                {
                    unsafe
                    {
                        fixed (byte* pTempBytes = tempBytes)
                        {
                            for (float i = 0; i < imgSize.Width; i += 1)
                            {
                                // Each 2-byte sample is split into a sign, a 5-bit exponent and a
                                // 10-bit fraction, scaled by 32000 into a signed 16-bit value, and
                                // written high byte first.
                                short s = *(short*)(&pTempBytes[source]);

                                // expand -16 to 16 to -32767 to 32767, range reduced for safety.
                                short nSigned = (short)((int)(32000 * Math.Sign(s) * (Math.Pow(2, (((s & 0x7FFF) >> 10) - 15)) * (1f + ((float)(s & 0x3FF) / 1024f)))));

                                auxLine[0] = (byte)((nSigned >> 8) & 0xFF); // GrayScale16 must have the correct COLORREF like byte order.
                                auxLine[1] = (byte)(nSigned & 0xFF); // GrayScale16 must have the correct COLORREF like byte order.

                                Marshal.Copy(auxLine, 0, Scan0, lineSize);
                                Scan0 = new IntPtr(Scan0.ToInt64() + lineSize);
                                source += 2;
                            }
                        }
                        // advance a bit for align bytes..
                        Scan0 += lineSize;

                    }
                }
                else
                {
                    // Copies one source row, then pads it with lineSize zero bytes so the next row
                    // starts on the bitmap's stride. For example, a 30-byte source row in a
                    // 32-byte bitmap row gets 2 zero bytes.
                    Marshal.Copy(tempBytes, source, Scan0, currStride);
                    source += currStride;
                    Scan0 = new IntPtr(Scan0.ToInt64() + currStride);
                    Marshal.Copy(auxLine, 0, Scan0, lineSize);
                    Scan0 = new IntPtr(Scan0.ToInt64() + lineSize);
                }
            }
        }
        else
        {
            // simple copy
            int bytes = bmpData.Stride * bmp.Height;
            // Strides are equal, so stride * height bytes go over in one block copy.
            byte[] tempBytes = imageData.getImageData();
            Marshal.Copy(tempBytes, 0, bmpData.Scan0, bytes);
        }
        bmp.UnlockBits(bmpData);

        return bmp;
    }
    public override bool Save(Stream stream, BackendImageFormat format)
    {
        try
        {
            // Builds a System.Drawing Bitmap through getImageBitmap and lets GDI+ encode it; any
            // failure returns false.
            Bitmap bitmap = getImageBitmap(this);

            switch (format)
            {
                case BackendImageFormat.Bmp: { bitmap.Save(stream, ImageFormat.Bmp); break; }
                case BackendImageFormat.Gif: { bitmap.Save(stream, ImageFormat.Gif); break; }
                case BackendImageFormat.Jpeg: { bitmap.Save(stream, ImageFormat.Jpeg); break; }
                case BackendImageFormat.Png: { bitmap.Save(stream, ImageFormat.Png); break; }
                case BackendImageFormat.Tiff: { bitmap.Save(stream, ImageFormat.Tiff); break; }
                default: { Debugger.Break(); break; } // should not happen
            }

            return true;

        }
        catch
        {
            return false;
        }
    }
}

/*
 * Holds chart pixel data in bitmap objects, a reference-counted slot list for disposable nodes,
 * point structs, a revivable disposable base object, an engine exception and small records that
 * pair a transform with a bitmap. ChartBitmap stores pixels through BytesPack and hands them out
 * through BytesUnpack. Its subclasses fill the bytes, size and stride from another lnewp, a
 * Direct3D9 surface or a System.Drawing bitmap. Saving by file name picks a format from the
 * extension and then calls the stream overload, which each subclass overrides with its own
 * encoder. ManagedTreeNodeList guards its slot array, free-slot list and top index with one spin
 * lock and disposes a node once its reference count reaches zero.
 */
using ElvaRo.RenderingDefinitions;
using SharpDX;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media.Imaging;

using ElvaRo.WPF.Charting;
using ElvaRo.RenderingEngine;

namespace LightningChartProxy
{
    // Chart bitmap that is saved through WPF bitmap encoders. Inherits <see cref="ChartBitmap"/>
    internal class WpfChartBitmap : ChartBitmap
    {
        /// <summary>
        /// Copies another lnewp: its unpacked pixels (re-packed here), size and stride. A null
        /// source leaves the base values: null bytes, zero size and zero stride. The base
        /// constructor also sets bitmapKind to wgeme and marks the pixels as premultiplied.
        /// </summary>
        public WpfChartBitmap(lnewp source) : base(null, new SizeFloat(), 0)
        {
            if (source != null)
            {
                bytes = BytesPack(source.wgohz(false));
                sizePixels = source.wgiag();
                bytesPerLine = source.wgohx();
            }
        }

        /// <summary>
        /// Builds a Bgra32 WPF bitmap at 96 dpi from the argument's size, pixels and stride, not
        /// from this instance's fields. Width and height are truncated to int. The pixel array must
        /// hold at least one byte, because taking the address of element zero throws on an empty
        /// array.
        /// </summary>
        public System.Windows.Media.Imaging.BitmapSource ToBitmapSource(lnewp source)
        {
            if (source == null) return null;

            SizeFloat size = source.wgiag();
            // With packing off, BytesUnpack returns the array it was given unchanged.
            byte[] pixelBytes = BytesUnpack(source.wgohz(false));

            unsafe
            {
                // The array is pinned so that its address stays valid while BitmapSource.Create
                // reads from the raw pointer.
                fixed (byte* pNativeBitmapBytes = &pixelBytes[0])
                {
                    IntPtr buffer = new IntPtr(pNativeBitmapBytes);
                    // The buffer size is the whole array length, and the stride comes from wgohx.
                    // It must be at least four bytes per pixel, so a 100x50 image with a stride of
                    // 400 needs 20000 bytes.
                    return System.Windows.Media.Imaging.BitmapSource.Create((int)size.Width, (int)size.Height, 96d, 96d, System.Windows.Media.PixelFormats.Bgra32, null, buffer, pixelBytes.Length, source.wgohx());
                }
            }
        }

        /// <summary>
        /// Encodes the pixels with a WPF encoder chosen by format and writes the result to the
        /// stream. Any exception thrown during conversion, encoding or writing is caught, and the
        /// method returns false instead of propagating it.
        /// </summary>
        public override bool wgoib(Stream stream, lnewn format)
        {
            try
            {
                // ToBitmapSource reads size, pixels and stride from its argument, which here is
                // this instance.
                System.Windows.Media.Imaging.BitmapSource bitmapSource = new WpfChartBitmap(this).ToBitmapSource(this);
                System.Windows.Media.Imaging.BitmapEncoder encoder = null;

                switch (format)
                {
                    // The default label shares the BMP case, so any format value not listed below
                    // is still encoded as BMP.
                    case lnewn.wgemi:
                    default:
                        encoder = new BmpBitmapEncoder();
                        break;
                    case lnewn.wgemj:
                        encoder = new GifBitmapEncoder();
                        break;
                    case lnewn.wgemk:
                        encoder = new JpegBitmapEncoder();
                        break;
                    case lnewn.wgeml:
                        encoder = new PngBitmapEncoder();
                        break;
                    case lnewn.wgemm:
                        encoder = new TiffBitmapEncoder();
                        break;
                    case lnewn.wgemn:
                        encoder = new WmpBitmapEncoder();
                        break;
                }

                // Only one frame is added, so every output file holds a single image.
                encoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(bitmapSource));
                encoder.Save(stream);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }

    // Chart bitmap base class implementing <see cref="lnewp"/>
    // Holds the pixel bytes, optionally packed with Deflate compression
    internal class ChartBitmap : lnewp
    {
        /// <summary>
        /// Pixel data in the form BytesPack produced. Read it through wgohz or BytesUnpack so it
        /// stays correct if packing is switched on.
        /// </summary>
        internal byte[] bytes;
        internal SizeFloat sizePixels;
        /// <summary>
        /// Row stride in bytes. It can exceed width times bytes per pixel when rows carry padding,
        /// as with GDI+ strides rounded up to four bytes.
        /// </summary>
        internal int bytesPerLine;
        internal bool isPremultiplied;
        internal ColorRD[] palette;
        internal int storedBitsPerPixel = 32;

        /// <summary>
        /// The constructor overwrites this with wgeme, so every instance built through a
        /// constructor reports wgeme unless the field is changed later.
        /// </summary>
        internal lnewl bitmapKind = lnewl.wgemf;

        public virtual lnewl wgohy()
        {
            return bitmapKind;
        }

        /// <summary>
        /// Private and never set to true here, so BytesPack and BytesUnpack return their input
        /// unchanged. With it on, bytes would hold Deflate data, and each wgohz call would
        /// decompress into a new array.
        /// </summary>
        private bool usePacking = false;

        /// <summary>
        /// The flag is ignored. With packing off this returns the stored array itself, so a caller
        /// that writes into it changes this bitmap.
        /// </summary>
        public virtual byte[] wgohz(bool irntw = false)
        {
            return BytesUnpack(bytes);
        }

        public virtual int wgohx()
        {
            return bytesPerLine;
        }

        public virtual SizeFloat wgiag()
        {
            return sizePixels;
        }

        public virtual ElvaRo.RenderingDefinitions.ColorRD[] wgoia()
        {
            return palette;
        }

        /// <summary>
        /// The base class cannot encode, so it returns false. WpfChartBitmap and DrawingChartBitmap
        /// override this.
        /// </summary>
        public virtual bool wgoib(Stream stream, lnewn format)
        {
            return false;
        }

        // Managed writing into a file (separate handle)
        public virtual bool wgoib(string fileName)
        {
            try
            {
                lnewn format = lnewn.wgemi;

                // GetExtension returns the dot, as in ".PNG", so it is trimmed and lower-cased
                // first. "Chart.JPEG" becomes "jpeg" and maps to wgemk. A null name makes
                // TrimStart throw, which the catch turns into false.
                string extension = System.IO.Path.GetExtension(fileName).TrimStart('.').ToLower();
                switch (extension)
                {
                    case "bmp": format = lnewn.wgemi; break;
                    case "gif": format = lnewn.wgemj; break;
                    case "jpg":
                    case "jpeg": format = lnewn.wgemk; break;
                    case "png": format = lnewn.wgeml; break;
                    // Both "tif" and "tiff" map to wgemm. "wmf" maps to wgemn, which the WPF
                    // subclass writes with WmpBitmapEncoder and the Drawing subclass writes as
                    // ImageFormat.Wmf.
                    case "tif": format = lnewn.wgemm; break;
                    case "wmf": format = lnewn.wgemn; break;
                    case "tiff": format = lnewn.wgemm; break;
                    default:
                        // An unknown extension breaks into the debugger and keeps the BMP format
                        // chosen above.
                        System.Diagnostics.Debugger.Break();
                        break;
                }

                // FileMode.Create replaces any existing file, so the file is created or emptied
                // even when the stream overload then returns false, as the base class version
                // does.
                using (FileStream stream = new FileStream(fileName, FileMode.Create, System.IO.FileAccess.Write, FileShare.None))
                {
                    return wgoib(stream, format);
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Stores the source through BytesPack. Subclasses pass null, an empty size and zero, and
        /// then fill bytes, size and stride themselves.
        /// </summary>
        public ChartBitmap(byte[] source, SizeFloat size, int lineBytes)
        {
            bytes = BytesPack(source);
            sizePixels = size;
            bytesPerLine = lineBytes;
            bitmapKind = lnewl.wgeme;
            isPremultiplied = true;
        }

        /// <summary>
        /// Returns null for null input. With packing on, the data is deflated into memory. The
        /// using block must close the DeflateStream before ToArray so that the last compressed
        /// block is flushed. MemoryStream.ToArray still works after the close disposes the stream.
        /// </summary>
        public byte[] BytesPack(byte[] source)
        {
            if (source == null) return null;

            if (usePacking)
            {
                MemoryStream packed = new MemoryStream();
                using (System.IO.Compression.DeflateStream deflate = new System.IO.Compression.DeflateStream(packed, System.IO.Compression.CompressionLevel.Optimal))
                {
                    deflate.Write(source, 0, source.Length);
                }
                return packed.ToArray();
            }

            return source;
        }

        /// <summary>
        /// Reverses BytesPack. It must see data that was packed with the same usePacking setting,
        /// or decompression fails or returns the packed bytes as pixels.
        /// </summary>
        public byte[] BytesUnpack(byte[] source)
        {
            if (source == null) return null;

            if (usePacking)
            {
                MemoryStream packed = new MemoryStream(source);
                MemoryStream unpacked = new MemoryStream();

                using (System.IO.Compression.DeflateStream deflate = new System.IO.Compression.DeflateStream(packed, System.IO.Compression.CompressionMode.Decompress))
                {
                    deflate.CopyTo(unpacked);
                }

                return unpacked.ToArray();
            }

            return source;
        }

        // Pre-multiply the alpha channel (prior to be drawn with premultiplied alpha blending)
        internal void PremultiplyAlpha()
        {
            if (isPremultiplied) return;

            if (bytes != null)
            {
                byte[] pixelBytes = BytesUnpack(bytes);
                // Trailing bytes beyond a multiple of four are skipped. An array shorter than four
                // bytes gives a negative bound, so the loop never runs.
                int lastPixel = pixelBytes.Length - 4;

                for (int i = 0; i <= lastPixel; i += 4)
                {
                    float alpha = (float)pixelBytes[i + 3] / 255;
                    pixelBytes[i + 0] = (byte)((float)pixelBytes[i + 0] * alpha);
                    pixelBytes[i + 1] = (byte)((float)pixelBytes[i + 1] * alpha);
                    pixelBytes[i + 2] = (byte)((float)pixelBytes[i + 2] * alpha);
                }

                bytes = BytesPack(pixelBytes);
                // Setting the flag makes any later call return at once, so the channels are never
                // scaled twice.
                isPremultiplied = true;
            }
        }
    }

    // Chart bitmap created from a SharpDX surface
    internal class SharpDXChartBitmap : DrawingChartBitmap
    {
        /// <summary>
        /// Delegates to the DrawingChartBitmap loader for System.Drawing images.
        /// </summary>
        public SharpDXChartBitmap(System.Drawing.Image lcbitmap) : base(lcbitmap)
        {
        }

        /// <summary>
        /// Takes ownership of the surface: it copies it into a new lockable render target of the
        /// same size and format, disposes the original and reads the target's rows into a tightly
        /// packed array. Four bytes per pixel are assumed whatever the surface format is.
        /// </summary>
        public SharpDXChartBitmap(SharpDX.Direct3D9.Surface surface)
        {
            int w = surface.Description.Width;
            int h = surface.Description.Height;

            SharpDX.Direct3D9.Surface renderTarget = null;
            // The final true makes the render target lockable, which LockRectangle below requires.
            // No multisampling is used, so StretchRectangle can copy into it.
            renderTarget = SharpDX.Direct3D9.Surface.CreateRenderTarget(surface.Device, w, h, surface.Description.Format, SharpDX.Direct3D9.MultisampleType.None, 0, true);
            surface.Device.StretchRectangle(surface, null, renderTarget, null, SharpDX.Direct3D9.TextureFilter.None);
            // The caller's surface is disposed here, so the caller must not use it after this
            // constructor runs.
            surface.Dispose();
            SharpDX.DataStream stream;
            SharpDX.DataRectangle box = renderTarget.LockRectangle(SharpDX.Direct3D9.LockFlags.None, out stream);

            if (stream != null)
            {
                bytes = new byte[w * h * 4];
                int streamOffset = 0;
                int pitch = box.Pitch;
                int targetOffset = 0;
                int rowBytes = 4 * w;

                // When the pitch is bigger than the picture width, each scanline is read separately
                if (pitch != rowBytes)
                {
                    for (int i = 0; i < h; i++)
                    {
                        // Each row reads only rowBytes and then jumps the stream to the next pitch
                        // boundary. With w=100 and a pitch of 512, each row reads 400 bytes and
                        // skips 112 bytes of padding.
                        stream.Read(bytes, targetOffset, rowBytes);
                        streamOffset += pitch;
                        targetOffset += rowBytes;
                        stream.Position = streamOffset;
                    }
                }
                else
                {
                    // The pitch equals the packed row width, so the whole locked stream is read in
                    // one call.
                    stream.Read(bytes, 0, (int)stream.Length);
                }

                // The rectangle is unlocked before the stream is disposed, and the render target
                // is disposed afterward.
                renderTarget.UnlockRectangle();
                stream.Dispose();
            }

            // The render target is released even when the lock returned no stream. In that case
            // bytes stays null while the size below is still set.
            renderTarget.Dispose();

            sizePixels = new SizeFloat(w, h);
            bytesPerLine = w * 4;
        }
    }

    // Chart bitmap created from a System.Drawing image
    internal partial class DrawingChartBitmap : ChartBitmap
    {
        /// <summary>
        /// Leaves all pixel fields empty, so a subclass such as SharpDXChartBitmap can fill them
        /// itself.
        /// </summary>
        public DrawingChartBitmap() : base(null, new SizeFloat(), 0)
        {

        }

        /// <summary>
        /// Casting through object makes any image that is not a Bitmap throw InvalidCastException.
        /// A null image passes the cast, and LoadBitmap then leaves the bitmap empty.
        /// </summary>
        public DrawingChartBitmap(System.Drawing.Image lcbitmap, bool isSourceARGB32 = false) : base(null, new SizeFloat(), 0)
        {
            LoadBitmap((System.Drawing.Bitmap)(object)lcbitmap, isSourceARGB32);
        }

        public DrawingChartBitmap(System.IO.Stream sourceStream) : base(null, new SizeFloat(), 0)
        {
            // Image.FromStream decodes the stream, and the result goes through the same Bitmap
            // cast as the image constructor.
            LoadBitmap((System.Drawing.Bitmap)(object)System.Drawing.Image.FromStream(sourceStream), false);
        }

        /// <summary>
        /// Locks the bitmap in one of two layouts. Non-indexed images, or any image when
        /// isSourceARGB32 is set, are locked as 32bpp premultiplied ARGB, which GDI+ converts to.
        /// 8bpp indexed images keep one byte per pixel and also get their palette copied.
        /// </summary>
        private void LoadBitmap(System.Drawing.Bitmap lcBitmap, bool isSourceARGB32 = false)
        {
            if (lcBitmap != null)
            {
                sizePixels = new SizeFloat(lcBitmap.Width, lcBitmap.Height);

                System.Drawing.Imaging.BitmapData bitmapData = null;

                if (isSourceARGB32 || (((System.Drawing.Image)lcBitmap).PixelFormat != System.Drawing.Imaging.PixelFormat.Format8bppIndexed))
                {
                    // This width-based value is temporary. It is replaced by the real locked
                    // stride once the bits are copied.
                    bytesPerLine = ((System.Drawing.Image)lcBitmap).Width * 4;
                    bitmapData = lcBitmap.LockBits(new System.Drawing.Rectangle(0, 0, ((System.Drawing.Image)lcBitmap).Width, ((System.Drawing.Image)lcBitmap).Height),
                    System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
                }
                else
                {
                    bytesPerLine = ((System.Drawing.Image)lcBitmap).Width;
                    bitmapData = lcBitmap.LockBits(new System.Drawing.Rectangle(0, 0, ((System.Drawing.Image)lcBitmap).Width, ((System.Drawing.Image)lcBitmap).Height),
                    System.Drawing.Imaging.ImageLockMode.ReadOnly, ((System.Drawing.Image)lcBitmap).PixelFormat);
                }

                // The byte count uses the locked stride, so the rows in pixelBytes line up with
                // the stride stored below.
                int byteCount = bitmapData.Stride * ((System.Drawing.Image)lcBitmap).Height;
                byte[] pixelBytes = new byte[byteCount];

                // PixelFormat.Format8bppIndexed image format
                if (!isSourceARGB32 && ((System.Drawing.Image)lcBitmap).PixelFormat == System.Drawing.Imaging.PixelFormat.Format8bppIndexed)
                {
                    // The palette is filled only when the image has entries. Otherwise it stays
                    // null.
                    if (((System.Drawing.Image)lcBitmap).Palette != null && ((System.Drawing.Image)lcBitmap).Palette.Entries.Length > 0)
                    {
                        palette = new ElvaRo.RenderingDefinitions.ColorRD[((System.Drawing.Image)lcBitmap).Palette.Entries.Length];

                        for (int i = 0; i < palette.Length; i++)
                        {
                            // Each GDI+ palette entry is converted through lnfah.ToColorRD and
                            // keeps its index.
                            palette[i] = lnfah.ToColorRD(((System.Drawing.Image)lcBitmap).Palette.Entries[i]);
                        }
                    }
                }

                // For a 10x5 indexed image the stride is 12, not 10, because GDI+ rounds rows up
                // to four bytes, so 60 bytes are copied.
                bytesPerLine = bitmapData.Stride;
                // The copy must happen before UnlockBits, since Scan0 no longer points at valid
                // memory after the unlock.
                System.Runtime.InteropServices.Marshal.Copy(bitmapData.Scan0, pixelBytes, 0, byteCount);
                lcBitmap.UnlockBits(bitmapData);

                // Pre-multiply the alpha channel (prior to be drawn with premultiplied alpha blending)
                if (bitmapData.PixelFormat == System.Drawing.Imaging.PixelFormat.Format32bppArgb)
                {
                    PremultiplyAlpha();
                }

                // The pixels are stored through BytesPack only after the lock has been released.
                bytes = BytesPack(pixelBytes);
            }
        }

        /// <summary>
        /// Obtains a System.Drawing.Bitmap from wgfpz and saves it in the GDI+ format that matches
        /// the value. An unlisted format breaks into the debugger and writes nothing, yet the
        /// method still returns true. Exceptions are caught and return false.
        /// </summary>
        public override bool wgoib(Stream stream, lnewn format)
        {
            try
            {
                System.Drawing.Bitmap bitmap = wgfpz(this);

                switch (format)
                {
                    case lnewn.wgemi:
                        bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Bmp);
                        break;
                    case lnewn.wgemj:
                        bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Gif);
                        break;
                    case lnewn.wgemk:
                        bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Jpeg);
                        break;
                    case lnewn.wgeml:
                        bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                        break;
                    case lnewn.wgemm:
                        bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Tiff);
                        break;
                    case lnewn.wgemn:
                        bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Wmf);
                        break;
                    default:
                        Debugger.Break();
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

    // Managed TreeNode
    internal abstract class ManagedTreeNode : IDisposable
    {
        /// <summary>
        /// Once true, ManagedTreeNodeList treats the node as gone: Get frees its slot and IndexOf
        /// no longer finds it.
        /// </summary>
        bool disposed; //dispose call status

        public bool IsDisposed
        {
            get { return disposed; }
        }

        bool disposeCalled = false; //set by the first Dispose call

        public bool IsDisposeCalled
        {
            get { return disposeCalled; }
        }

        /// <summary>
        /// Set by ManagedTreeNodeList.Add to the slot that holds the node.
        /// </summary>
        public int Index = -1; //held indice if in a list
        /// <summary>
        /// Raised by Add and AddReference and lowered by RemoveReference and Clear. The list
        /// disposes the node when the count reaches zero.
        /// </summary>
        public int ReferenceCount = 0;

        /// <summary>
        /// The first call suppresses finalization and runs Dispose(true). A later call does nothing
        /// while disposed is false; once disposed is true, it runs Dispose(false) again, so
        /// overrides must tolerate repeated calls with false.
        /// </summary>
        public void Dispose()
        {
            if (disposeCalled == true)
            {
                if (disposed == false)
                    return;

                Dispose(false);
            }
            else
            {
                disposeCalled = true;
                GC.SuppressFinalize(this);
                Dispose(true);
            }
        }

        /// <summary>
        /// Marks the node disposed and zeroes its count, so list code that checks either value
        /// stops using it.
        /// </summary>
        protected virtual void Dispose(bool dispose)
        {
            disposed = true; //object dispose so ignore future changes and disposal
            ReferenceCount = 0; //referreds
        }
    }

    // Managed List
    internal class ManagedTreeNodeList<T> where T : ManagedTreeNode
    {
        T[] items;

        protected static bool sharedFlag = false;

        List<int> freeSlots = new List<int>(); //empty spaces in array

        /// <summary>
        /// SpinLock is a mutable struct, so it must stay a plain field used in place and never be
        /// copied into a local.
        /// </summary>
        System.Threading.SpinLock spinLock;

        /// <summary>
        /// Stays -1 while no slot has been used.
        /// </summary>
        int top = -1; //top

        /// <summary>
        /// Capacity that tracks items.Length: it starts at 10 and grows by 5.
        /// </summary>
        int size = 10; //size

        public uint Counter = 0;

        public ManagedTreeNodeList()
        {
            items = new T[size];
            freeSlots = new List<int>(10);
        }

        void Free(bool disposing)
        {
            if (disposing)
                Clear(true);

            freeSlots = null;
            items = null;
        }

        /// <summary>
        /// Disposes every stored node through a forced Clear and then drops the arrays. After this,
        /// only RemoveReference checks for the missing array.
        /// </summary>
        public void Free()
        {
            GC.SuppressFinalize(this);
            Free(true);
        }

        /// <summary>
        /// Makes tries+1 attempts, each waiting up to 1 ms, so the default gives 6 attempts.
        /// Exceptions from TryEnter are swallowed and count as a failed attempt. taken only becomes
        /// true on success, which TryEnter requires, since it rejects a true flag on entry.
        /// </summary>
        bool TryLock(int tries = 5)
        {
            bool taken = false;

            while (0 <= tries)
            {
                try
                {
                    spinLock.TryEnter(1, ref taken);

                    if (taken)
                    {
                        return taken;
                    }
                }
                catch
                {
                }

                tries--;
            }

            return taken;
        }

        /// <summary>
        /// Only valid after TryLock returned true; otherwise SpinLock.Exit throws.
        /// </summary>
        void Unlock()
        {
            spinLock.Exit();
        }

        /// <summary>
        /// Returns the number of nodes disposed, or 0 when the lock could not be taken.
        /// </summary>
        public int Clear(bool forced = false)
        {
            int returnValue = 0;

            if (TryLock())
            {
                // Each stored node loses one reference. Only nodes that reach zero, or all nodes
                // when forced, are disposed and removed. Surviving nodes stay in their slots, and
                // freeSlots and top are rebuilt around them.
                for (int i = 0; i < items.Length; i++)
                {
                    if (items[i] != null)
                    {
                        items[i].ReferenceCount--;

                        // With a count of 2, a node drops to 1 and survives unless forced is set.
                        if ((0 >= items[i].ReferenceCount) | forced)
                        {
                            items[i].Dispose();
                            items[i] = null;
                            returnValue++;
                        }
                    }
                }

                freeSlots.Clear();
                top = -1;
                for (int i = 0; i < items.Length; i++)
                {
                    if (items[i] != null)
                    {
                        top = i;
                    }
                }
                // Only slots below top are recorded as free; slots above top are reached by ++top
                // in Add. If the nodes in slots 1 and 4 survive, top becomes 4 and freeSlots
                // becomes {0,2,3}.
                for (int i = 0; i < top; i++)
                {
                    if (items[i] == null)
                    {
                        freeSlots.Add(i);
                    }
                }
                Unlock();
                return returnValue;
            }

            return 0;
        }

        /// <summary>
        /// With allowDuplicate false, a node already stored gets one more reference and its
        /// existing index back; IndexOf and AddReference lock separately, so the lookup and the
        /// increment are not one step. Otherwise the node takes a free slot or a new one, and its
        /// count and Index are updated. Adding the same node twice with duplicates allowed fills
        /// two slots and counts twice.
        /// </summary>
        public int Add(T node, bool allowDuplicate = true)
        {
            if (allowDuplicate == false)
            {
                int retval = IndexOf(node);

                if (0 <= retval)
                {
                    AddReference(retval);
                    return retval;
                }
            }

            if (TryLock())
            {
                int index = top + 1;
                bool slotFound = false;
                int i = 0;

                // i stays 0, so each pass pops the first free entry. Entries whose slot is already
                // occupied are dropped from the list for good.
                while (0 < freeSlots.Count && i < freeSlots.Count)
                {
                    index = freeSlots[i];
                    freeSlots.RemoveAt(i);

                    if (items[index] == null || (items[index] as lnfbx).IsDisposed)
                    {
                        if (items[index] == null)
                        {
                            slotFound = true;
                            break;
                        }
                    }
                }

                // If no empty free slot was found, the index left by the loop is discarded and a
                // new slot above top is used.
                if (!slotFound) index = ++top;

                // When top reaches the capacity, the array grows by 5. With size 10 and top 9, the
                // next new slot makes top 10 and size 15.
                if (size <= top)
                {
                    size += 5;
                    Array.Resize(ref items, size);
                }

                if (items[index] == null || (items[index] as lnfbx).IsDisposed)
                {
                    items[index] = node;
                }
                else
                {
                    items[index] = node;
                }

                node.ReferenceCount++;
                node.Index = index;
                Unlock();
                return index;
            }

            return -1;
        }

        /// <summary>
        /// A negative index or an empty slot is ignored. count is added as given, so a negative
        /// count lowers the reference count.
        /// </summary>
        public void AddReference(int index, int count = 1)
        {
            if (TryLock())
            {
                if (0 <= index && items[index] != null)
                    items[index].ReferenceCount += count;

                Unlock();
            }
        }

        /// <summary>
        /// Also reclaims a slot whose node was disposed elsewhere: the slot is emptied, recorded as
        /// free and reported as null.
        /// </summary>
        public T Get(int index)
        {
            if (index < 0) return null;

            if (TryLock())
            {
                if (items[index] != null && items[index].IsDisposed)
                {
                    freeSlots.Add(index);
                    items[index] = null;
                    Unlock();
                    return null;
                }

                Unlock();
                return items[index];
            }

            return null;
        }

        /// <summary>
        /// A null or disposed node returns -1 without taking the lock. Otherwise the array is
        /// scanned linearly with Equals and the first match is returned.
        /// </summary>
        public int IndexOf(T node)
        {
            if (node == null || node.IsDisposed) return -1;

            int index = -1;

            if (TryLock())
            {
                for (int i = 0; i < items.Length; i++)
                {
                    if (items[i] != null && items[i].Equals(node))
                    {
                        index = i;
                        break;
                    }
                }

                Unlock();
            }

            return index;
        }

        /// <summary>
        /// Also resets the caller's index to -1 once the slot is empty. A node with a count of 1
        /// drops to 0, is disposed and freed, and the index becomes -1.
        /// </summary>
        public void RemoveReference(ref int index)
        {
            RemoveReference(index);

            if (Get(index) == null)
            {
                index = -1;
            }
        }

        /// <summary>
        /// The first checks run without the lock, and the slot is checked again once the lock is
        /// held.
        /// </summary>
        public void RemoveReference(int index)
        {
            if (index < 0) return;

            if (items == null) return;

            if (items[index] == null) return;

            if (TryLock())
            {
                if (items[index] != null)
                {
                    (items[index] as ManagedTreeNode).ReferenceCount--;

                    // A count below zero empties the slot without disposing the node or recording
                    // the slot as free. A later Clear rebuilds freeSlots from the array.
                    if (items[index].ReferenceCount < 0)
                    {
                        items[index] = null;
                    }
                    else if (items[index].ReferenceCount == 0)
                    {
                        T node = items[index];
                        items[index] = null;

                        if (!node.IsDisposed)
                            node.Dispose();

                        // The Contains check keeps an index from being queued twice.
                        if (!freeSlots.Contains(index))
                            freeSlots.Add(index);
                    }
                }

                Unlock();
            }
        }
    }

    #region Lists
    // Points without packing
    internal struct ColorPoint : lnfbh
    {
        /// <summary>
        /// Vector3 takes 12 bytes and Color takes 4, which gives the 16 in SizeInBytes.
        /// </summary>
        public SharpDX.Vector3 Position;
        public int Color;

        public const Int32 SizeInBytes = 16;

        public ColorPoint(Single x, Single y, Single z, int color)
        {
            this.Position.X = x;
            this.Position.Y = y;
            this.Position.Z = z;
            this.Color = color;
        }

        public ColorPoint(SharpDX.Vector3 position, int color)
        {
            this.Position = position;
            this.Color = color;
        }

        /// <summary>
        /// Exposes Position through lnfbh. Setting it through the interface on a boxed copy changes
        /// the box, not the original variable.
        /// </summary>
        SharpDX.Vector3 lnfbh.wgopy
        {
            get { return Position; }
            set { Position = value; }
        }
    }

    // Points without packing
    internal struct ValuePoint : lnfbh
    {
        /// <summary>
        /// Vector3 takes 12 bytes and the float Value takes 4, which gives the 16 in SizeInBytes.
        /// </summary>
        public SharpDX.Vector3 Position;
        public Single Value;

        public const Int32 SizeInBytes = 16;

        public ValuePoint(Single x, Single y, Single z, Single value)
        {
            this.Position.X = x;
            this.Position.Y = y;
            this.Position.Z = z;
            this.Value = value;
        }

        /// <summary>
        /// The int is converted to float, so values above 2^24 lose precision; for example,
        /// 16777217 is stored as 16777216.
        /// </summary>
        public ValuePoint(SharpDX.Vector3 position, int value)
        {
            this.Position = position;
            this.Value = value;
        }

        SharpDX.Vector3 lnfbh.wgopy
        {
            get { return Position; }
            set { Position = value; }
        }
    }
    #endregion

    // Base class for managed, disposable engine objects that can be revived after disposal.
    internal abstract class ManagedObject : lnfbr, IDisposable
    {
        // If Disposed == true -> time to reconstruct if used.
        bool disposed; //disposed
        /// <summary>
        /// Only sets the flag. Subclasses can override it to release resources while keeping the
        /// object revivable.
        /// </summary>
        public virtual void Hibernate()
        {
            hibernated = true;
        }

        private bool hibernated = false;

        public bool IsHibernated
        {
            get { return hibernated; }
            set { hibernated = value; }
        }

        private bool grouped = false;

        public bool IsGrouped
        {
            get { return grouped; }
            set { grouped = value; }
        }

        private bool enabled = true;

        public bool IsEnabled
        {
            get { return enabled; }
            set { enabled = value; }
        }


        bool finalized;

        /// <summary>
        /// Shared by every instance. createdCount also supplies serial numbers, so the first object
        /// gets 1 and the second gets 2. aliveCount rises in the constructor and falls in
        /// Dispose(bool).
        /// </summary>
        static ulong createdCount = 0;
        static ulong aliveCount = 0;

        ulong serialNumber = 0;

        internal int tag;

        /// <summary>
        /// Starts empty. The Handle setter fires Handle_Changed only when the value actually
        /// differs.
        /// </summary>
        protected string handle = "";

        protected ManagedObject()
        {
            serialNumber = createdCount = createdCount + 1;
            aliveCount++;
        }

        public virtual ManagedObject GetParent()
        {
            return null;
        }

        /// <summary>
        /// Suppresses finalization and then runs Dispose(true), which calls the lcDispose chain.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        /// <summary>
        /// Clears the disposed flag and re-registers the object for finalization, undoing the
        /// SuppressFinalize done in Dispose. It does nothing if the object is not disposed.
        /// </summary>
        public virtual void Revive()
        {
            if (disposed)
            {
                disposed = false;
                GC.ReRegisterForFinalize(this);
            }
        }

        /// <summary>
        /// Only a true argument runs lcDispose; a false argument only updates the counter and the
        /// flag.
        /// </summary>
        protected virtual void Dispose(bool dispose)
        {
            aliveCount--;
            disposed = true;

            if (dispose)
                lcDispose();
        }

        public bool IsDisposed
        {
            get { return disposed; }
        }

        #region Short names
        /// <summary>
        /// Short version for Dispose function.
        /// </summary>
        public void Free()
        {
            Dispose();
        }
        #endregion

        #region Managed object - Disposal functions
        // Disposal chain functions
        public virtual void lcDispose()
        {
        }
        #endregion

        /// <summary>
        /// Disposal state check for debug builds.
        /// </summary>
        [Conditional("DEBUG")]
        public void lcError()
        {
        }

        #region Checking
        public virtual bool IsValid(bool recursive = false)
        {
            return true;
        }

        /// <summary>
        /// Check float is not invalid.
        /// </summary>
        public static bool IsValidFloat(float a)
        {
            // Returns false for NaN and for both infinities; 1f/0f gives false, while
            // float.MaxValue gives true.
            if (float.IsNaN(a) || float.IsInfinity(a))
            {
                return false;
            }

            return true;
        }

        public void CountMisuse()
        {
        }

        #endregion

        #region Disposal
        // Helper for list disposal. If given an object, disposes object using default rules
        public static void DisposeObject(object target)
        {
            if (target == null)
                return;

            if (target is ManagedObject)
            {
                (target as ManagedObject).Dispose();
                return;
            }
            else if (target is IList)
            {
                foreach (object Item in (target as IList))
                {
                    // A foreach variable cannot be passed by ref, so it is copied into a local
                    // first.
                    object item = Item;
                    DisposeAndNull(ref item);
                }

                (target as IList).Clear();
                return;
            }
            else if (target is lnfbp)
            {
                // Each container's wgeaa is disposed and set to null, so a second pass over the
                // same chain finds nothing left to dispose.
                for (lnfbp container = target as lnfbp; container != null;  container = container.wgfsv)
                {
                    if(container.wgeaa != null)
                    {
                        container.wgeaa.Dispose();
                        container.wgeaa = null;
                    }
                }

                return;
            }

            throw new ArgumentException("Unsupported type in DisposeObject");
        }

        // Encapsulation inside a non-return function, ensures that a generic object reference
        // will be disposed.
        public static void DisposeAndNull(ref object target)
        {
            // The caller's reference is cleared before disposal, so it is already null even if
            // DisposeObject throws.
            object temp = target;
            target = null;
            DisposeObject(temp);
        }

        /// <summary>
        /// A ManagedObject variable cannot be passed as ref object, which is why this typed
        /// overload exists.
        /// </summary>
        public static void DisposeAndNull(ref ManagedObject target)
        {
            ManagedObject temp = target;
            target = null;
            DisposeObject(temp);
        }
        #endregion

        #region Handle properties
        public string Handle
        {
            get
            {
                return handle;
            }
            set
            {
                if (handle != value)
                {
                    handle = value;
                    Handle_Changed();
                }
            }
        }

        /// <summary>
        /// Runs after the new handle has been stored, so overrides see the updated value.
        /// </summary>
        protected virtual void Handle_Changed()
        {
        }
        #endregion
    }

    // Engine exception with message type, description and details.
    internal class InternalEngineException : System.Exception
    {
        internal System.DateTime timeStamp;
        internal EngineMessageType messageType;
        internal string description;
        internal string details;
        internal Exception sourceException;

        /// <summary>
        /// Time stamp of exception.
        /// </summary>
        [Description("Time stamp of exception.")]
        public DateTime TimeStamp
        {
            get
            {
                return timeStamp;
            }
            set
            {
                timeStamp = value;
            }
        }

        /// <summary>
        /// Engine message type.
        /// </summary>
        [Description("Engine message type.")]
        public EngineMessageType MessageType
        {
            get
            {
                return messageType;
            }
            set
            {
                messageType = value;
            }
        }

        /// <summary>
        /// Error description.
        /// </summary>
        [Description("Error description.")]
        public string ErrorDescription
        {
            get
            {
                return description;
            }
            set
            {
                description = value;
            }
        }

        /// <summary>
        /// Error details.
        /// </summary>
        [Description("Error details.")]
        public String Details
        {
            get
            {
                return details;
            }
            set
            {
                details = value;
            }
        }

        /// <summary>
        /// Source exception of the this EngineException.
        /// </summary>
        [Description("Source exception of the this EngineException.")]
        public Exception SourceException
        {
            get
            {
                return sourceException;
            }
            set
            {
                sourceException = value;
            }
        }

        /// <summary>
        /// Uses the current local time and the Unknown type. The description is whatever
        /// lnfeg.wgfql returns for Unknown, and the base Exception keeps its default message.
        /// </summary>
        public InternalEngineException()
        {
            timeStamp = System.DateTime.Now;
            messageType = EngineMessageType.Unknown;
            description = lnfeg.wgfql<EngineMessageType>(EngineMessageType.Unknown);
            details = "";
        }

        /// <summary>
        /// The base message is the wgfql text, a space and the details. innerException becomes both
        /// InnerException and SourceException, but the SourceException setter changes only the
        /// field, because InnerException cannot be reassigned.
        /// </summary>
        public InternalEngineException(EngineMessageType type, string errorDetails, System.DateTime time, Exception innerException = null) : base(lnfeg.wgfql<EngineMessageType>(type) + " " + errorDetails, innerException)
        {
            messageType = type;
            details = errorDetails;
            timeStamp = time;
            sourceException = innerException;
            description = lnfeg.wgfql<EngineMessageType>(type);
        }
    }

    /// <summary>
    /// Pairs a name with a list of values. The struct holds the caller's array reference, so later
    /// changes made through that array show here.
    /// </summary>
    internal struct NameValues
    {
        public string Name;
        public string[] Values;

        public NameValues(String name, string[] values)
        {
            this.Name = name;
            this.Values = values;
        }
    }

    internal struct BitmapTransformItem
    {
        public RenderingEngineBase.oimls Transform;
        public NameValues Names;
        public lnewp Bitmap;

        /// <summary>
        /// Names starts with a null name and null values.
        /// </summary>
        public BitmapTransformItem(RenderingEngineBase.oimls transform, lnewp bitmap)
        {
            this.Transform = transform;
            this.Bitmap = bitmap;
            this.Names = new NameValues(null, null);
        }
    }
}

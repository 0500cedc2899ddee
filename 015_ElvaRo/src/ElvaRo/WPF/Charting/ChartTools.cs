using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using PixelFormat = System.Drawing.Imaging.PixelFormat;
using Color = System.Windows.Media.Color;

namespace ElvaRo.WPF.Charting
{
    // The global namespace Graphics (the vertex types in src/Graphics) hides System.Drawing.Graphics at file level.
    using Graphics = System.Drawing.Graphics;
    // The image-provider names are the engine's bitmap data classes (IBaseProvider = IBitmapData,
    // AlignedProviderWPF/AlignedProviderForCS = BitmapDataWpf/BitmapDataWinForms, SimpleProvider = BitmapDataBase).
    using IBaseProvider = ElvaRo.RenderingDefinitions.IBitmapData;
    using AlignedProviderWPF = ElvaRo.RenderingEngine.BitmapDataWpf;
    using AlignedProviderForCS = ElvaRo.RenderingEngine.BitmapDataWinForms;
    using SimpleProvider = ElvaRo.RenderingEngine.BitmapDataBase;
    /// <summary>
    /// Chart tools provides versatile static methods.
    /// </summary>
    [Description("Chart tools provides versatile static methods.")]
    public partial class ChartTools
    {
        /// <summary>
        /// Quarter turn in radians (π/2), kept as a float for fxAtan2 and as a double for the
        /// great-circle inclination check.
        /// </summary>
        private const float PI_INV_2_FLOAT = (float)(Math.PI / 2);
        private const double PI_INV_2 = Math.PI / 2;

        [DllImport("gdi32.dll")]
        static extern bool BitBlt(IntPtr hdcDest, int xDest, int yDest,
           int wDest, int hDest, IntPtr hdcSource, int xSrc, int ySrc, int RasterOp);

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern bool IsWow64Process(
            IntPtr processHandle,
            ref bool wow64Process);
        [DllImport("kernel32.dll")]
        internal static extern uint GetSystemWow64Directory(
            [In, Out, MarshalAs(UnmanagedType.LPStr)] StringBuilder lpBuffer,
            [MarshalAs(UnmanagedType.U4)] UInt32 uSize);

        internal static readonly string nCycle_bug_text_warning;

        /// <summary>
        /// Puts the two values in order: the smaller to min, the larger to max.
        /// </summary>
        internal static void GetMinAndMaxFromValues(double value1, double value2, out double min, out double max)
        {
            if (value1 <= value2)
            {
                min = value1;
                max = value2;
            }
            else
            {
                min = value2;
                max = value1;
            }
        }

        internal static void GetMinAndMaxFromValues(int value1, int value2, out int min, out int max)
        {
            min = Math.Min(value1, value2);
            max = Math.Max(value1, value2);
        }

        /// <summary>
        /// Keeps min and max inside the limits.
        /// </summary>
        internal static void LimitMinAndMaxToValues(int lowLimit, int highLimit, ref int min, ref int max)
        {
            if (min < lowLimit)
            {
                min = lowLimit;
            }
            if (max > highLimit)
            {
                max = highLimit;
            }
        }

        /// <summary>
        /// Copies the three option values into a new object before passing it on, so the engine
        /// never receives the caller's instance. With null options the provider comes back without
        /// antialiasing.
        /// </summary>
        internal static IBaseProvider AntiAliasBitmapToProvider(Bitmap bitmapIn, BitmapAntialiasOptions options)
        {
            IBaseProvider provider = BitmapToBaseProvider(bitmapIn);
            ElvaRo.WPF.BindableCharting.BitmapAntialiasOptions rdOptions = null;
            if (options != null)
            {
                rdOptions = new ElvaRo.WPF.BindableCharting.BitmapAntialiasOptions
                {
                    ActualPixelWeight = options.ActualPixelWeight,
                    BlurRadius = options.BlurRadius,
                    ResolutionDivider = options.ResolutionDivider
                };
            }
            if (rdOptions != null)
                provider = RenderingEngineBase.AntiAliasBitmapData(provider, rdOptions);
            return provider;
        }

        /// <summary>Converts arbitrary image to 32bitPARGB image</summary>
        /// <param name="sourceImage"></param>
        /// <returns>Image</returns>
        public static System.Drawing.Image ConvertImageToFormat32bppArgb(System.Drawing.Image sourceImage)
        {
            // create bitmap of same size and format
            System.Drawing.Image convertedImage = new Bitmap(sourceImage.Width, sourceImage.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            // The source is drawn onto a fresh 32bpp ARGB canvas, so paletted, 24bpp and other
            // formats all come out as BGRA bytes in memory.
            Graphics graphics = Graphics.FromImage(convertedImage);
            // draw original image over it, 
            // doing conversion from palette to RGB
            graphics.DrawImage(sourceImage, new System.Drawing.Rectangle(0, 0, convertedImage.Width, convertedImage.Height),
                0, 0, sourceImage.Width, sourceImage.Height, GraphicsUnit.Pixel);
            graphics.Dispose();
            return convertedImage;
        }

        /// <summary>
        /// Creates System.Drawing.Bitmap from given image resource.
        /// May return null.
        /// </summary>
        /// <param name="resourceName">Name of resource that you want to retrieve.</param>
        /// <param name="resourceAssembly">Assembly where you want to retrieve resource from.</param>
        /// <returns></returns>
        public static System.Drawing.Image ImageFromResource(string resourceName, Assembly resourceAssembly)
        {
            // create fully-qualified resource name
            // note that you need to use proper details for your own setup!
            string name = resourceAssembly.GetName().Name + ".Resources." + resourceName;
            // The stream is handed to Image.FromStream and not disposed here, because a GDI+ image
            // decoded from a stream keeps reading from it for its lifetime.
            Stream resourceStream = resourceAssembly.GetManifestResourceStream(name);
            if (resourceStream == null)
            {
                return null;
            }
            return System.Drawing.Image.FromStream(resourceStream);
        }

        /// <summary>
        /// Get BitmapFrame from embedded resource.
        /// </summary>
        /// <param name="resourceName"></param>
        /// <param name="resourceAssembly"></param>
        /// <returns></returns>
        public static BitmapFrame ImageFromResourceWpf(string resourceName, Assembly resourceAssembly)
        {
            // create fully-qualified resource name
            // note that you need to use proper details for your own setup!
            string name = resourceAssembly.GetName().Name + ".Resources." + resourceName;
            // BitmapCacheOption.OnLoad decodes before the using block closes the stream.
            using (Stream resourceStream = resourceAssembly.GetManifestResourceStream(name))
            {
                if (resourceStream != null)
                {
                    return BitmapFrame.Create(resourceStream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                }
            }
            return null;
        }

        /// <summary>Creates System.Drawing.Bitmap from given image resource. Resource name needs to be fully qualified without an assembly name.
        /// May return null.
        /// </summary>
        /// <param name="resourceAssembly"></param>
        /// <param name="fullyQualifiedName">Name of resource that you want to retrieve (without assembly name)</param>        
        /// <returns></returns>
        public static System.Drawing.Image ImageFromResourceFullName(string fullyQualifiedName, Assembly resourceAssembly)
        {
            Stream resourceStream = resourceAssembly.GetManifestResourceStream(fullyQualifiedName);
            if (resourceStream == null)
                return null;
            return System.Drawing.Image.FromStream(resourceStream);
        }

        /// <summary>
        /// Capture/Snapshot ANY WindowsForms control to Bitmap.
        /// </summary>
        /// <param name="control"></param>
        /// <returns></returns>
        public static Bitmap CaptureControlToBitmap(System.Windows.Forms.Control control)
        {
            Bitmap ret;
            using var g1 = control.CreateGraphics();
            // Passing the control's Graphics makes the new bitmap take the screen resolution of
            // the control.
            ret = new Bitmap(control.Width, control.Height, g1);
            using var g2 = Graphics.FromImage(ret);
            var dc1 = g1.GetHdc();
            var dc2 = g2.GetHdc();
            // 0x00CC0020 is the GDI SRCCOPY raster operation: a straight copy of the on-screen
            // pixels of the control into the bitmap.
            BitBlt(dc2, 0, 0, control.Width, control.Height, dc1, 0, 0, 0x00CC0020);
            // Both device contexts must be released before the using declarations dispose the
            // Graphics objects at the end of the method.
            g1.ReleaseHdc(dc1);
            g2.ReleaseHdc(dc2);
            return ret;
        }

        /// <summary>
        /// If any bitmap fails to convert, the whole call returns null and the partly filled array
        /// is discarded.
        /// </summary>
        internal static IBaseProvider[] GetBaseProviders(Bitmap[] bitmaps)
        {
            int index = 0;
            try
            {
                IBaseProvider[] providers = new IBaseProvider[bitmaps.Length];
                foreach (var bitmap in bitmaps)
                {
                    // convert representation to AlignedProvider (COM in-process server)
                    providers[index++] = new AlignedProviderForCS(bitmap);
                }
                return providers;
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Writes string entry to log file (c:\log.txt)
        /// </summary>
        /// <param name="entry"></param>
        public static void WriteLog(string entry)
        {
            string filePath = "c:\\log.txt";
            StreamWriter log;
            if (!File.Exists(filePath))
            {
                log = File.CreateText(filePath);
            }
            else
            {
                log = File.AppendText(filePath);
            }
            if (log != null)
            {
                log.WriteLine(entry + " - " + DateTime.Now.ToLongTimeString() + " , ");
                log.Close();
            }
        }

        /// <summary>
        /// Writes string entry to defined log file (e.g. c:\temp\data.txt)
        /// </summary>
        /// <param name="entry"></param>
        /// <param name="fileName"></param>
        public static void WriteLog(string entry, string fileName)
        {
            string filePath = fileName;
            StreamWriter log;
            if (!File.Exists(filePath))
            {
                log = File.CreateText(filePath);
            }
            else
            {
                log = File.AppendText(filePath);
            }
            if (log != null)
            {
                log.WriteLine(entry + " (" + DateTime.Now.ToLongTimeString() + ")");
                log.Close();
            }
        }

        /// <summary>
        /// Converts two-dimensional array to one-dimensional array.May return null.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="array"></param>
        /// <returns></returns>
        public static T[] Convert2DArrayTo1D<T>(T[,] array) where T : struct
        {
            // Dimension 0 is treated as width and dimension 1 as height. The output is row by row,
            // so element [j, i] lands at i * width + j. Example: width 3, height 2, so [2, 1] goes
            // to index 5.
            int width = array.GetLength(0);
            // An array with either dimension zero yields null, not an empty array.
            if (width == 0)
            {
                return null;
            }
            int height = array.GetLength(1);
            if (height == 0)
            {
                return null;
            }
            T[] linearArray = new T[width * height];
            int index = 0;
            for (int i = 0; i < height; i++)
            {
                for (int j = 0; j < width; j++)
                {
                    linearArray[index++] = array[j, i];
                }
            }
            return linearArray;
        }


        /// <summary>
        /// Apply antialias to Bitmap
        /// </summary>
        /// <param name="bitmapIn">Bitmap (may be from readily to use image file)</param>
        /// <param name="options">antialiasing options. May not be default.</param>
        /// <returns></returns>
        public static Bitmap AntiAliasBitmap(System.Drawing.Bitmap bitmapIn, BitmapAntialiasOptions options)
        {
            if (bitmapIn == null)
                return null;

            Bitmap bmp = bitmapIn;
            // The pointer arithmetic below assumes 4 bytes per pixel in BGRA order, so any other
            // format is converted first.
            if (bitmapIn.PixelFormat != System.Drawing.Imaging.PixelFormat.Format32bppArgb)
                bmp = (Bitmap)ConvertImageToFormat32bppArgb(bitmapIn);
            int actualPixelWeight = options.ActualPixelWeight;
            int resolutionDivider = options.ResolutionDivider;
            int blurRadius = options.BlurRadius;

            int blue = 0;
            int green = 0;
            int red = 0;
            int alpha = 0;

            // A divider of 0 would divide by zero in the size calculation, and a non-positive
            // centre weight would make the weighting meaningless, so both return null.
            if (resolutionDivider <= 0)
                return null;
            int width = bmp.Width;
            int height = bmp.Height;
            if (width == 0 || height == 0)
                return null;
            if (actualPixelWeight <= 0)
                return null;

            int pixelWeight = 0;

            int x = 0;
            int xx = 0;
            int y = 0;
            int yGrab = 0;
            int xGrab = 0;
            // The names are crossed: iNewWidth comes from the source height and iNewHeight from
            // the width. The bitmap is created as (iNewHeight, iNewWidth), so the result is
            // width/divider by height/divider. Example: 100x60 with divider 2 gives 50x30.
            int iNewWidth = height / resolutionDivider;
            int iNewHeight = width / resolutionDivider;

            BitmapData srcData = bmp.LockBits(new System.Drawing.Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            Bitmap resultImage = new System.Drawing.Bitmap(iNewHeight, iNewWidth, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            BitmapData dstData = resultImage.LockBits(new System.Drawing.Rectangle(0, 0, iNewHeight, iNewWidth), ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            double dbBlurActualPixelWeighted = 0;

            int yd = 0;
            try
            {
                unsafe
                {
                    // Get the address of the first line.
                    byte* ptrSrc = (byte*)srcData.Scan0;
                    byte* ptrDest = (byte*)dstData.Scan0;
                    int nSrcLineStride = srcData.Stride;
                    // The destination stride is computed as width * 4 with no padding, which is
                    // valid for 32bpp rows.
                    int nDestLineStride = iNewHeight * 4;
                    int nDestSizeAll = nDestLineStride * iNewWidth;
                    int nSrcSizeAll = width * height * 4;

                    // y walks source rows and yd walks source columns. Only pixels where both are
                    // multiples of the divider produce an output pixel. xGrab counts output rows
                    // and yGrab counts output columns.
                    for (y = 0; y < height; y++)
                    {
                        yGrab = 0;
                        for (yd = 0; yd < width; yd++)
                        {
                            blue = 0;
                            green = 0;
                            red = 0;
                            alpha = 0;
                            pixelWeight = 0;
                            // do blur kernel 
                            if (yd % resolutionDivider == 0 && y % resolutionDivider == 0)
                            {
                                // The kernel is a (2 * blurRadius + 1) square centred on the
                                // sampled pixel. Neighbours outside the image are skipped, so edge
                                // pixels average fewer samples.
                                for (int yy = y - blurRadius; yy <= y + blurRadius; yy++)
                                {
                                    for (int xx2 = yd - blurRadius; xx2 <= yd + blurRadius; xx2++)
                                    {
                                        if (xx2 >= 0 && xx2 <= width - 1 && yy >= 0 && yy <= height - 1)
                                        {
                                            // Every neighbour counts once, and only the centre
                                            // pixel counts actualPixelWeight times. Example:
                                            // radius 1 and weight 4 give a total weight of 12
                                            // inside the image.
                                            dbBlurActualPixelWeighted = 1;
                                            if (xx2 == yd && yy == y)
                                            {
                                                // actual pixel - make it "weighted", that is, increase the value of the current pixel in comparison with surrounding ones...
                                                dbBlurActualPixelWeighted = actualPixelWeight;
                                            }
                                            blue += (int)(dbBlurActualPixelWeighted * ptrSrc[yy * nSrcLineStride + xx2 * 4]);
                                            green += (int)(dbBlurActualPixelWeighted * ptrSrc[yy * nSrcLineStride + xx2 * 4 + 1]);
                                            red += (int)(dbBlurActualPixelWeighted * ptrSrc[yy * nSrcLineStride + xx2 * 4 + 2]);
                                            alpha += (int)(dbBlurActualPixelWeighted * ptrSrc[yy * nSrcLineStride + xx2 * 4 + 3]);
                                            pixelWeight += (int)dbBlurActualPixelWeighted;
                                        }
                                    }
                                }

                                // avoid divide by zero exception
                                if (pixelWeight == 0)
                                {
                                    x = xGrab * nDestLineStride + yGrab * 4;
                                    xx = y * nSrcLineStride + yd * 4;
                                    // if not going beyond image borders, copy values
                                    if (x < nDestSizeAll - 4 && xx < nSrcSizeAll)
                                        (*(int*)&(ptrDest[x])) = (int)(*(uint*)&(ptrSrc[xx]));
                                }
                                else
                                {
                                    // else divide by weight
                                    x = xGrab * nDestLineStride + yGrab * 4;
                                    // Each channel is the weighted sum divided by the total
                                    // weight. The bounds check keeps writes inside the destination
                                    // buffer when the division rounds the output size down.
                                    try
                                    {
                                        if (x < nDestSizeAll - 3 && xGrab < iNewWidth && yGrab < iNewHeight)
                                        {
                                            ptrDest[x + 3] = (byte)(alpha / pixelWeight);
                                            ptrDest[x] = (byte)(blue / pixelWeight);
                                            ptrDest[x + 1] = (byte)(green / pixelWeight);
                                            ptrDest[x + 2] = (byte)(red / pixelWeight);
                                        }
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }

                                if (yd % resolutionDivider == 0)
                                    yGrab++;
                            }
                        }
                        // xGrab advances only after a sampled row, keeping output rows in step
                        // with every divider-th source row.
                        if (y % resolutionDivider == 0)
                            xGrab++;
                    }
                }
            }
            catch (Exception exc)
            {
                // Any failure during the pixel pass yields null, and the finally block still
                // unlocks both bitmaps.
                string sDumbExcText = exc.Message;
                return null;
            }
            finally
            {
                // Unlocking happens in finally so both bitmaps are released on every path,
                // including the early return of null.
                bmp.UnlockBits(srcData);
                resultImage.UnlockBits(dstData);
            }
            return resultImage;
        }

        /// <summary>
        /// Gets Colors from Pixels from a Bitmap.
        /// </summary>
        /// <param name="bitmapIn">Bitmap</param>
        /// <returns></returns>
        public static System.Drawing.Color[,] GetPixelColors(Bitmap bitmapIn)
        {
            if (bitmapIn == null)
                return null;

            Bitmap bmp = bitmapIn;
            if (bitmapIn.PixelFormat != System.Drawing.Imaging.PixelFormat.Format32bppArgb)
                bmp = (Bitmap)ConvertImageToFormat32bppArgb(bitmapIn);

            int width = bmp.Width;
            int height = bmp.Height;

            // The result is indexed [x, y], column first.
            System.Drawing.Color[,] ret = new System.Drawing.Color[width, height];

            BitmapData bmpData = bmp.LockBits(new System.Drawing.Rectangle(0, 0, width, height),
                ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            unsafe
            {
                byte* ptrFirstPixel = (byte*)bmpData.Scan0;
                int nLineStride = bmpData.Stride;
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        // In memory a 32bpp ARGB pixel is stored as B, G, R, A, which is why
                        // offsets 0 to 3 map to blue, green, red and alpha.
                        byte blue = ptrFirstPixel[y * nLineStride + x * 4];
                        byte green = ptrFirstPixel[y * nLineStride + x * 4 + 1];
                        byte red = ptrFirstPixel[y * nLineStride + x * 4 + 2];
                        byte alpha = ptrFirstPixel[y * nLineStride + x * 4 + 3];
                        ret[x, y] = System.Drawing.Color.FromArgb(alpha, red, green, blue);
                    }
                }
            }
            bmp.UnlockBits(bmpData);
            return ret;
        }

        /// <summary>
        /// Create grayscale Bitmap from RGBA Bitmap, which alpha channel may be used for PointSpriteSeried3D as MapImage.
        /// </summary>
        /// <param name="bitmapIn"></param>
        /// <returns></returns>
        public static Bitmap CreateGrayscaleAlphaMap(Bitmap bitmapIn)
        {
            // The alpha of each source pixel is written into B, G and R, and the output alpha is
            // always 255. Transparency therefore becomes brightness: fully transparent gives
            // black, opaque gives white.
            Bitmap bmp = bitmapIn;
            if (bitmapIn.PixelFormat != System.Drawing.Imaging.PixelFormat.Format32bppArgb)
                bmp = (Bitmap)ConvertImageToFormat32bppArgb(bitmapIn);

            int width = bmp.Width;
            int height = bmp.Height;

            BitmapData bmpData = bmp.LockBits(new System.Drawing.Rectangle(0, 0, width, height),
                ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            Bitmap retBitmap = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            BitmapData retBitmapData = retBitmap.LockBits(new System.Drawing.Rectangle(0, 0, width, height),
                ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            unsafe
            {
                byte* ptrFirstPixel = (byte*)bmpData.Scan0;
                byte* ptrFirstPixelRet = (byte*)retBitmapData.Scan0;
                // The source stride is reused for the destination offsets. Both bitmaps share the
                // same size and 32bpp format, so their rows line up.
                int nLineStride = bmpData.Stride;
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        byte alpha;
                        int nOffset = y * nLineStride + x * 4;
                        alpha = ptrFirstPixel[nOffset + 3];
                        ptrFirstPixelRet[nOffset] = alpha;
                        ptrFirstPixelRet[nOffset + 1] = alpha;
                        ptrFirstPixelRet[nOffset + 2] = alpha;
                        ptrFirstPixelRet[nOffset + 3] = 255;
                    }
                }
            }
            bmp.UnlockBits(bmpData);
            retBitmap.UnlockBits(retBitmapData);
            return retBitmap;
        }

        /// <summary>
        /// WPF counterpart of the Bitmap overload. It returns null if any frame fails to convert.
        /// </summary>
        internal static IBaseProvider[] GetBaseProviders(BitmapFrame[] bitmaps)
        {
            int index = 0;
            try
            {
                IBaseProvider[] providers = new IBaseProvider[bitmaps.Length];
                foreach (var bitmap in bitmaps)
                {
                    // convert representation to AlignedProvider (COM in-process server)
                    providers[index++] = new AlignedProviderWPF(bitmap);
                }
                return providers;
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>Creates map (m_MapImageComplete) of given folder</summary>
        /// <returns><see cref="BitmapFrame"/> for Point Sprite Series (m_MapImageComplete)</returns>
        public static BitmapFrame CreateMap(string filePath)
        {
            return CreateMap(LoadImages(filePath));
        }

        /// <summary>
        /// Only files passing IsImageFile are loaded, with no particular order, since
        /// Directory.GetFiles gives none.
        /// </summary>
        internal static IBaseProvider[] GetBaseProvidersFromFolder(string folderPath)
        {
            List<IBaseProvider> bitmaps = new List<IBaseProvider>();
            // Get the file names from Directory.
            string[] files = Directory.GetFiles(folderPath, "*.*");
            foreach (string file in files)
            {
                if (IsImageFile(file))
                {
                    var imgPath = (Bitmap)System.Drawing.Image.FromFile(file);
                    var img = (IBaseProvider)new AlignedProviderForCS(imgPath);
                    bitmaps.Add(img);
                }
            }
            return bitmaps.ToArray();
        }

        /// <summary>Loads image - returns BitmapFrame array</summary>
        /// <param name="folderName"></param>
        /// <returns></returns>
        public static BitmapFrame[] LoadImages(string folderName)
        {
            List<BitmapFrame> src = new List<BitmapFrame>();
            // Get the file names from Directory.
            string[] files = Directory.GetFiles(folderName, "*.*");
            foreach (string file in files)
            {
                if (IsImageFile(file))
                {
                    // Each frame is created from a file URI. Files whose extension is not in
                    // IsImageFile are skipped rather than failing.
                    src.Add(BitmapFrame.Create(new Uri(file)));
                }
            }
            return src.ToArray();
        }

        /// <summary>Creates map (m_MapImageComplete) of given double[][][] data with given colors</summary>
        /// <param name="data">normally 128x128, but may be anyway. This data value array has [128][128] dimensions. Null value is allowed not to draw some cell</param>
        /// <param name="minValue"></param>
        /// <param name="maxValue"></param>
        /// <param name="colors">Counted by actual gradient steps</param>
        /// <returns><see cref="BitmapFrame"/> for Point Sprite Series (m_MapImageComplete)</returns>
        public static BitmapFrame CreateMap(double[][][] data, Color[] colors, double minValue, double maxValue)
        {
            // Each data slice becomes one coloured tile, and the tiles are then packed into a
            // single map by CreateMap.
            var grayscaleDataMaps = new BitmapFrame[data.Length];
            for (int i = 0; i < data.Length; i++)
            {
                grayscaleDataMaps[i] = ConvertDoubleArrayToBitmap(data[i], colors, minValue, maxValue);
            }
            return CreateMap(grayscaleDataMaps);
        }

        private static void SaveBitmapFrameToFile(string filePath, int jpegQuality, BitmapFrame bitmapFrame)
        {
            JpegBitmapEncoder encoder = new JpegBitmapEncoder();
            encoder.Frames.Add(bitmapFrame);
            // The JPEG encoder accepts a quality level from 1 to 100.
            encoder.QualityLevel = jpegQuality;
            using (FileStream stream = File.OpenWrite(filePath))
            {
                encoder.Save(stream);
            }
        }

        /// <summary>
        /// Convert BitmapFrame (8 or 24bpp&#160;format) to 32bpp
        /// </summary>
        /// <param name="img"></param>
        /// <returns></returns>
        public static BitmapFrame BitmapFrameTo32BGRA(BitmapFrame img)
        {
            // An 8bpp frame is treated as one grey byte per pixel. The stride of PixelWidth
            // assumes exactly one byte per pixel.
            if (img.Format.BitsPerPixel == 8)
            {
                var graybytes = new byte[img.PixelHeight * img.PixelWidth];
                var argbbytes = new byte[graybytes.Length * 4];

                img.CopyPixels(graybytes, img.PixelWidth, 0);

                int index = 0;
                for (int i = 0; i < graybytes.Length; i++)
                {
                    // The grey value is written to B, G and R, and alpha is set to 255, giving an
                    // opaque BGRA pixel.
                    argbbytes[index++] = graybytes[i];
                    argbbytes[index++] = graybytes[i];
                    argbbytes[index++] = graybytes[i];
                    argbbytes[index++] = 255;
                }
                return BitmapFrame.Create(BitmapSource.Create(
                    img.PixelWidth,
                    img.PixelHeight,
                    72,
                    72,
                    System.Windows.Media.PixelFormats.Bgra32,
                    null,
                    argbbytes,
                    img.PixelWidth * 4));
            }
            else if (img.Format.BitsPerPixel == 24)
            {
                // 24bpp pixels are copied three bytes at a time in their source order, with an
                // opaque alpha byte appended to each.
                var rgbbytes = new byte[img.PixelHeight * img.PixelWidth * 3];
                var bgrabytes = new byte[img.PixelHeight * img.PixelWidth * 4];

                int rgbIndex = 0;
                int bgraIndex = 0;

                img.CopyPixels(rgbbytes, img.PixelWidth * 3, 0);

                while (rgbIndex < rgbbytes.Length && bgraIndex < bgrabytes.Length)
                {
                    bgrabytes[bgraIndex++] = rgbbytes[rgbIndex++];
                    bgrabytes[bgraIndex++] = rgbbytes[rgbIndex++];
                    bgrabytes[bgraIndex++] = rgbbytes[rgbIndex++];
                    bgrabytes[bgraIndex++] = 255;
                }
                return BitmapFrame.Create(BitmapSource.Create(
                    img.PixelWidth,
                    img.PixelHeight,
                    72,
                    72,
                    System.Windows.Media.PixelFormats.Bgra32,
                    null,
                    bgrabytes,
                    img.PixelWidth * 4));
            }
            // Frames of any other depth are returned unchanged and are assumed to be 32bpp
            // already.
            return img;
        }

        /// <summary>Creates map (m_MapImageComplete) from different data and color images</summary>
        /// <param name="imgs"></param>
        /// <returns><see cref="BitmapFrame"/> for Point Sprite Series (m_MapImageComplete)</returns>
        public static BitmapFrame CreateMap(BitmapFrame[] imgs)
        {
            // All tiles take the size of the first image. The grid side is ceil(sqrt(count)) and
            // every tile gets a 1-pixel border on each side. Example: 5 images of 10x10 give a 3x3
            // grid of 36x36 pixels.
            if (imgs.Length > 0)
            {
                var originalWidth = imgs[0].PixelWidth;
                var originalHeight = imgs[0].PixelHeight;

                int squareSideImageCount = (int)Math.Ceiling(Math.Sqrt(imgs.Length));
                int width = originalWidth * squareSideImageCount + squareSideImageCount * 2;
                int height = originalHeight * squareSideImageCount + squareSideImageCount * 2;

                int[] finalMaskBits = new int[height * width];

                for (int i = 0; i < imgs.Length; i++)
                {
                    // Tiles fill left to right, then top to bottom. sideRow is the horizontal slot
                    // and sideColumn the vertical one. Example: side 3, i = 4 gives the middle
                    // slot of the middle row.
                    int sideColumn = i / squareSideImageCount;
                    int sideRow = i % squareSideImageCount;

                    // Start pixel = (sideColumn * (h + 2) + 1) * width + sideRow * (w + 2) + 1,
                    // where the "+1" and "+ width" step past the left and top border.
                    int copyRowIndex = sideRow * originalWidth + sideColumn * originalHeight * width + sideRow * 2 + sideColumn * width * 2 + 1 + width;
                    int skippedColumnIndex = 0;

                    BitmapFrame img = BitmapFrameTo32BGRA(imgs[i]);
                    int[] maskBits = new int[img.PixelHeight * img.PixelWidth];
                    // Each int holds one whole BGRA pixel, so the stride is PixelWidth * 4 bytes.
                    img.CopyPixels(maskBits, img.PixelWidth * 4, 0);

                    for (int y = 0; y < originalHeight; y++)
                    {
                        for (int x = 0; x < originalWidth; x++)
                        {
                            finalMaskBits[copyRowIndex++] = maskBits[skippedColumnIndex++];
                        }
                        // Skips the rest of the map row to land on the same column in the next
                        // row.
                        copyRowIndex += (width - originalWidth);
                    }
                }
                var retImg = BitmapFrame.Create(BitmapSource.Create(width, height, 72, 72, System.Windows.Media.PixelFormats.Bgra32, null, finalMaskBits, width * 4));
                // Freezing makes the frame read-only and usable from threads other than the one
                // that created it.
                retImg.Freeze();
                return retImg;
            }
            return null;
        }

        /// <summary>
        /// Create Wpf bitmap from double array. Wpf needs fixed resolution (720x720), so Stride must be 4 * 720.
        /// </summary>
        /// <param name="array">Double data from -1.0 to 1.0</param>
        /// <param name="colors"></param>
        /// <param name="minValue"></param>
        /// <param name="maxValue"></param>
        /// <returns></returns>
        public static BitmapFrame ConvertDoubleArrayToBitmap(double[][] array, Color[] colors, double minValue, double maxValue)
        {
            if (array is null || array.Length == 0) { return null; }
            if (colors is null || colors.Length == 0) { return null; }
            int nCount = colors.Length;
            byte[] colorsA = new byte[nCount];
            byte[] colorsR = new byte[nCount];
            byte[] colorsG = new byte[nCount];
            byte[] colorsB = new byte[nCount];
            for (var c = 0; c < nCount; c++)
            {
                colorsA[c] = colors[c].A;
                colorsR[c] = colors[c].R;
                colorsG[c] = colors[c].G;
                colorsB[c] = colors[c].B;
            }
            // Width is taken from the first row's length and height from the number of rows. Note
            // that max and min swap order to match the other overload's signature.
            return ConvertDoubleArrayToBitmap(array, array[0].Length, array.Length,
                maxValue, minValue, colors.Length, colorsA, colorsR, colorsG, colorsB);
        }
        /// <summary>
        /// Create Wpf bitmap array from double array. Wpf needs fixed resolution, otherwise exception occurs.
        /// </summary>
        /// <param name="array"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="maxValue"></param>
        /// <param name="minValue"></param>
        /// <param name="stepCount"></param>
        /// <param name="colorsA"></param>
        /// <param name="colorsR"></param>
        /// <param name="colorsG"></param>
        /// <param name="colorsB"></param>
        /// <returns></returns>
        public static BitmapFrame ConvertDoubleArrayToBitmap(double[][] array, int width, int height, double maxValue, double minValue, int stepCount, byte[] colorsA, byte[] colorsR, byte[] colorsG, byte[] colorsB)
        {
            byte[] colorBitmap = new byte[width * height * 4];

            int stride = width * 4;
            // delta is the value span between neighbouring colours. Example: min 0, max 10 and 3
            // colours give delta 5, so the value 7 gives step 1 and 40 % of the way from colour 1
            // to colour 2.
            double delta = (maxValue - minValue) / (stepCount - 1);

            for (int h = 0; h < height; h++)
            {
                for (int w = 0; w < width; w++)
                {
                    double val = array[h][w] - minValue;
                    int step = (int)(val / delta);
                    double deltaLeft = val % delta / delta;
                    int leftIndex = step;
                    int rightIndex = step + 1;
                    // Values above the range use the last colour and values below use the first.
                    // With equal left and right indices the blend term is zero.
                    if (step >= stepCount - 1)
                        leftIndex = rightIndex = stepCount - 1;
                    if (step < 0)
                        leftIndex = rightIndex = 0;

                    // array[h][w]: the outer index is the row. Rows are tightly packed at width *
                    // 4 bytes.
                    int bIndex = h * stride + w * 4;

                    colorBitmap[bIndex] = (byte)(colorsB[leftIndex] + deltaLeft * (colorsB[rightIndex] - colorsB[leftIndex]));
                    colorBitmap[bIndex + 1] = (byte)(colorsG[leftIndex] + deltaLeft * (colorsG[rightIndex] - colorsG[leftIndex]));
                    colorBitmap[bIndex + 2] = (byte)(colorsR[leftIndex] + deltaLeft * (colorsR[rightIndex] - colorsR[leftIndex]));
                    colorBitmap[bIndex + 3] = (byte)(colorsA[leftIndex] + deltaLeft * (colorsA[rightIndex] - colorsA[leftIndex]));
                }
            }
            return BitmapFrame.Create(BitmapSource.Create(width, height, 72, 72, System.Windows.Media.PixelFormats.Bgra32, null, colorBitmap, width * 4));
        }

        /// <summary>
        /// Sets Bitmap alpha channel value.
        /// </summary>
        /// <param name="bitmapIn"></param>
        /// <param name="alpha"></param>
        /// <returns></returns>
        public static Bitmap AdjustBitmapAlpha(Bitmap bitmapIn, int alpha)
        {
            // Keeps B, G and R and replaces every pixel's alpha with the given value. The int is
            // cast to byte unchecked, so only its low 8 bits are kept (256 becomes 0).
            Bitmap bmp = bitmapIn;
            if (bitmapIn.PixelFormat != System.Drawing.Imaging.PixelFormat.Format32bppArgb)
                bmp = (Bitmap)ConvertImageToFormat32bppArgb(bitmapIn);

            int width = bmp.Width;
            int height = bmp.Height;

            BitmapData bmpData = bmp.LockBits(new System.Drawing.Rectangle(0, 0, width, height),
                ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            Bitmap retBitmap = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            BitmapData retBitmapData = retBitmap.LockBits(new System.Drawing.Rectangle(0, 0, width, height),
                ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            unsafe
            {
                byte* ptrFirstPixel = (byte*)bmpData.Scan0;
                byte* ptrFirstPixelRet = (byte*)retBitmapData.Scan0;
                int nLineStride = bmpData.Stride;
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        int nOffset = y * nLineStride + x * 4;
                        var blue = ptrFirstPixel[nOffset];
                        var green = ptrFirstPixel[nOffset + 1];
                        var red = ptrFirstPixel[nOffset + 2];
                        ptrFirstPixelRet[nOffset] = blue;
                        ptrFirstPixelRet[nOffset + 1] = green;
                        ptrFirstPixelRet[nOffset + 2] = red;
                        ptrFirstPixelRet[nOffset + 3] = (byte)alpha;
                    }
                }
            }
            bmp.UnlockBits(bmpData);
            retBitmap.UnlockBits(retBitmapData);
            return retBitmap;
        }

        /// <summary>
        /// Gets Wpf Colors from Pixels from a Bitmap.
        /// </summary>
        /// <param name="bitmapIn"></param>
        /// <returns></returns>
        public static Color[][] GetPixelWpfColors(Bitmap bitmapIn)
        {
            if (bitmapIn == null)
                return null;

            Bitmap bmp = bitmapIn;
            if (bitmapIn.PixelFormat != System.Drawing.Imaging.PixelFormat.Format32bppArgb)
                bmp = (Bitmap)ConvertImageToFormat32bppArgb(bitmapIn);

            int width = bmp.Width;
            int height = bmp.Height;

            BitmapData bmpData = bmp.LockBits(new System.Drawing.Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            // Jagged result indexed [x][y], one inner array per column.
            Color[][] wpfColors = new Color[width][];
            for (int i = 0; i < width; i++)
                wpfColors[i] = new Color[height];

            unsafe
            {
                byte* ptrFirstPixel = (byte*)bmpData.Scan0;
                int nLineStride = bmpData.Stride;
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        byte blue = ptrFirstPixel[y * nLineStride + x * 4];
                        byte green = ptrFirstPixel[y * nLineStride + x * 4 + 1];
                        byte red = ptrFirstPixel[y * nLineStride + x * 4 + 2];
                        byte alpha = ptrFirstPixel[y * nLineStride + x * 4 + 3];
                        wpfColors[x][y] = Color.FromArgb(alpha, red, green, blue);
                    }
                }
            }
            bmp.UnlockBits(bmpData);
            return wpfColors;
        }

        public static Bitmap BitmapSegmentFromBitmap(Bitmap bitmapIn, int firstColumnIndex, int segmentWidth, int firstRowIndex, int segmentHeight)
        {
            if (bitmapIn == null)
                return null;

            Bitmap bmp = bitmapIn;
            if (bitmapIn.PixelFormat != System.Drawing.Imaging.PixelFormat.Format32bppArgb)
                bmp = (Bitmap)ConvertImageToFormat32bppArgb(bitmapIn);

            int width = bmp.Width;
            int height = bmp.Height;
            if (width < 1 || height < 1)
                return null;
            // The segment is shortened so it stops at the right and bottom image edges. Example:
            // width 100, first column 90 and segment width 20 give 10.
            if (firstColumnIndex + segmentWidth > width)
                segmentWidth = width - firstColumnIndex;
            if (firstRowIndex + segmentHeight > height)
                segmentHeight = height - firstRowIndex;

            Bitmap retBitmap = new Bitmap(segmentWidth, segmentHeight, bmp.PixelFormat);

            BitmapData bmpData = bmp.LockBits(new System.Drawing.Rectangle(0, 0, width, height),
            ImageLockMode.ReadOnly, bmp.PixelFormat);

            BitmapData retBitmapData = retBitmap.LockBits(new System.Drawing.Rectangle(0, 0, segmentWidth, segmentHeight),
                ImageLockMode.WriteOnly, retBitmap.PixelFormat);

            unsafe
            {
                byte* ptrFirstPixel = (byte*)bmpData.Scan0;
                byte* ptrFirstPixelRet = (byte*)retBitmapData.Scan0;
                var stride = bmpData.Stride;
                var bytesPerPix = stride / width;
                var targetStride = segmentWidth * bytesPerPix;
                for (int y = firstRowIndex; y < firstRowIndex + segmentHeight; y++)
                {
                    for (int x = firstColumnIndex; x < firstColumnIndex + segmentWidth; x++)
                    {
                        var offsetY = y - firstRowIndex;
                        var offsetX = x - firstColumnIndex;
                        (*(int*)&ptrFirstPixelRet[offsetY * targetStride + offsetX * 4]) = (int)(*(uint*)&ptrFirstPixel[y * stride + x * 4]);
                    }
                }
            }
            bmp.UnlockBits(bmpData);
            retBitmap.UnlockBits(retBitmapData);
            return retBitmap;
        }

        /// <summary>
        /// Helper method for retrieving all controls/subcontrols from the specified parent control.
        /// </summary>
        /// <param name="control">Parent control</param>
        /// <param name="getSubControls">Specifies if sub controls shall also been retrieved.</param>
        /// <returns></returns>
        public static List<System.Windows.Forms.Control> GetAllControls(System.Windows.Forms.Control control, bool getSubControls)
        {
            // Order is depth-first: each child is followed immediately by all of its descendants.
            List<System.Windows.Forms.Control> foundControls = new List<System.Windows.Forms.Control>();
            foreach (System.Windows.Forms.Control childControl in control.Controls)
            {
                foundControls.Add(childControl);
                if (getSubControls)
                {
                    List<System.Windows.Forms.Control> foundSubControls = GetAllControls(childControl, getSubControls);
                    foundControls.AddRange(foundSubControls);
                }
            }
            return foundControls;
        }

        /// <summary>
        /// Tiles the images into one BGRA buffer with a 1-pixel border around each tile, in the
        /// same layout as CreateMap. With dispose set, the caller's array entries are set to null
        /// as they are consumed.
        /// </summary>
        internal static IBaseProvider CreateMapForBaseProvider(IBaseProvider[] imageList, bool dispose = true)
        {
            if (imageList != null && imageList.Length > 0)
            {
                // pixel format bgra, 4 bytes per pixel
                ElvaRo.RenderingDefinitions.SizeFloat size = imageList[0].GetSize();
                int widthOriginal = (int)size.Width;
                int heightOriginal = (int)size.Height;
                int colorImagesInRow = (int)Math.Ceiling(Math.Sqrt(imageList.Length));
                int widthWithMask = (widthOriginal + 2) * colorImagesInRow;
                int heightWithMask = (heightOriginal + 2) * colorImagesInRow;

                byte[] source = new byte[heightWithMask * widthWithMask * 4];

                // Each iteration copies into its own tile region of source, so the iterations do
                // not write the same bytes.
                Parallel.For(0, imageList.Length, imageNum =>
                {
                    byte[] imageData = imageList[imageNum].GetData(false);
                    AddImageToComplexImage(imageNum, colorImagesInRow, widthOriginal, heightOriginal, imageData, source);
                    if (dispose)
                        imageList[imageNum] = null;
                });

                // Stride is the full map width times 4 bytes.
                return new SimpleProvider(source, new ElvaRo.RenderingDefinitions.SizeFloat(widthWithMask, heightWithMask), widthWithMask * 4);
            }
            return null;
        }

        /// <summary>
        ///  Rotate 3D-coordinate about origin of global coordinate system.
        ///  Angles must be given in degrees [deg].
        /// </summary>
        /// <param name="point"></param>
        /// <param name="angleAboutXAxis"></param>
        /// <param name="angleAboutYAxis"></param>
        /// <param name="angleAboutZAxis"></param>
        /// <returns></returns>
        public static PointDouble3D Rotate3DCoordinate(PointDouble3D point, double angleAboutXAxis, double angleAboutYAxis, double angleAboutZAxis)
        {
            // Degrees are converted to radians and passed as yaw = Y, pitch = X, roll = Z. The
            // math is done in float, so precision drops to about 7 digits.
            var vector = new SharpDX.Vector3((float)point.X, (float)point.Y, (float)point.Z);
            var rotation = SharpDX.Matrix.RotationYawPitchRoll((float)(Math.PI * angleAboutYAxis / 180.0),
                (float)(Math.PI * angleAboutXAxis / 180.0),
                (float)(Math.PI * angleAboutZAxis / 180.0));

            var rotatedVector = SharpDX.Vector3.Transform(vector, rotation);
            return new PointDouble3D(rotatedVector.X, rotatedVector.Y, rotatedVector.Z);
        }


        /// <summary>
        /// Round value to nearest positive or negative interval. (e.g. 0.7 to 0.5, -0.8 to -1.0)
        /// </summary>
        /// <param name="value"></param>
        /// <param name="interval"></param>
        /// <returns></returns>
        public static double RoundToNearestInterval(double value, double interval)
        {
            // vv is the multiple of interval at or below value. 0.7 with interval 0.5 gives
            // candidates 0.5 and 1.0 and returns 0.5. A tie picks the upper candidate.
            double vv = Math.Floor(value / interval) * interval;
            double vv2 = vv + interval;
            return value - vv < vv2 - value ? vv : vv2;
        }

        /// <summary>
        /// Picks the nearer of the two neighbouring powers by linear distance, not log distance.
        /// Example: 30 in base 10 lies between 10 and 100, 20 &lt; 70, so the result is 10.
        /// </summary>
        internal static double RoundToNearestLog(double d, double baseee)
        {
            double log = Math.Log(d, baseee);
            double v1 = Math.Pow(baseee, (int)Math.Floor(log));
            double v2 = Math.Pow(baseee, (int)Math.Ceiling(log));

            return d - v1 < v2 - d ? v1 : v2;
        }

        /// <summary>
        /// Convert Ticks to Seconds.
        /// </summary>
        /// <param name="ticks"></param>
        /// <returns></returns>
        public static double ConvertTicksToSeconds(long ticks)
        {
            // One tick is 100 ns, so 10,000,000 ticks make a second.
            double dSeconds = ticks / 10000000.0;
            return Convert.ToDouble(dSeconds.ToString());
        }

        /// <summary>
        /// Calculate Gradient Color in between given two colors by given position percents.
        /// </summary>
        /// <param name="colorFrom"></param>
        /// <param name="colorTo"></param>
        /// <param name="positionPercents"></param>
        /// <returns></returns>
        public static Color CalcGradient(Color colorFrom, Color colorTo, double positionPercents)
        {
            // Percentages are clamped: 0 or less returns the start colour, 100 or more returns the
            // end colour.
            if (positionPercents <= 0)
                return colorFrom;
            else if (positionPercents >= 100)
                return colorTo;

            // Each channel moves linearly and truncates toward zero. Example: R from 0 to 255 at
            // 50 % gives 127.
            Color ret = Color.FromArgb(
                (byte)(colorFrom.A + (int)(positionPercents * (colorTo.A - colorFrom.A) / 100.0)),
                (byte)(colorFrom.R + (int)(positionPercents * (colorTo.R - colorFrom.R) / 100.0)),
                (byte)(colorFrom.G + (int)(positionPercents * (colorTo.G - colorFrom.G) / 100.0)),
                (byte)(colorFrom.B + (int)(positionPercents * (colorTo.B - colorFrom.B) / 100.0))
                );
            return ret;
        }

        /// <summary>
        /// Same blend on packed ARGB ints. Example: 0xFF000000 to 0xFFFFFFFF at 50 % gives
        /// 0xFF7F7F7F.
        /// </summary>
        internal static int CalcGradientUInt32(int colorFrom32int, int colorTo32, double positionPercents)
        {
            if (positionPercents <= 0)
                return colorFrom32int;
            else if (positionPercents >= 100)
                return colorTo32;

            float fracPercents = (float)positionPercents / 100.0f;
            int intColor = colorFrom32int;
            uint ucColorFrom = (uint)colorTo32;
            // Alpha is masked as uint so the sign bit of a packed int does not make the shifted
            // value negative.
            int colorFromA = (int)(((uint)intColor & 0xFF000000) >> 24);
            int colorFromR = (intColor & 0x00FF0000) >> 16;
            int colorFromG = (intColor & 0x0000FF00) >> 8;
            int colorFromB = (intColor & 0x000000FF);

            int colorToA = (int)((ucColorFrom & 0xFF000000) >> 24);
            int colorToR = (((int)ucColorFrom) & 0x00FF0000) >> 16;
            int colorToG = (((int)ucColorFrom) & 0x0000FF00) >> 8;
            int colorToB = (((int)ucColorFrom) & 0x000000FF);

            int A = colorFromA + (int)(fracPercents * (colorToA - colorFromA));
            uint R = (uint)(colorFromR + (int)(fracPercents * (colorToR - colorFromR)));
            uint G = (uint)(colorFromG + (int)(fracPercents * (colorToG - colorFromG)));
            uint B = (uint)(colorFromB + (int)(fracPercents * (colorToB - colorFromB)));


            int ret = (int)((A << 24) | (int)(R << 16) | (int)(G << 8) | (int)B);
            return ret;
        }

        /// <summary>
        /// Calculates area in square-pixels of a given polygon.
        /// </summary>
        /// <param name="points"></param>
        /// <returns></returns>
        public static double CalcPolygonArea(PointDouble2D[] points)
        {
            // Shoelace formula. The result is signed, positive for counter-clockwise order with Y
            // up. Example: the unit square (0,0), (1,0), (1,1), (0,1) gives 1.
            int N = points.Length;
            double a = 0.0;
            for (int p = N - 1, q = 0; q < N; p = q++)
            {
                a += points[p].X * points[q].Y - points[q].X * points[p].Y;
            }
            return a * 0.5;
        }

        /// <summary>
        /// Get polygon center of gravity from given points.
        /// </summary>
        /// <param name="points"></param>
        /// <returns></returns>
        public static PointDouble2D CalcPolygonCenterOfGravity(PointDouble2D[] points)
        {
            int points_number = points.Length;
            PointDouble2D center = new PointDouble2D(0, 0);
            double temp = 0;
            double re = 0;
            double im = 0;
            double cross = 0;
            // The edge from the last point back to the first is only included when the last point
            // repeats the first.
            for (int i = 0; i < points_number - 1; i++)
            {
                cross = points[i].X * points[i + 1].Y - points[i + 1].X * points[i].Y;
                temp += cross;
                re += (points[i].X + points[i + 1].X) * cross;
                im += (points[i].Y + points[i + 1].Y) * cross;
            }

            double area = temp / 2;
            // A zero-area polygon, including fewer than three distinct points, returns (0, 0).
            if (area != 0)
            {
                center.X = re / area / 6;
                center.Y = im / area / 6;
            }
            return center;
        }

        /// <summary>
        /// Area in square pixels of a polygon (PolygonSeries' triangulation tests its sign). Overload of the one
        /// above on the engine points PolygonSeries holds.
        /// </summary>
        internal static double CalcPolygonArea(ElvaRo.RenderingDefinitions.PointFloat[] points)
        {
            // Shoelace formula. The result is signed, positive for counter-clockwise order with Y
            // up. Example: the unit square (0,0), (1,0), (1,1), (0,1) gives 1.
            int N = points.Length;
            double a = 0.0;
            for (int p = N - 1, q = 0; q < N; p = q++)
            {
                a += points[p].X * points[q].Y - points[q].X * points[p].Y;
            }
            return a * 0.5;
        }

        /// <summary>
        /// Barycentric weights of a point in the grid cell (x0..x1, y0..y1) with screen corners A, B, C, D, and the
        /// node indices of the triangle that holds it (-1 when neither does).
        /// </summary>
        internal static void CalculateBarycentricCoordinates(int x0, int y0, int x1, int y1, float cornerAX, float cornerAY, float cornerBX, float cornerBY, float cornerCX, float cornerCY, float cornerDX, float cornerDY, float px, float py, out double weight0, out double weight1, out double weight2, out int nind0, out int nind1, out int nind2, out int nind3, out int nind4, out int nind5)
        {
            // The quad ABCD is split into triangles ABC and ADC. A point inside has all three
            // barycentric weights ≥ 0. A point in neither triangle gets −1 indices. A
            // degenerate triangle makes det 0.
            double det = (cornerBY - cornerAY) * (cornerCX - cornerAX) + (cornerAX - cornerBX) * (cornerCY - cornerAY);

            weight0 = ((cornerBY - cornerAY) * (px - cornerAX) + (cornerAX - cornerBX) * (py - cornerAY)) / det;
            weight1 = ((cornerAY - cornerCY) * (px - cornerAX) + (cornerCX - cornerAX) * (py - cornerAY)) / det;

            weight2 = 1 - weight0 - weight1;

            if (0 <= weight0 && 0 <= weight1 && 0 <= weight2)
            {
                nind0 = x1;
                nind3 = y0;
                nind1 = x0;
                nind4 = y0;
                nind2 = x0;
                nind5 = y1;
                return;
            }

            det = (cornerAY - cornerDY) * (cornerCX - cornerDX) + (cornerDX - cornerAX) * (cornerCY - cornerDY);
            weight0 = ((cornerAY - cornerDY) * (px - cornerDX) + (cornerDX - cornerAX) * (py - cornerDY)) / det;
            weight1 = ((cornerDY - cornerCY) * (px - cornerDX) + (cornerCX - cornerDX) * (py - cornerDY)) / det;
            weight2 = 1 - weight0 - weight1;

            if (0 <= weight0 && 0 <= weight1 && 0 <= weight2)
            {
                nind0 = x1;
                nind3 = y0;
                nind1 = x0;
                nind4 = y1;
                nind2 = x1;
                nind5 = y1;
                return;
            }
            nind0 = -1;
            nind3 = -1;
            nind1 = -1;
            nind4 = -1;
            nind2 = -1;
            nind5 = -1;
        }

        /// <summary>
        /// Deletes a file if it exists; a failing delete is ignored.
        /// </summary>
        internal static void DeleteFile(string fileName)
        {
            if (File.Exists(fileName))
            {
                try
                {
                    File.Delete(fileName);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Polygon center of gravity (PolygonSeries passes its coordinates with the first point repeated
        /// at the end). Engine-point overload.
        /// </summary>
        internal static ElvaRo.RenderingDefinitions.PointFloat CalcPolygonCenterOfGravity(ElvaRo.RenderingDefinitions.PointFloat[] points)
        {
            int points_number = points.Length;
            ElvaRo.RenderingDefinitions.PointFloat center = new ElvaRo.RenderingDefinitions.PointFloat(0, 0);
            double temp = 0;
            double re = 0;
            double im = 0;
            double cross = 0;
            // The edge from the last point back to the first is only included when the last point
            // repeats the first.
            for (int i = 0; i < points_number - 1; i++)
            {
                cross = (double)points[i].X * points[i + 1].Y - (double)points[i + 1].X * points[i].Y;
                temp += cross;
                re += ((double)points[i].X + points[i + 1].X) * cross;
                im += ((double)points[i].Y + points[i + 1].Y) * cross;
            }

            double area = temp / 2;
            // A zero-area polygon, including fewer than three distinct points, returns (0, 0).
            if (area != 0)
            {
                center.X = (float)(re / area / 6);
                center.Y = (float)(im / area / 6);
            }
            return center;
        }

        /// <summary>See also "intensity heatmap"</summary>
        public static int[] ConvertDataToColorsByFixedIntervalPalette(double[] dataValues, double[] paletteStepValues, Color[] paletteStepColors)
        {
            if (paletteStepColors == null || paletteStepValues == null || dataValues == null)
                return null;
            int COnLength = dataValues.Length;
            int paletteStepsCount = paletteStepColors.Length;
            // Step values are assumed evenly spaced. Only the first and last are read, and at
            // least two colours are needed. Example: values 0 to 30 with 4 colours give a step of
            // 10.
            double paletteStep = (paletteStepValues[paletteStepsCount - 1] - paletteStepValues[0]) / (paletteStepsCount - 1);
            int[] paletteStepsAlsoNeededColors = new int[paletteStepsCount];
            // converting System.Windows.Media.Color to BGRA integer
            for (int i = 0; i < paletteStepsCount; i++)
            {
                paletteStepsAlsoNeededColors[i] = paletteStepColors[i].ToArgb();
            }
            int colorBlack = paletteStepsAlsoNeededColors[0];
            int colorWhite = paletteStepsAlsoNeededColors[paletteStepsCount - 1];
            double valueSmallest = paletteStepValues[0];
            double valueBiggest = paletteStepValues[paletteStepsCount - 1];
            int[] colorBitmapAlsoNeededIntegers = new int[COnLength];
            // colors computing
            for (int i = 0; i < COnLength; i++)
            {
                double val = dataValues[i];
                if (val <= valueSmallest)
                {
                    colorBitmapAlsoNeededIntegers[i] = colorBlack;
                }
                else if (val >= valueBiggest)
                {
                    colorBitmapAlsoNeededIntegers[i] = colorWhite;
                }
                else
                {
                    var val2 = val - valueSmallest;
                    // Example: step 10 and value 17 give interval 1 and a blend of 0.7 toward
                    // colour 2.
                    int intervalNum = (int)(val2 / paletteStep);
                    float deltaLeft = (float)(val2 % paletteStep / paletteStep);
                    uint leftColor = (uint)paletteStepsAlsoNeededColors[intervalNum];
                    int rightColor = paletteStepsAlsoNeededColors[intervalNum + 1];
                    // Channels are blended at their packed bit positions without shifting, and the
                    // final masks trim carry into neighbouring channels.
                    int leftA = (int)leftColor & unchecked((int)0xFF000000);
                    int leftR = (int)leftColor & 0x00FF0000;
                    int leftG = (int)leftColor & 0x0000FF00;
                    int leftB = (int)leftColor & 0x000000FF;

                    int deltaA = ((int)(rightColor & 0xFF000000)) - leftA;
                    int deltaR = ((int)(rightColor & 0x00FF0000)) - leftR;
                    int deltaG = ((int)(rightColor & 0x0000FF00)) - leftG;
                    int deltaB = ((int)(rightColor & 0x000000FF)) - leftB;
                    uint a = (uint)(leftA + (int)(deltaLeft * deltaA));
                    uint r = (uint)(leftR + (int)(deltaLeft * deltaR));
                    uint g = (uint)(leftG + (int)(deltaLeft * deltaG));
                    uint b = (uint)(leftB + (int)(deltaLeft * deltaB));
                    colorBitmapAlsoNeededIntegers[i] = (int)(a & 0xFF000000 | r & 0x00FF0000 | g & 0x0000FF00 | b & 0x000000FF);
                }
            }
            return colorBitmapAlsoNeededIntegers;
        }

        /// <summary>Gets values of Intensity Gid points.</summary>
        /// <param name="data">Intensity Grid data</param>
        /// <returns>Intensity Grid values</returns>
        public static double[][] ExtractValues(IntensityPoint[,] data)
        {
            if (data == null)                   // checking if array exists
                return null;
            int width = data.GetLength(0);      // getting width of array
            int height = data.GetLength(1);     // getting height of array
            // Either dimension being zero yields null, not an empty array.
            if (width == 0 || height == 0)      // if array sides are equal to zero, returning null
                return null;
            double[][] values = new double[width][];
            for (int i = 0; i < width; i++)
            {
                values[i] = new double[height];
            }
            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    values[i][j] = data[i, j].Value;
                }
            }
            return values;
        }

        /// <summary>
        /// Converts double array of values to IntesityPoint array.
        /// </summary>
        /// <param name="values">Intensity Grid values</param>
        /// <returns>Intensity Grid data</returns>
        public static IntensityPoint[,] IntensityValuesToIntensityGridPoints(double[][] values)
        {
            if (values == null)                      // checking if array exists
                return null;
            // Row length is taken from the first row, and every row is assumed at least that long.
            int COnLength = values.GetLength(0);    // getting length of array
            if (COnLength == 0)                      // if array length is equal to zero, returning null
                return null;
            if (values[0] == null)                  // checking if array exists
                return null;
            int CLength = values[0].Length;         // getting length of array
            IntensityPoint[,] data = new IntensityPoint[COnLength, CLength];

            for (int i = 0; i < COnLength; i++)
            {
                for (int j = 0; j < CLength; j++)
                {
                    data[i, j].Value = values[i][j];
                }
            }
            return data;
        }

        /// <summary>
        /// Creates an interpolated matrix with bilinear interpolation method.
        /// </summary>
        /// <param name="sourceArray">The source matrix</param>
        /// <param name="factorX">The intensity grid width divider. Defines the dimensions of the target matrix.</param>
        /// <param name="factorY">The intensity grid height divider. Defines the dimensions of the target matrix</param>
        /// <returns>Intensity Grid values</returns>
        public static double[][] InterpolateBilinear(double[][] sourceArray, int factorX, int factorY)
        {
            if (sourceArray == null)                    // checking if array exists
                return null;
            // Factors below 1 are raised to 1, so the output is never smaller than the input.
            if (factorX < 1)// factors must be positive integers
                factorX = 1;
            if (factorY < 1)
                factorY = 1;
            int widthOriginal = sourceArray.GetLength(0);   // getting width of original array
            if (widthOriginal == 0)                         // if width is zero, returning null
                return null;
            if (sourceArray[0] == null)                     // checking if array exists
                return null;
            int heightOriginal = sourceArray[0].Length;     // getting height of original array
            double valueDistWidth = 1;
            double valueDistHeight = 1;
            double multX = valueDistWidth / factorX;
            double multY = valueDistHeight / factorY;
            // The original points are kept and factor - 1 points are inserted between neighbours.
            // Example: 3 points with factor 4 give 9.
            int newWidth = (widthOriginal - 1) * factorX + 1;
            int newHeight = (heightOriginal - 1) * factorY + 1;
            double[][] ret = new double[newWidth][];
            for (int i = 0; i < newWidth; i++)
            {
                ret[i] = new double[newHeight];
            }
            for (int v1 = 0; v1 < newWidth; v1++)
            {
                int x1 = v1 / factorX;
                int x2 = Math.Min(x1 + 1, widthOriginal - 1);
                // Fraction of the way from x1 to x2, in steps of 1/factor. Example: factor 4 and
                // v1 = 6 give x1 = 1 and 0.5.
                double fractalX = (v1 % factorX) * multX;
                for (int v2 = 0; v2 < newHeight; v2++)
                {
                    int y1 = v2 / factorY;
                    int y2 = Math.Min(y1 + 1, heightOriginal - 1);
                    double fractalY = (v2 % factorY) * multY;
                    double dataValue = PerformBilinearInterpolation(fractalX, fractalY,
                        sourceArray[x1][y1],
                        sourceArray[x2][y1],
                        sourceArray[x1][y2],
                        sourceArray[x2][y2]);
                    ret[v1][v2] = dataValue;
                }
            }
            return ret;
        }

        private static double PerformBilinearInterpolation(double x, double y, double x1, double x2, double y1, double y2, double z11, double z12, double z21, double z22)
        {
            // General form over arbitrary corner coordinates. Equal x1 and x2, or equal y1 and y2,
            // divide by zero.
            double w = (y2 - y) / (y2 - y1) * ((x2 - x) / (x2 - x1) * z11 + (x - x1) / (x2 - x1) * z21);
            double e = (y - y1) / (y2 - y1) * ((x2 - x) / (x2 - x1) * z12 + (x - x1) / (x2 - x1) * z22);
            return w + e;
        }

        private static double PerformBilinearInterpolation(double x, double y, double z11, double z12, double z21, double z22)
        {
            // Unit-square form: x and y run from 0 to 1 between the corner values.
            return (1 - y) * ((1 - x) * z11 + x * z21) + y * ((1 - x) * z12 + x * z22);
        }

        /// <summary>
        /// Solves coordinate result between two points according to the given distance from point 1.
        /// </summary>
        /// <param name="point1"></param>
        /// <param name="point2"></param>
        /// <param name="distanceFromP1"></param>
        /// <param name="result"></param>
        /// <returns>True if calculation was probable.</returns>
        public static bool SolvePointBetweenPoints(PointFloat point1, PointFloat point2, float distanceFromP1, out PointFloat result)
        {
            result = new PointFloat();

            // The distance is not clamped, so values beyond the segment extrapolate past p2 or
            // behind p1. Example: (0,0) to (10,0) at distance 3 gives (3,0).
            float wholeDistance = (float)Math.Sqrt((point1.X - point2.X) * (point1.X - point2.X) + (point1.Y - point2.Y) * (point1.Y - point2.Y));
            // Coincident points have no direction, so the method reports failure with a default
            // result.
            if (wholeDistance == 0)
                return false;
            float distanceDifference = wholeDistance - distanceFromP1;

            result.X = (distanceDifference * point1.X + distanceFromP1 * point2.X) / wholeDistance;
            result.Y = (distanceDifference * point1.Y + distanceFromP1 * point2.Y) / wholeDistance;

            return true;
        }

        internal static bool SolvePointBetweenPoints(ElvaRo.RenderingDefinitions.PointFloat point1, ElvaRo.RenderingDefinitions.PointFloat point2, float distanceFromP1, out ElvaRo.RenderingDefinitions.PointFloat result)
        {
            result = new ElvaRo.RenderingDefinitions.PointFloat();

            float wholeDistance = (float)Math.Sqrt((point1.X - point2.X) * (point1.X - point2.X) + (point1.Y - point2.Y) * (point1.Y - point2.Y));
            if (wholeDistance == 0)
                return false;
            float distanceDifference = wholeDistance - distanceFromP1;

            result.X = (distanceDifference * point1.X + distanceFromP1 * point2.X) / wholeDistance;
            result.Y = (distanceDifference * point1.Y + distanceFromP1 * point2.Y) / wholeDistance;

            return true;
        }

        internal static ElvaRo.RenderingDefinitions.PointFloat SolvePointBetweenPointsSimple(ElvaRo.RenderingDefinitions.PointFloat p1, ElvaRo.RenderingDefinitions.PointFloat p2, float fract)
        {
            // fract is clamped to [0,1]: 0 gives p1 and 1 gives p2.
            if (fract < 0)
                fract = 0;
            else if (fract > 1)
                fract = 1;
            ElvaRo.RenderingDefinitions.PointFloat p;
            p.X = ((1 - fract) * p1.X + fract * p2.X);
            p.Y = ((1 - fract) * p1.Y + fract * p2.Y);
            return p;
        }


        /// <summary>
        /// Solves coordinate result between two points according to the given distance from point 1.
        /// </summary>
        /// <param name="point1"></param>
        /// <param name="point2"></param>
        /// <param name="fPointPositionFromP1"> Value between [0,1]: How far the solved result is from P1 normalized between two points: 0 is at P1, 1 is at P2 and 0.5 is the point at middle.</param>
        /// <returns></returns>
        public static PointFloatXYZ SolvePointBetweenPoints(PointFloatXYZ point1, PointFloatXYZ point2, float fPointPositionFromP1)
        {
            PointFloatXYZ pointRet = new PointFloatXYZ();
            if (fPointPositionFromP1 < 0)
                fPointPositionFromP1 = 0;
            else if (fPointPositionFromP1 > 1)
                fPointPositionFromP1 = 1;

            pointRet.X = ((1 - fPointPositionFromP1) * point1.X + fPointPositionFromP1 * point2.X);
            pointRet.Y = ((1 - fPointPositionFromP1) * point1.Y + fPointPositionFromP1 * point2.Y);
            pointRet.Z = ((1 - fPointPositionFromP1) * point1.Z + fPointPositionFromP1 * point2.Z);

            return pointRet;
        }

        internal static void SeparatorCSV_GetValuesForSeries(SeparatorCSV separatorCSV, out char separatorCellLocal, out char separatorCellAnotherType)
        {
            separatorCellLocal = ',';
            separatorCellAnotherType = '.';

            // Semicolon cells pair with a comma decimal and comma cells with a point, so the two
            // never clash. Auto follows the current culture's decimal separator.
            if (separatorCSV == SeparatorCSV.Semicolon)
            {
                separatorCellLocal = ';';
                separatorCellAnotherType = ',';
                return;
            }
            else if (separatorCSV == SeparatorCSV.Comma)
            {
                separatorCellLocal = ',';
                separatorCellAnotherType = '.';
                return;
            }
            else
            {
                if (separatorCSV == SeparatorCSV.Auto)
                {
                    string separator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                    if (separator.Length >= 0 && separator[0] == ',')
                    {
                        separatorCellLocal = ';';
                        separatorCellAnotherType = ',';
                    }
                }
            }
        }

        internal static string DoubleValueToLineCSV(double value, char separatorLocal)
        {
            // Invariant formatting always uses '.', which is then swapped for the chosen decimal
            // character. Example: 1.5 with ',' gives "1,5".
            string str = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
            str = str.Replace(',', separatorLocal);
            str = str.Replace('.', separatorLocal);

            return str;
        }
        internal static string FloatValueToLineCSV(float value, char separatorLocal)
        {
            string str = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
            str = str.Replace(',', separatorLocal);
            str = str.Replace('.', separatorLocal);

            return str;
        }

        internal static bool TextToDoubleNumber(string strText, char separatorCellLocal, out double outputDouble)
        {
            // replace .. with just one and both commas with selected type
            strText = strText.Replace(',', separatorCellLocal);
            strText = strText.Replace('.', separatorCellLocal);
            strText = strText.Replace(separatorCellLocal, '.');
            outputDouble = double.NaN;
            try
            {
                // TryParse does not throw on bad text. It sets the output to 0, so the method
                // sets NaN and returns false.
                if (!double.TryParse(strText,
                        System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowDecimalPoint
        , System.Globalization.CultureInfo.InvariantCulture, out outputDouble))
                {
                    outputDouble = double.NaN;
                    return false;
                }
            }
            catch
            {
                return false;
            }

            return true;
        }
        internal static bool TextToFloatNumber(string strText, char separatorCellLocal, out float outputFloat)
        {
            // replace .. with just one and both commas with selected type
            strText = strText.Replace(',', separatorCellLocal);
            strText = strText.Replace('.', separatorCellLocal);
            strText = strText.Replace(separatorCellLocal, '.');
            outputFloat = float.NaN;
            try
            {
                if (!float.TryParse(strText,
                        System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowDecimalPoint
        , System.Globalization.CultureInfo.InvariantCulture, out outputFloat))
                {
                    outputFloat = float.NaN;
                    return false;
                }
            }
            catch
            {
                return false;
            }

            return true;
        }
        internal static double TextToDoubleNumber(string strText, char separatorCellLocal)
        {
            // replace .. with just one and both commas with selected type
            strText = strText.Replace(',', separatorCellLocal);
            strText = strText.Replace('.', separatorCellLocal);
            strText = strText.Replace(separatorCellLocal, '.');
            double outputDouble = double.NaN;
            try
            {
                if (!double.TryParse(strText,
                        System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowDecimalPoint
        , System.Globalization.CultureInfo.InvariantCulture, out outputDouble))
                    outputDouble = double.NaN;
            }
            catch
            {
            }

            return outputDouble;
        }

        /// <summary>
        /// Output follows the current culture's short date pattern.
        /// </summary>
        internal static string DateTimeToValueLine(DateTime dateTime)
        {
            // format like  in excel, only limited by current system settings...                
            return dateTime.ToShortDateString();
        }

        internal static string ColorToValueLine(Color color)
        {
            return (color.ToArgb()).ToString();
        }

        /// <summary>
        /// Detects, if running under Win64 application framework whether directly or in WOW64.
        /// </summary>
        /// <returns></returns>
        public static bool Is64BitProcess()
        {
            bool isWow64 = false;

            Process p = Process.GetCurrentProcess();
            bool retVal = false;
            // A WOW64 process is 32-bit code on a 64-bit OS, so it reports false.
            if (!IsWow64Process(p.Handle, ref isWow64))
            {
                return false;
            }
            if (isWow64)
            {
                retVal = false;
                return retVal;
            }

            StringBuilder sb = new StringBuilder(256);
            // A zero return means the OS has no WOW64 system directory, meaning a 32-bit OS.
            // Otherwise a non-WOW64 process on a 64-bit OS is 64-bit.
            if (GetSystemWow64Directory(sb, (uint)sb.Length) == 0)
            {
                retVal = false;
                return retVal;
            }
            retVal = true;

            return retVal;
        }

        #region Map Tools
        /// <summary>
        ///  Calculation will return exact measure in KILOMETERS.
        /// </summary>
        /// <param name="coord1"></param>
        /// <param name="coord2"></param>
        /// <returns></returns>
        public static double CalculateMapDistance(PointFloat coord1, PointFloat coord2)
        {
            return CalculateMapDistance(coord1.X, coord1.Y, coord2.X, coord2.Y);
        }

        /// <summary>
        /// Calculation will return exact measure in KILOMETERS.
        /// </summary>
        /// <param name="coord1">Coord in (x) longitude, (y) latitude form</param>
        /// <param name="coord2"></param>
        /// <returns></returns>
        public static double CalculateMapDistance(System.Drawing.PointF coord1, System.Drawing.PointF coord2)
        {
            return CalculateMapDistance(coord1.X, coord1.Y, coord2.X, coord2.Y);
        }

        /// <summary>
        ///  Calculation will return exact measure in KILOMETERS.
        /// </summary>
        /// <param name="coordinate1"></param>
        /// <param name="coordinate2"></param>
        /// <returns></returns>
        public static double CalculateMapDistance(MapCoordinate coordinate1, MapCoordinate coordinate2)
        {
            return CalculateMapDistance(coordinate1.Longitude, coordinate1.Latitude, coordinate2.Longitude, coordinate2.Latitude);
        }

        /// <summary>
        /// Calculation will return exact measure in KILOMETERS.
        /// </summary>
        /// <param name="longitude1"></param>
        /// <param name="latitude1"></param>
        /// <param name="longitude2"></param>
        /// <param name="latitude2"></param>
        /// <returns></returns>
        public static double CalculateMapDistance(double longitude1, double latitude1, double longitude2, double latitude2)
        {
            // Haversine great-circle distance on a sphere of radius 6371 km. Example: 1 degree of
            // longitude along the equator is about 111.19 km.
            longitude1 = Math.PI * longitude1 / 180;
            longitude2 = Math.PI * longitude2 / 180;
            latitude1 = Math.PI * latitude1 / 180;
            latitude2 = Math.PI * latitude2 / 180;

            var dLat = latitude2 - latitude1;
            var dLong = longitude2 - longitude1;
            var value1 = Math.Sin(dLat/2);
            var value2 = Math.Sin(dLong/2);
            var value3 = value1 * value1 + Math.Cos(latitude1)*Math.Cos(latitude2)*value2*value2;
            // Math.Min keeps rounding error from pushing the Asin argument above 1 for
            // near-antipodal points.
            return 2 * Math.Asin(Math.Min(1, Math.Sqrt(value3)))* 6371;
        }  

        /// <summary>
        /// Converts MapCoordinate (degrees) to 3D point on a sphere of given radius.
        /// </summary>
        /// <param name="mapCoordinate"></param>
        /// <param name="sphereRadius"></param>
        /// <returns></returns>
        public static PointDouble3D ConvertMapCoordTo3DPointOnSphere(MapCoordinate mapCoordinate, double sphereRadius)
        {
            // Y is the polar axis. Latitude 0, longitude 0 maps to (0, 0, -r), and longitude 90
            // east maps to (r, 0, 0).
            PointDouble3D point;
            point = new PointDouble3D();
            double lati = mapCoordinate.Latitude * Math.PI / 180;
            double longi = mapCoordinate.Longitude * Math.PI / 180;

            var theta = lati;
            point.Y = sphereRadius * Math.Sin(theta);

            var value1 = Math.Cos(theta) * sphereRadius;
            var phi = longi;
            point.X = value1 * Math.Sin(phi);
            point.Z = -value1 * Math.Cos(phi);
            return point;
        }
        /// <summary>
        /// Calculates sphere alpha and theta zoom angles from MapCoordinate.
        /// </summary>
        /// <param name="coordinate"></param>
        /// <param name="sphereRadius"></param>
        /// <param name="theta"></param>
        /// <param name="phi"></param>
        public static void CalculateMapCoordSphericalAngles(MapCoordinate coordinate, double sphereRadius, out double phi, out double theta)
        {
            var xyz = ConvertMapCoordTo3DPointOnSphere(coordinate, sphereRadius);
            phi = Math.Asin(xyz.Z / sphereRadius) * 180 / Math.PI;
            theta = -Math.Acos(xyz.X / Math.Sqrt(xyz.X * xyz.X + xyz.Y * xyz.Y)) * 180 / Math.PI;
        }
        private static MapCoordinate[] CalculateLatitudeCoords(MapCoordinate beginPoint, MapCoordinate endPoint, double angleStep, bool ignoreLatitudeRange)
        {
            double minLat = Math.Min(beginPoint.Latitude, endPoint.Latitude);
            double maxLat = Math.Max(beginPoint.Latitude, endPoint.Latitude);
            double longitude = beginPoint.Longitude;
            if (ignoreLatitudeRange)
            {
                minLat = -180;
                maxLat = 180;
            }

            var coords = new List<MapCoordinate>();
            // The loop runs one step past maxLat and clamps, so the last point is exactly maxLat.
            // Example: 10 to 25 with step 10 gives 10, 20, 25.
            for (double lat = minLat; lat < maxLat + angleStep; lat += angleStep)
            {
                // final point should be maxLat
                double currentLat = lat;
                if (currentLat > maxLat)
                    currentLat = maxLat;
                coords.Add(new MapCoordinate(currentLat, longitude));
            }
            return coords.ToArray();
        }

        /// <summary>
        /// Get all full great circle <see cref="MapCoordinate"/> breakpoints. Suppose we have two beginpoints with different latitudes that lies on parallel (ortodrome) course anyway
        /// </summary>
        /// <param name="beginPoint"><see cref="MapCoordinate"/> of the begin point</param>
        /// <param name="endPoint"><see cref="MapCoordinate"/> of the end point</param>
        /// <param name="angleStep">Route regeherated every angleStep. Depends on the beginPoint longitude and endPoint longitude</param>
        /// <returns></returns>
        public static MapCoordinate[] CalculateSphereFullGreatCircleCoords(MapCoordinate beginPoint, MapCoordinate endPoint, double angleStep)
        {
            // Equal longitudes mean the route is a meridian, so only latitude varies. The full
            // circle ignores the endpoints' latitude span.
            if (beginPoint.Longitude == endPoint.Longitude)
            {
                return CalculateLatitudeCoords(beginPoint, endPoint, angleStep, true);
            }
            else
            {
                double aa, bb, maxLong;
                if (!CalcCommonCircularRouteData(beginPoint, endPoint,
                    out aa, out bb, out maxLong))
                { return null; }

                var coords = CalcFullRouteFromBeginPoint(-180, 180, angleStep, aa, bb);
                return coords;
            }
        }

        /// <summary>
        /// Produces the ascending-node longitude (aa) and tan of the inclination (bb) of the great
        /// circle through both points. Latitude along it is then atan(bb * sin(lon - aa)).
        /// </summary>
        private static bool CalcCommonCircularRouteData(MapCoordinate beginPoint, MapCoordinate endPoint,
            out double aa, out double bb, out double maximalLong)
        {
            var lat1 = beginPoint.Latitude;
            var long1 = beginPoint.Longitude;
            var lat2 = endPoint.Latitude;
            var long2 = endPoint.Longitude;

            aa = 0; bb = 0; maximalLong = 0;
            // Identical points, and antipodal points (omega of 180 degrees), do not define a
            // unique circle, so both return false.
            if (lat1 == lat2 && long1 == long2)
            {
                return false;
            }

            // longitudinal difference between longitudes given on west and east
            double longDelta = long2 - long1;
            // The longitude difference is taken the short way around. Example: 170 to -170 gives
            // -340, which becomes +20.
            double sig = 0.0 - longDelta / Math.Abs(longDelta);
            if (Math.Abs(longDelta) > 180)
                longDelta = (360 - Math.Abs(longDelta)) * sig;

            // convert degree latitudes and longitudes to radians
            double alfa1 = lat1 * Math.PI / 180;
            double beta1 = long1 * Math.PI / 180;
            double alfa2 = lat2 * Math.PI / 180;
            double beta2 = longDelta * Math.PI / 180; // longDelta is difference between original longitudes

            // calculation of omega angle: 0 <= omega <= pi
            double omega = Math.Sin(alfa1) * Math.Sin(alfa2) + Math.Cos(alfa1) * Math.Cos(alfa2) *
                Math.Cos(beta2);
            omega = Math.Acos(omega);

            if (omega * 180 / Math.PI == 180)
            {
                return false;
            }

            // calculation of angular measure psi
            double cosPsi = (Math.Sin(alfa2) - Math.Cos(omega) * Math.Sin(alfa1)) / (Math.Sin(omega) *
                Math.Cos(alfa1));
            double psi = Math.Acos(cosPsi);

            maximalLong = psi * 180 / Math.PI;
            if (beta2 < 0)
                maximalLong = 360 - (maximalLong);

            psi = maximalLong * Math.PI / 180;

            // calculating final result
            var fullValMinusArctan = Math.Atan(Math.Sin(alfa1) * Math.Tan(psi));
            if (Math.Tan(psi) < 0)
                fullValMinusArctan += Math.PI;

            double beta1Mod = beta1;
            if (beta1 < 0)
                beta1Mod = beta1 + 2 * Math.PI;
            var delta = beta1Mod - fullValMinusArctan;
            if (delta < 0)
                delta = delta + 2 * Math.PI;
            if (delta > 2 * Math.PI)
                delta = delta - 2 * Math.PI;

            // An inclination of exactly π/2 is a polar circle, whose tangent is unbounded, so it
            // is rejected.
            var tempOmega = Math.Acos(Math.Sin(psi) * Math.Cos(alfa1));
            if (tempOmega == PI_INV_2)
                return false;
            tempOmega = Math.Abs(Math.Tan(tempOmega));

            // delta is delta step from original longitude (beta1) and lattitude is calculated anyway in a draw loop with increasing next longitude (east or west)
            aa = delta;
            bb = tempOmega;

            return true; // full great-circle way
        }

        /// <summary>
        /// Longitudes are clamped to maxLong on the last step and wrapped into 0 to 360.
        /// MapCoordinate is built with latitude first.
        /// </summary>
        private static MapCoordinate[] CalcFullRouteFromBeginPoint(double minLong, double maxLong, double angleStep, double aa, double bb)
        {
            var coords = new List<MapCoordinate>();
            // calculate result, step step degrees
            for (double dd = minLong; dd < maxLong + angleStep; dd += angleStep)
            {
                double ddTemp = dd;
                if (ddTemp > maxLong)
                    ddTemp = maxLong;
                if (ddTemp < 0)
                    ddTemp += 360.0;

                double tempValue = ddTemp * Math.PI / 180 - aa;
                if (tempValue < 0)
                    tempValue += 2 * Math.PI;
                var tempValue2 = Math.Atan(Math.Sin(tempValue) * bb)
                        * 180 / Math.PI;

                coords.Add(new MapCoordinate(tempValue2, ddTemp));
            }
            return coords.ToArray();
        }

        /// <summary>
        /// Get all <see cref="MapCoordinate"/> breakpoints from one longitude difference. Create pinwheel-routes.
        /// </summary>
        /// <param name="beginPoint"><see cref="MapCoordinate"/> of the begin point</param>
        /// <param name="endPoint"><see cref="MapCoordinate"/> of the end point</param>
        /// <param name="sphereRadius">Earth radiues for calculations. Default is 6371 km</param>
        /// <param name="angleStep">Route regeherated every angleStep. Depends on the beginPoint longitude and endPoint longitude</param>
        /// <returns></returns>
        public static MapCoordinate[] CalculateSphericalRoute(MapCoordinate beginPoint, MapCoordinate endPoint, double sphereRadius, double angleStep)
        {
            if (beginPoint.Longitude == endPoint.Longitude)
            {
                return CalculateLatitudeCoords(beginPoint, endPoint, angleStep, false);
            }
            else
            {
                double aa, bb, maximalLong;
                if (!ChartTools.CalcCommonCircularRouteData(beginPoint, endPoint,
                    out aa, out bb, out maximalLong))
                { return null; }

                double minLong = Math.Min(beginPoint.Longitude, endPoint.Longitude);
                double maxLong = Math.Max(beginPoint.Longitude, endPoint.Longitude);

                // while large regions?
                if (maxLong - minLong > 180)
                {
                    minLong = Math.Max(beginPoint.Longitude, endPoint.Longitude);
                    maxLong = Math.Min(beginPoint.Longitude, endPoint.Longitude) + 360;
                }

                var coords = CalcFullRouteFromBeginPoint(minLong, maxLong, angleStep, aa, bb);
                return coords;
            }
        }

        /// <summary>
        /// Get degree-arcminute-arcsecond-postfix(N,E,S,W) decimal format value. Example: 54,20,15,15,CoordPostfix.N. 
        /// </summary>
        /// <param name="degrees"></param>
        /// <param name="arcMinutes"></param>
        /// <param name="arcSeconds"></param>
        /// <param name="postfix"></param>
        /// <returns></returns>
        public static double ConvertMapCoordDMSToDegrees(uint degrees, uint arcMinutes, double arcSeconds, CoordPostfix postfix)
        {
            // negative negative
            if (arcSeconds < 0)
                arcSeconds = -arcSeconds;
            // Example: 54, 20, 15 with N gives 54 + 1215 / 3600 = 54.3375. W and S negate the
            // result.
            double arcMinutesConvedred = (arcMinutes * 60 + arcSeconds) / 3600.0;
            double retVal = (degrees + arcMinutesConvedred);
            if (postfix == CoordPostfix.W || postfix == CoordPostfix.S)
                return -retVal;
            else
                return retVal;
        }

        /// <summary>
        /// Get degree-arcminute-arcsecond-postfix decimal format value. Example: -54,20,15. 
        /// </summary>
        /// <param name="degrees"></param>
        /// <param name="arcMinutes"></param>
        /// <param name="arcSeconds"></param>
        /// <returns></returns>
        public static double ConvertMapCoordDMSToDegrees(int degrees, uint arcMinutes, double arcSeconds)
        {
            if (arcSeconds < 0) // negative negative
                arcSeconds = -arcSeconds;

            double arcMinutesConvedred = (arcMinutes * 60 + arcSeconds) / 3600.0;
            // Minutes and seconds take the sign of degrees. Example: -54, 20, 15 gives -54.3375.
            double retVal = degrees < 0 ? degrees - arcMinutesConvedred : degrees + arcMinutesConvedred;

            return retVal;
        }



        #endregion Map Tools

        /// <summary>
        /// Checks whether two points are near each other (less than 0.1 apart in both X and Y).
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <returns></returns>
        public static bool SamePoint(PointFloat p1, PointFloat p2)
        {
            // Points count as equal when both X and Y differ by less than 0.1.
            if (Math.Abs(p1.X - p2.X) >= 0.1f)
                return false;
            if (Math.Abs(p1.Y - p2.Y) >= 0.1f)
                return false;
            return true;
        }

        /// <summary>
        /// Fills a report template: each "{this.Member}" or "{this.Member.Member}" placeholder takes the value of that
        /// public field or property of obj (read by reflection, empty when a link is null), and each "{0}" becomes a line
        /// break between entries. ExceptionInfo's ToString overrides call it.
        /// </summary>
        internal static string Create(string template, object obj)
        {
            string text = System.Text.RegularExpressions.Regex.Replace(template, @"\{this\.([A-Za-z0-9_.]+)\}", match =>
            {
                object value = obj;
                foreach (string name in match.Groups[1].Value.Split('.'))
                {
                    if (value == null)
                        break;
                    PropertyInfo property = value.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
                    FieldInfo field = property == null ? value.GetType().GetField(name, BindingFlags.Public | BindingFlags.Instance) : null;
                    value = property != null ? property.GetValue(value, null) : field?.GetValue(value);
                }
                return Convert.ToString(value);
            });
            return text.Replace("{0}", Environment.NewLine);
        }


        /// <summary>
        /// Shows assemblies how they are loaded into App Domain.
        /// </summary>
        public static void ShowLoadedAssemblies()
        {
            StringBuilder str = new StringBuilder();
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            foreach (var assembly in assemblies)
            {
                str.AppendLine(assembly.GetName().Name);
            }
            System.Windows.Forms.MessageBox.Show(str.ToString(), "Loaded Assemblies");
        }

        /// <summary>
        /// Calculates angles in 360 deg-based angle between point on sphere surface
        /// </summary>
        /// <param name="arcLength"></param>
        /// <param name="lat"></param>
        /// <returns></returns>
        internal static double ChangeLatitudeToDeg(double arcLength, double lat)
        {
            // A latitude at a pole (an odd multiple of 90) returns 0. Otherwise, metres
            // along a parallel are turned into degrees with Earth radius 6371000 m scaled by
            // cos(lat).
            if (Math.Abs(lat % 180) == 90)
                return 0;
            // alpha = L * 360/(2*PI*r*cos(lat*PI/180))
            return (360 * arcLength) / (Math.Cos(MathRoutines.DegreesAsRadians(lat))
                * 6371000.0 * 2 * Math.PI);
        }

        internal static double ChangeLongitudeToDeg(double arcLength)
        {
            // Metres along a meridian to degrees. Example: about 111195 m is 1 degree.
            return (360 * arcLength) / (2 * Math.PI * 6371000.0); // = (360/formula)*L
        }

        internal static double CalculateAngleByCoordinates(PointFloat[] m_RoutePoints, bool makeNegative)
        {
            // using slower more complicated method that counts for smaller deviations:                
            int N = m_RoutePoints.Length;
            // Least-squares slope over all points, returned as an angle in degrees. If all X
            // values are equal the denominator is zero. makeNegative flips the sign, for example
            // for a Y-down axis.
            double n = N;
            double xxsum, xysum, xisum, yisum, slope;
            xxsum = xysum = xisum = yisum = 0;
            for (int i = 0; i < N; i++)
            {
                double xval = m_RoutePoints[i].X;
                double yval = m_RoutePoints[i].Y;
                xxsum += xval * xval;
                xysum += xval * yval;
                xisum += xval;
                yisum += yval;
            }
            double m_Slope = n * xxsum - xisum * xisum;
            slope = (n * xysum - xisum * yisum) / m_Slope;
            double arctan = Math.Atan2(makeNegative ? -slope : slope, 1);
            return 180d * arctan / Math.PI;
        }

        /// <summary>
        /// Converts System.Drawing color to ARGB integer.
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public static int ColorToInt(System.Drawing.Color color)
        {
            return color.ToArgb();
        }

        /// <summary>
        /// Converts WPF color to ARGB integer.
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public static int ColorToInt(Color color)
        {
            // Packs as 0xAARRGGBB. Example: opaque red is 0xFFFF0000, which is negative as an int.
            return color.A << 24 | color.R << 16 | color.G << 8 | color.B;
        }

        /// <summary>
        /// Converts WPF color to System.Drawing color.
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public static System.Drawing.Color MediaColorToDrawingColor(Color color)
        {
            return System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        internal static bool IsNaN(double value)
        {
            return double.IsNaN(value);
        }

        internal static bool IsNaN(float value)
        {
            return float.IsNaN(value);
        }

        internal static bool IsNanOrInf(double value)
        {
            return double.IsNaN(value) || double.IsInfinity(value);
        }

        internal static bool IsNanOrInf(float value)
        {
            return float.IsNaN(value) || float.IsInfinity(value);
        }

        internal static void Sleep(int milliseconds)
        {
            System.Threading.Thread.Sleep(milliseconds);
        }

        internal static bool FileExists(string filePath)
        {
            return File.Exists(filePath);
        }

        internal static void TryDelete(string filePath)
        {
            // Delete failures such as a locked file are ignored, so callers cannot tell if the
            // file remains.
            if (File.Exists(filePath))
            {
                try
                {
                    File.Delete(filePath);
                }
                catch
                {
                }
            }
        }

        internal static Assembly GetAssemblyInfo(object obj, out string typeName, out string version)
        {
            Type type = obj.GetType();
            typeName = type.Name;
            Assembly assembly = Assembly.GetAssembly(type);
            version = assembly.GetName().Version.ToString();
            return assembly;
        }

        /// <summary>
        /// The first line is returned as the header and never passed to the reader. Reading stops
        /// at the first line the reader rejects. A missing file gives (false, ""), and an I/O error
        /// gives false with whatever header was read.
        /// </summary>
        internal static Tuple<bool, string> ReadCsvFile(string filePath, SeparatorCSV separator, CsvLineReader lineReader)
        {
            if (!FileExists(filePath))
            {
                return new Tuple<bool, string>(false, "");
            }
            bool success = true;
            string header = "";
            try
            {
                using (StreamReader reader = new StreamReader(filePath))
                {
                    header = reader.ReadLine();
                    string line = reader.ReadLine();
                    bool lineOk = true;
                    while (lineOk && line != null)
                    {
                        lineOk = lineReader(line);
                        line = reader.ReadLine();
                    }
                    success = lineOk;
                }
            }
            catch
            {
                success = false;
            }
            return new Tuple<bool, string>(success, header);
        }

        internal static IBaseProvider BitmapToBaseProvider(System.Drawing.Image image)
        {
            if (image is null)
                return null;
            IBaseProvider provider;
            // Non-32bpp images are converted first, and the temporary converted image is disposed
            // once the provider is built.
            if (image.PixelFormat != System.Drawing.Imaging.PixelFormat.Format32bppArgb)
            {
                using (System.Drawing.Image convertedImage = ConvertImageToFormat32bppArgb(image))
                {
                    provider = new AlignedProviderForCS(convertedImage);
                }
            }
            else
            {
                return new AlignedProviderForCS(image);
            }
            return provider;
        }

        internal static IBaseProvider BitmapToBaseProvider(BitmapFrame bitmapFrame)
        {
            return new AlignedProviderWPF(bitmapFrame);
        }

        internal delegate bool CsvLineReader(string line);

        /// <summary>
        /// The image as 32-bit bitmap data, the form that the engine makes textures from.
        /// </summary>
        internal static ElvaRo.RenderingDefinitions.IBitmapData Make32BitBitmapData(System.Windows.Media.Imaging.BitmapFrame image)
        {
            return new ElvaRo.RenderingEngine.BitmapDataWpf(image, true);
        }
    }
}

// Members of ChartTools.cs (session join of 018_ElvaRoWPFChartingMVVM/src/ChartTools*.cs) typed on WPF (PresentationCore) types, moved here
// verbatim and kept out of the build: nothing in the WinForms build calls them (the WinForms slice/map loaders are ChartTools.VolumeSlices.cs),
// and under Mono, which has no PresentationCore, a WPF type in ChartTools' member signatures breaks the JIT of callers of same-named
// members (G55's trial: the AssignColor WPF overload broke GridOptions' constructor). The README lists this file.
using Color = System.Drawing.Color;
using ElvaRo.RenderingDefinitions;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Media.Imaging;
using System;

namespace ElvaRo.WinForms.Charting
{
    public partial class ChartTools
    {
        internal static void AssignColor(ref ColorRD colorRD, ColorRD colorToSet, ref System.Windows.Media.Color wpfColor)
        {
            colorRD = colorToSet;
            wpfColor = System.Windows.Media.Color.FromArgb(colorToSet.A, colorToSet.R, colorToSet.G, colorToSet.B);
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
            // WPF's BitmapFrame.Create decodes before the using block closes the stream, unlike
            // the System.Drawing variant above.
            using (Stream resourceStream = resourceAssembly.GetManifestResourceStream(name))
            {
                if (resourceStream != null)
                {
                    return BitmapFrame.Create(resourceStream);
                }
            }
            return null;
        }

        /// <summary>Creates map (m_MapImageComplete) of given folder</summary>
        /// <returns><see cref="BitmapFrame"/> for Point Sprite Series (m_MapImageComplete)</returns>
        public static BitmapFrame CreateMap(string filePath)
        {
            return CreateMap(LoadImages(filePath));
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
        /// Converts WPF color to ARGB integer.
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public static int ColorToInt(System.Windows.Media.Color color)
        {
            // Packs as 0xAARRGGBB. Example: opaque red is 0xFFFF0000, which is negative as an int.
            return color.A << 24 | color.R << 16 | color.G << 8 | color.B;
        }

        /// <summary>
        /// Converts WPF color to System.Drawing color.
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public static System.Drawing.Color MediaColorToDrawingColor(System.Windows.Media.Color color)
        {
            return System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
        }

    }
}

// The helpers VolumeModel.LoadFromSlices calls: ConvertImagesToIBitmapDataArray, LoadImagesToIBitmapDataArray and
// CreateMap, with AddImageToComplexImage and IsImageFile. The bool of the two loaders goes to the
// BitmapDataWpf/BitmapDataWinForms constructors' force-32-bit flag (the tiles are copied at 4 bytes per pixel);
// CreateMap's bool is a dispose flag.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

namespace ElvaRo.WPF.BindableCharting
{
    internal static partial class ChartTools
    {
        /// <summary>
        /// WPF counterpart of the Bitmap overload. It returns null if any frame fails to convert.
        /// </summary>
        internal static IBitmapData[] ConvertImagesToIBitmapDataArray(IList<BitmapFrame> bitmaps, bool force32bImaging)
        {
            int index = 0;
            try
            {
                IBitmapData[] providers = new IBitmapData[bitmaps.Count];
                foreach (var bitmap in bitmaps)
                {
                    providers[index++] = new BitmapDataWpf(bitmap, force32bImaging);
                }
                return providers;
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Only files passing IsImageFile are loaded, with no particular order, since
        /// Directory.GetFiles gives none.
        /// </summary>
        internal static IBitmapData[] LoadImagesToIBitmapDataArray(string folderPath, bool force32bImaging)
        {
            List<IBitmapData> bitmaps = new List<IBitmapData>();
            // Get the file names from Directory.
            string[] files = Directory.GetFiles(folderPath, "*.*");
            foreach (string file in files)
            {
                if (IsImageFile(file))
                {
                    var imgPath = (System.Drawing.Bitmap)System.Drawing.Image.FromFile(file);
                    var img = (IBitmapData)new BitmapDataWinForms(imgPath, force32bImaging);
                    bitmaps.Add(img);
                }
            }
            return bitmaps.ToArray();
        }

        /// <summary>
        /// Tiles the images into one BGRA buffer with a 1-pixel border around each tile. With dispose
        /// set, the caller's array entries are set to null as they are consumed.
        /// </summary>
        internal static IBitmapData CreateMap(IBitmapData[] imageList, bool dispose = true)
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
                return new BitmapDataBase(source, new ElvaRo.RenderingDefinitions.SizeFloat(widthWithMask, heightWithMask), widthWithMask * 4);
            }
            return null;
        }

        /// <summary>
        /// The "WithBorder" parameters receive the tile size without border, and the border is
        /// added here. Start = one border row plus one border pixel, plus the tile's row and column
        /// offset. Example: tile 10x10 in a 3-wide grid has a row stride of 144 bytes.
        /// </summary>
        private static void AddImageToComplexImage(int nImageNum, int nRowLength, int nWidthWithBorder, int nHeightWithBorder, byte[] imgBytes, byte[] result)
        {
            int rows = nImageNum / nRowLength;
            int column = nImageNum % nRowLength;
            int destStride = (nWidthWithBorder + 2) * 4;
            int destStrideLinear = (nWidthWithBorder + 2) * nRowLength * 4;
            int linearIndex = column * destStride + 4 + rows * destStrideLinear * (nHeightWithBorder + 2) + destStrideLinear;
            int dataArrayIndex = 0;
            int lineWidth = nWidthWithBorder * 4;
            for (int y = 0; y < nHeightWithBorder; y++)
            {
                int linearIndexTmp = linearIndex;

                Array.Copy(imgBytes, dataArrayIndex, result, linearIndex, lineWidth);
                dataArrayIndex += lineWidth;

                linearIndex = linearIndexTmp + destStrideLinear;
            }
        }

        private static bool IsImageFile(string filename)
        {
            if (String.IsNullOrEmpty(filename))
            {
                return false;
            }

            // Extension matching is case-insensitive. Files without an extension give an empty
            // string and are rejected.
            String ext = Path.GetExtension(filename).ToUpper();
            switch (ext)
            {
                case (".BMP"):
                case (".JPG"):
                case (".GIF"):
                case (".JPEG"):
                case (".PNG"):
                case (".TIFF"):
                case (".TIF"):
                    return true;
            }
            return false;
        }
    }
}

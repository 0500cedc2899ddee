// ChartTools' volume-slice loaders that VolumeModel calls: GetBaseProviders(Bitmap[]), GetBaseProvidersFromFolder,
// CreateMapForBaseProvider and LoadMap (the file read as a System.Drawing bitmap). SimpleProvider is the core's BitmapDataBase; the
// bitmaps are read at 4 bytes per pixel (force32Imaging), as the tile copy of CreateMapForBaseProvider takes them.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

namespace ElvaRo.WinForms.Charting
{
    public partial class ChartTools
    {
        /// <summary>
        /// If any bitmap fails to convert, the whole call returns null and the partly filled array
        /// is discarded.
        /// </summary>
        internal static IBitmapData[] GetBaseProviders(Bitmap[] bitmaps)
        {
            int index = 0;
            try
            {
                IBitmapData[] providers = new IBitmapData[bitmaps.Length];
                foreach (var bitmap in bitmaps)
                {
                    providers[index++] = new BitmapDataWinForms(bitmap, true);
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
        internal static IBitmapData[] GetBaseProvidersFromFolder(string folderPath)
        {
            List<IBitmapData> bitmaps = new List<IBitmapData>();
            // Get the file names from Directory.
            string[] files = Directory.GetFiles(folderPath, "*.*");
            foreach (string file in files)
            {
                if (IsImageFile(file))
                {
                    var imgPath = (Bitmap)System.Drawing.Image.FromFile(file);
                    var img = (IBitmapData)new BitmapDataWinForms(imgPath, true);
                    bitmaps.Add(img);
                }
            }
            return bitmaps.ToArray();
        }

        internal static IBitmapData LoadMap(string filePath)
        {
            return new BitmapDataWinForms(System.Drawing.Image.FromFile(filePath), true);
        }

        /// <summary>
        /// Tiles the images into one BGRA buffer with a 1-pixel border around each tile. With dispose
        /// set, the caller's array entries are set to null as they are consumed.
        /// </summary>
        internal static IBitmapData CreateMapForBaseProvider(IBitmapData[] imageList, bool dispose = true)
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
    }
}

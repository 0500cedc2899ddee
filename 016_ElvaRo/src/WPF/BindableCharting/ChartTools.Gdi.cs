// ConvertImageToFormat32bppArgb and the engine-point SolvePointBetweenPoints: the GDI engine
// (RenderDeviceGDIPlus) calls them.
using System;
using System.Drawing;

namespace ElvaRo.WPF.BindableCharting
{
    internal static partial class ChartTools
    {
        /// <summary>Converts arbitrary image to 32bitPARGB image</summary>
        /// <param name="sourceImage"></param>
        /// <returns>Image</returns>
        public static System.Drawing.Image ConvertImageToFormat32bppArgb(this System.Drawing.Image sourceImage)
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
    }
}

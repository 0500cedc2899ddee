// ImageFromResource, ImageFromResourceFullName and AdjustBitmapAlpha: Maps/TileLayer calls them (the
// fetch-failed tile image, tile layer alpha).
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;

namespace ElvaRo.WPF.BindableCharting
{
    internal static partial class ChartTools
    {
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
    }
}

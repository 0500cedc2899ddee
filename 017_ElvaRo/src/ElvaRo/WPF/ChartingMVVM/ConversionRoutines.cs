/*
 * Static helpers that convert colors and images between System.Drawing and WPF types. Colors are
 * rebuilt from their A, R, G and B bytes, so all four channels carry over unchanged in both
 * directions. Images pass through an in-memory PNG: the source is encoded into a MemoryStream, the
 * stream is rewound, and the other library decodes it. A null image gives a null result.
 */
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media.Imaging;



namespace ElvaRo.WPF.ChartingMVVM
{
    public static class ConversionRoutines
    {
        /// <summary>
        /// Converts the System.Drawing.Color to System.Windows.Media.Color.
        /// </summary>
        /// <param name="color">The colors.</param>
        /// <returns>Equivalent System.Windows.Media.Color</returns>
        public static System.Windows.Media.Color ToWPFColor(System.Drawing.Color color)
        {
            
            // Example: A=255, R=0, G=128, B=255 becomes a WPF color with those same four bytes.
            return System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        /// <summary>
        /// Converts the System.Windows.Media.Color to System.Drawing.Color.
        /// </summary>
        /// <param name="color">The color.</param>
        /// <returns>Equivalent System.Drawing.Color</returns>
        public static System.Drawing.Color ToWinFormsColor(System.Windows.Media.Color color)
        {
            // The result is built from ARGB values, so it is not a named System.Drawing color even
            // if the bytes match one.
            return System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
        }
        /// <summary>
        /// Internal entry point that forwards to the public BitmapFrame overload.
        /// </summary>
        internal static System.Drawing.Image ConvertToWinFormsImage(BitmapFrame sourceImage)
        {
            return ToWinFormsImage(sourceImage);
        }

        /// <summary>
        /// Converts BitmapFrame to System.Drawing.Image.
        /// </summary>
        /// <param name="sourceImage"></param>
        /// <returns></returns>
        public static System.Drawing.Image ToWinFormsImage(BitmapFrame sourceImage)
        {
            if (sourceImage == null)
            { return null; }
            // The stream is left open because System.Drawing.Image.FromStream needs its stream for
            // as long as the image is in use.
            MemoryStream msImageToPNG = new MemoryStream();
            PngBitmapEncoder pngBitmapEncoder = new PngBitmapEncoder();
            pngBitmapEncoder.Frames.Add(BitmapFrame.Create(sourceImage));
            pngBitmapEncoder.Save(msImageToPNG);
            // Rewinds to the start of the PNG data; after Save the position is at the end and
            // decoding would find nothing.
            msImageToPNG.Position = 0;
            return System.Drawing.Image.FromStream(msImageToPNG);
        }

        /// <summary>
        /// Converts the System.Windows.Media.Imaging.BitmapImage to System.Drawing.Image.
        /// </summary>
        /// <param name="sourceImage">Image.</param>
        /// <returns>Equivalent System.Drawing.Image</returns>
        public static System.Drawing.Image ToWinFormsImage(BitmapImage sourceImage)
        {
            
            if (sourceImage == null)
            { return null; }
            MemoryStream msImageToPNG = new MemoryStream();
            PngBitmapEncoder pngBitmapEncoder = new PngBitmapEncoder();
            // A BitmapImage is not a frame, so BitmapFrame.Create wraps it to fit the encoder's
            // Frames collection.
            pngBitmapEncoder.Frames.Add(BitmapFrame.Create(sourceImage));
            pngBitmapEncoder.Save(msImageToPNG);
            msImageToPNG.Position = 0;
            System.Drawing.Image image = System.Drawing.Image.FromStream(msImageToPNG);
            return image;
        }
        /// <summary>
        /// Converts the System.Drawing.Image to System.Windows.Media.Imaging.BitmapFrame.
        /// </summary>
        /// <param name="sourceImage">Image.</param>
        /// <returns>Equivalent System.Windows.Media.Imaging.BitmapFrame</returns>
        public static BitmapFrame ToWPFImage(System.Drawing.Image sourceImage)
        {
            if (sourceImage == null)
            { return null; }
            MemoryStream msImageToPNG = new MemoryStream();
            // PNG keeps the alpha channel, so transparency survives the conversion.
            sourceImage.Save(msImageToPNG, ImageFormat.Png);
            msImageToPNG.Position = 0;
            // Decodes from the rewound stream, which stays open for the returned frame.
            BitmapFrame bitmap = BitmapFrame.Create(msImageToPNG);
            return bitmap;
        }

    }
}

using System;
using System.Windows.Media;

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// Conversion functions between Winforms color and WPF color.
    /// </summary>
    public static class ConversionRoutines
    {
        /// <summary>
        /// Converts a color in from Winforms to WPF.
        /// </summary>
        /// <param name="color">The color in winforms (System.Drawing.Color)</param>
        /// <returns>The color in WPF (System.Windows.Media.Color)</returns>
        public static Color ToWPFColor(System.Drawing.Color color)
        {
            // Alpha is copied along with the colour channels, so transparency survives. Both types
            // hold 8-bit channels, so (20, 255, 0, 0) comes back as the same four bytes.
            return Color.FromArgb(color.A, color.R, color.G, color.B);
        }
        /// <summary>
        /// Converts a color in from WPF to Winforms.
        /// </summary>
        /// <param name="color">The color in WPF (System.Windows.Media.Color)</param>
        /// <returns>The color in winforms (System.Drawing.Color)</returns>
        public static System.Drawing.Color ToWinFormsColor(Color color)
        {
            // A named Winforms colour such as Red comes back as an unnamed ARGB value, which
            // System.Drawing.Color.Equals treats as different from the named one.
            return System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        /// <summary>
        /// Converts a <see cref="System.Windows.Media.Imaging.BitmapFrame"/> to System.Drawing.Image using ToWinFormsImage.
        /// </summary>
        internal static System.Drawing.Image BitmapFrameToWinFormsImage(System.Windows.Media.Imaging.BitmapFrame sourceImage)
        {
            // The argument's static type is BitmapFrame, so this picks the BitmapFrame overload of
            // ToWinFormsImage.
            return ConversionRoutines.ToWinFormsImage(sourceImage);
        }


        /// <summary>
        /// Convert a <see cref="System.Windows.Media.Imaging.BitmapFrame"/> to System.Drawing.Image.
        /// </summary>
        /// <param name="sourceImage">The image in WPF (<see cref="System.Windows.Media.Imaging.BitmapFrame"/>)</param>
        /// <returns>The image in winforms (<see cref="System.Drawing.Image"/>)</returns>
        public static System.Drawing.Image ToWinFormsImage(System.Windows.Media.Imaging.BitmapFrame sourceImage)
        {
            if (sourceImage == null)
                return null;

            // The stream stays open because System.Drawing.Image.FromStream requires it to remain
            // open for the lifetime of the returned image.
            System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();

            // Use PNG codec, so make no changes on the image, as JPEG does if the data doesn't have multiple of eight width,
            // and use memory stream, so we don't need intermediate files.
            System.Windows.Media.Imaging.PngBitmapEncoder encoder = new System.Windows.Media.Imaging.PngBitmapEncoder
            {
                Frames = { System.Windows.Media.Imaging.BitmapFrame.Create(sourceImage) }
            };
            encoder.Save(memoryStream);
            // Rewind after encoding; otherwise FromStream starts reading at the end of the data
            // and fails.
            memoryStream.Position = 0;

            // A null source gives null rather than an exception.
            return System.Drawing.Image.FromStream(memoryStream);
        }

        /// <summary>
        /// Convert a <see cref="System.Windows.Media.Imaging.BitmapImage"/> to System.Drawing.Image.
        /// </summary>
        /// <param name="sourceImage">The image in WPF (<see cref="System.Windows.Media.Imaging.BitmapImage"/>)</param>
        /// <returns>The image in winforms (<see cref="System.Drawing.Image"/>)</returns>
        public static System.Drawing.Image ToWinFormsImage(System.Windows.Media.Imaging.BitmapImage sourceImage)
        {
            if (sourceImage == null)
                return null;

            // The stream stays open for the same reason as in the BitmapFrame overload: the
            // returned image depends on it.
            System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();

            // Use PNG codec, so make no changes on the image, as JPEG does if the data doesn't have multiple of eight width,
            // and use memory stream, so we don't need intermediate files.
            System.Windows.Media.Imaging.PngBitmapEncoder encoder = new System.Windows.Media.Imaging.PngBitmapEncoder
            {
                Frames = { System.Windows.Media.Imaging.BitmapFrame.Create(sourceImage) }
            };
            encoder.Save(memoryStream);
            memoryStream.Position = 0;

            return System.Drawing.Image.FromStream(memoryStream);
        }

        /// <summary>
        /// Convert System.Drawing.Image to <see cref="System.Windows.Media.Imaging.BitmapFrame"/>.
        /// </summary>
        /// <param name="sourceImage">The image in winforms (<see cref="System.Drawing.Image"/>)</param>
        /// <returns>The image in WPF (<see cref="System.Windows.Media.Imaging.BitmapFrame"/>)</returns>
        public static System.Windows.Media.Imaging.BitmapFrame ToWPFImage(System.Drawing.Image sourceImage)
        {
            if (sourceImage == null)
                return null;
            System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();
            // PNG keeps the alpha channel and the exact pixel values.
            sourceImage.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Png);
            // Rewind so BitmapFrame.Create decodes from the first byte.
            memoryStream.Position = 0;


            return System.Windows.Media.Imaging.BitmapFrame.Create(memoryStream);
        }
    }
}

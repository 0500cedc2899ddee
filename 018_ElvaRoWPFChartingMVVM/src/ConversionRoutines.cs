/*
 * Converts colors and images between System.Drawing and WPF. Colors are rebuilt by copying the
 * alpha, red, green and blue channels one by one. Images are written as PNG to a memory stream and
 * read back on the other side, and a null source image gives null.
 */
using System.Windows.Media.Imaging;

namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// Conversion routine class for converting between media items in Windows Forms and WPF.
    /// </summary>
    public static class ConversionRoutines
    {
        /// <summary>
        /// Both types store each channel as a byte, so values pass through unchanged; for example
        /// A=128, R=255, G=0, B=0 stays a half-transparent red.
        /// </summary>
        public static System.Windows.Media.Color ToWPFColor(System.Drawing.Color color)
        {
            return System.Windows.Media.Color.FromArgb(
                color.A,
                color.R,
                color.G,
                color.B);
        }
        public static System.Drawing.Color ToWinFormsColor(System.Windows.Media.Color color)
        {
            return System.Drawing.Color.FromArgb(
                (int)color.A,
                (int)color.R,
                (int)color.G,
                (int)color.B);
        }
        /// <summary>
        /// Forwards to the BitmapFrame overload of ToWinFormsImage.
        /// </summary>
        internal static System.Drawing.Image FrameToWinFormsImage(System.Windows.Media.Imaging.BitmapFrame frame)
        {
            return ToWinFormsImage(frame);
        }
        public static System.Drawing.Image ToWinFormsImage(System.Windows.Media.Imaging.BitmapFrame sourceImage)
        {
            if (sourceImage == null) return null;

            var memStream = new System.IO.MemoryStream();
            var pngEncoder = new System.Windows.Media.Imaging.PngBitmapEncoder();
            // BitmapFrame.Create wraps the source as a frame the encoder can write.
            pngEncoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(sourceImage));

            // save to memory stream
            pngEncoder.Save(memStream);

            // reset stream pointer
            memStream.Position = 0;

            // The position must be reset to 0 before reading, because Save leaves it at the end;
            // the stream is not disposed here, since Image.FromStream reads from it later.
            return System.Drawing.Image.FromStream(memStream);
        }
        /// <summary>
        /// Same PNG round trip as the BitmapFrame overload, for a BitmapImage source.
        /// </summary>
        public static System.Drawing.Image ToWinFormsImage(System.Windows.Media.Imaging.BitmapImage sourceImage)
        {
            if (sourceImage == null) return null;

            var memStream = new System.IO.MemoryStream();
            var pngEncoder = new System.Windows.Media.Imaging.PngBitmapEncoder();
            pngEncoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(sourceImage));

            // save to memory stream
            pngEncoder.Save(memStream);

            // reset stream pointer
            memStream.Position = 0;

            return System.Drawing.Image.FromStream(memStream);
        }
        public static System.Windows.Media.Imaging.BitmapFrame ToWPFImage(System.Drawing.Image sourceImage)
        {
            if (sourceImage == null) return null;

            System.IO.MemoryStream MS = new System.IO.MemoryStream();
            sourceImage.Save(MS, System.Drawing.Imaging.ImageFormat.Png);
            // Rewinds the stream after Save so that BitmapFrame.Create reads from the start.
            MS.Position = 0;

            return System.Windows.Media.Imaging.BitmapFrame.Create(MS);
        }
    }
}

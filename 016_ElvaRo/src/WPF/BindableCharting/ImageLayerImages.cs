using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using System.ComponentModel;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.BindableCharting
{
    /// <summary>
    /// Image data container for ImageLayer.
    /// </summary>
    [Description("Image data container for ImageLayer.")]
    public class LayerImageData
    {
        /// <summary>
        /// Image position on x-axis units.
        /// </summary>
        [Description("Image position on x-axis units.")]
        public double PositionX;

        /// <summary>
        /// Image position on y-axis units.
        /// </summary>
        [Description("Image position on y-axis units.")]
        public double PositionY;

        /// <summary>
        /// Image size on x-axis units.
        /// </summary>
        [Description("Image size on x-axis units.")]
        public double SizeX;

        /// <summary>
        /// Image size on y-axis units.
        /// </summary>
        [Description("Image size on y-axis units.")]
        public double SizeY;

        /// <summary>
        /// Image. Note! This reference will be obsolete (nulled) after image is converted to chart internal format.
        /// </summary>
        [Description("Image. Note! This reference will be obsolete (nulled) after image is converted to chart internal format.")]
        public BitmapFrame Image;

        /// <summary>
        /// Bitmap data of the image.
        /// </summary>
        [NonSerialized()]
        internal IBitmapData m_bitmapData;

        /// <summary>
        /// Index of the image texture.
        /// </summary>
        [NonSerialized()]
        internal int m_texture;

        /// <summary>
        /// Image data container for ImageLayer.
        /// </summary>
        public LayerImageData()
        {
            // A texture index of -1 means no texture has been made for this image yet.
            m_texture = -1;
        }

        /// <summary>
        /// Image data container for ImageLayer.
        /// </summary>
        /// <param name="x">x position.</param>
        /// <param name="y">y position.</param>
        /// <param name="width">Width.</param>
        /// <param name="height">Height.</param>
        /// <param name="image">Image.</param>
        public LayerImageData(double x, double y, double width, double height, BitmapFrame image)
        {
            PositionX = x;
            PositionY = y;
            SizeX = width;
            SizeY = height;
            Image = image;
            // Every new image starts without a texture, the same as with the parameterless
            // constructor.
            m_texture = -1;
        }
    }

    /// <summary>
    /// For ImageLayer in BindableCharting. 
    /// </summary>
    internal class ImageLayerImages
    {
        /// <summary>
        ///  The loaded images, which will be shown on the chart.
        /// </summary>
        internal List<LayerImageData> m_imageData;

        /// <summary>
        ///  Loading state.
        /// </summary>
        internal State m_state;

        /// <summary>
        /// Image Layer's bounds left.
        /// </summary>
        internal double Left = double.MaxValue;

        /// <summary>
        /// Image Layer's bounds top.
        /// </summary>
        internal double Top = double.MaxValue;

        /// <summary>
        /// Image Layer's bounds right.
        /// </summary>
        internal double Right = double.MinValue;

        /// <summary>
        /// Image Layer's bounds bottom.
        /// </summary>
        internal double Bottom = double.MinValue;

        /// <summary>
        /// Average pixel size on x-axis units.
        /// </summary>
        internal double AveragePixelSize;

        /// <summary>
        /// Constructor, initializes some fields.
        /// </summary>
        public ImageLayerImages()
        {
            // The initial capacity of 10000 avoids repeated list growth when many images are
            // added.
            m_imageData = new List<LayerImageData>(10000);

            // MaxValue marks that no average pixel size has been worked out yet; the single-image
            // AddData checks for it.
            AveragePixelSize = double.MaxValue;
        }

        /// <summary>
        /// Loading states.
        /// </summary>
        internal enum State
        {
            /// <summary>
            /// Created.
            /// </summary>
            Created,
            /// <summary>
            /// LoadingImages.
            /// </summary>
            LoadingImages,
            /// <summary>
            /// LoadingImagesFinished.
            /// </summary>
            LoadingImagesFinished,
            /// <summary>
            /// ConvertingImagesToTextures.
            /// </summary>
            ConvertingImagesToTextures,
            /// <summary>
            /// TexturesConverted.
            /// </summary>
            TexturesConverted
        }

        /// <summary>
        /// Adds a list of images.
        /// </summary>
        /// <param name="imageData">A List of images added.</param>
        public void AddData(LayerImageData[] imageData)
        {
            // The state is set before the list is changed, so a reader that checks it sees loading
            // in progress.
            m_state = State.LoadingImages;

            // The list itself is the lock object, so all other access to it should lock on it too.
            lock (m_imageData)
            {
                m_imageData.AddRange(imageData);
            }

            // Calculate average pixel size
            float bitmapWidth = imageData[0].m_bitmapData.GetSize().Width;
            // Uses the current bounds and the width of the first image only, e.g. a span of 100
            // units over a 500 pixel bitmap gives 0.2 units per pixel. The array must hold at
            // least one item whose bitmap data is set. If the bounds are still at their starting
            // values the result is not finite.
            AveragePixelSize = (Right - Left) / (double)bitmapWidth;
        }

        /// <summary>
        /// Adds a single image.
        /// </summary>
        /// <param name="imageData">The image added.</param>
        public void AddData(LayerImageData imageData)
        {
            m_state = State.LoadingImages;

            lock (m_imageData)
            {
                m_imageData.Add(imageData);
            }

            // The average is worked out only once, when the first image comes in; later single
            // adds keep that value.
            if (AveragePixelSize == double.MaxValue)
            {
                // Calculate average pixel size
                float bitmapWidth = imageData.m_bitmapData.GetSize().Width;
                // A bitmap width of 0 makes this division give an infinite or NaN size.
                AveragePixelSize = (Right - Left) / (double)bitmapWidth;
            }
        }
    }

}

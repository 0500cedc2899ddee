using System;
using System.Windows.Media.Imaging;

namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// Image data container for ImageLayer
    /// </summary>
    [System.ComponentModel.Description("Image data container for ImageLayer.")]
    public class LayerImageData
    {
        /// <summary>
        /// The horizontal position of Image center as x-axis value. 
        /// </summary>
        [System.ComponentModel.Description("The horizontal position of Image center as x-axis value.")]		
        public double PositionX;

        /// <summary>
        /// The vertical position of Image center as y-axis value.
        /// </summary>
        [System.ComponentModel.Description("The vertical position of Image center as y-axis value.")]		
        public double PositionY;

        /// <summary>
        /// Image size on x-axis units.
        /// </summary>
        [System.ComponentModel.Description("Image size on x-axis units.")]		
        public double SizeX;

        /// <summary>
        /// Image size on y-axis units.
        /// </summary>
        [System.ComponentModel.Description("Image size on y-axis units.")]		
        public double SizeY;

        /// <summary>
        /// Image. Note! This reference will be obsolete (nulled) after image is converted to chart internal format.
        /// </summary>
        [System.ComponentModel.Description("Image. Note! This reference will be obsolete (nulled) after image is converted to chart internal format.")]		
        public BitmapFrame Image;

        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.IBitmapData m_regHolder;

        /// <summary>
        /// -1 marks an image that has not yet been registered. The texture holder and id are not
        /// serialized.
        /// </summary>
        [NonSerialized]
        internal int m_id;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public LayerImageData()
        {
            // Position and size default to 0.
            this.m_id = -1;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="x">X</param>
        /// <param name="y">y</param>
        /// <param name="width">width</param>
        /// <param name="height">height</param>
        /// <param name="image">image data</param>
        public LayerImageData(double x, double y, double width, double height, BitmapFrame image)
        {
            PositionX = x;
            PositionY = y;
            SizeX = width;
            SizeY = height;
            Image = image;
            this.m_id = -1;
        }
    }
}

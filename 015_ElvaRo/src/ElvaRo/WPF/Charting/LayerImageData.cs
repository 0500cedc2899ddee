using System;
using System.ComponentModel;
using System.Windows;
using System.Xml.Serialization;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.Charting.Views;
using ElvaRo.WPF.Charting.SeriesXY;
using System.Windows.Media.Imaging;

namespace ElvaRo.WPF.Charting{
    /// <summary>
    /// Image data container for ImageLayer.
    /// </summary>
    [Description("Image data container for ImageLayer.")]
    public class LayerImageData
    {
        /// <summary>
        /// The horizontal position of Image center as x-axis value.
        /// </summary>        
        [Description("The horizontal position of Image center as x-axis value.")]
        public double PositionX;

        /// <summary>
        /// The vertical position of Image center as y-axis value.
        /// </summary>        
        [Description("The vertical position of Image center as y-axis value.")]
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
        /// Not serialized, so it comes back null after deserialization.
        /// </summary>
        [NonSerialized]
        internal IBitmapData m_backBufferIdToBeReleased;

        /// <summary>
        /// Not serialized, so after deserialization it holds 0 rather than -1.
        /// </summary>
        [NonSerialized]
        internal int m_imageId;

        /// <summary>
        /// ImageData.
        /// </summary>
        public LayerImageData()
        {
            // -1 is set in both constructors and marks data whose image has not yet been given an
            // internal id.
            m_imageId = -1;
        }

        /// <summary>
        /// ImageData.
        /// </summary>
        /// <param name="x">X position.</param>
        /// <param name="y">Y position.</param>
        /// <param name="width">Width.</param>
        /// <param name="height">Height.</param>
        /// <param name="image">Image.</param>
        public LayerImageData(double x, double y, double width, double height, BitmapFrame image)
        {
            this.PositionX = x;
            this.PositionY = y;
            this.SizeX = width;
            this.SizeY = height;
            this.Image = image;
            m_imageId = -1;
        }
    }
}

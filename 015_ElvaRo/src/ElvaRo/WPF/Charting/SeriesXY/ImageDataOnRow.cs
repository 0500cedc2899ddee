/*
 * Holds the layer image data that share one Y position, in a list that can be reversed in place.
 */
using System;
using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;
using System.Xml.Serialization;
using System.Windows;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Titles;
using ElvaRo.RenderingEngine;


namespace ElvaRo.WPF.Charting.SeriesXY
{
    class ImageDataOnRow
    {
        public Double PositionY { get; set; }
        public List<LayerImageData> OriginalImageData { get; set; }
        /// <summary>
        /// The count only sets the list's initial capacity; the list starts empty.
        /// </summary>
        public ImageDataOnRow(int count = 10)
        {
            OriginalImageData = new List<LayerImageData>(count);
        }

        internal void Reverse()
        {
            OriginalImageData.Reverse();
        }
    }
}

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

 
namespace ElvaRo.WPF.Charting{
    /// <summary>
    /// Point with index to source data point.
    /// </summary>
    [Serializable()]
    [Description("Point with index to source data point.")]
    struct PointWithIndex
    {
        /// <summary>
        /// X value.
        /// </summary>
        [Description("X value.")]
        public float X;

        /// <summary>
        /// Y value.
        /// </summary>
        [Description("Y value.")]
        public float Y;

        /// <summary>
        /// Index of source.
        /// </summary>
        public int Index;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="x">X value.</param>
        /// <param name="y">Y value.</param>
        /// <param name="index">Index.</param>
        public PointWithIndex(float x, float y, int index)
        {
            this.X = x;
            this.Y = y;
            this.Index = index;
        }


        /// <summary>
        /// Returns an empty string.
        /// </summary>
        /// <returns>Empty string.</returns>
        public override string ToString()
        {
            // Returns an empty string instead of the coordinates, so printing this struct in logs
            // or the debugger shows nothing.
            return "";
        }
    }
}

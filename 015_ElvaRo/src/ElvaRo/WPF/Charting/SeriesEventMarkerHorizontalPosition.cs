// SeriesEventMarkerHorizontalPosition: joined from 016_ElvaRo/src/WPF/BindableCharting/SeriesEventMarkerHorizontalPosition.cs (the 016_ElvaRo flavour's copy); 015 and 023 hold none.
// Joined from 015_ElvaRo/src/ElvaRo/WPF/Charting/SeriesEventMarkerHorizontalPosition.cs (this flavour holds no copy), adapted to ElvaRo.WPF.Charting.
// SeriesEventMarkerHorizontalPosition: joined from 008_ElvaRo/src/ElvaRo/WinForms/Charting/SeriesEventMarkerHorizontalPosition.cs (the 008_ElvaRo flavour's copy); 015 and 023 hold none.
// SeriesEventMarkerHorizontalPosition: joined from 018_ElvaRoWPFChartingMVVM/src/Enums.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 008 and 011 hold none.
using DrawingColor = System.Drawing.Color;
using ElvaRo.WPF.Charting.Annotations;
using Microsoft.Win32;
using PointF = System.Windows.Point;
using RectangleF = System.Windows.Rect;
using SizeF = System.Windows.Size;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System;

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// Series event marker horizontal position.
    /// </summary>
    [Description("Series event marker horizontal position.")]
    public enum SeriesEventMarkerHorizontalPosition
    {
        /// <summary>
        /// Snap to nearest data point.
        /// </summary>
        [Description("Snap to nearest data point.")]
        SnapToPoints,

        /// <summary>
        /// Position at given X value (series value, not coordinate).
        /// </summary>
        [Description("Position at given X value (series value, not coordinate).")]
        AtXValue
    }
}

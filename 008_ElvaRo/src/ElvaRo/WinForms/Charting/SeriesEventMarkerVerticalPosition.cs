using DrawingColor = System.Drawing.Color;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Axes;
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

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Series event marker vertical position.
    /// </summary>
    [Description("Series event marker vertical position.")]
    public enum SeriesEventMarkerVerticalPosition
    {
        /// <summary>
        /// Track the series. The Y value is solved from X value.
        /// </summary>
        [Description("Track the series. The Y value is solved from X value.")]
        TrackSeries,

        /// <summary>
        /// Position at given Y value (series value, not coordinate).
        /// </summary>
        [Description("Position at given Y value (series value, not coordinate).")]
        AtYValue,

        /// <summary>
        /// Position at zero level.
        /// </summary>
        [Description("Position at zero level.")]
        ZeroLevel,

        /// <summary>
        /// Position at Y-axis top.
        /// </summary>
        [Description("Position at Y-axis top.")]
        YAxisTop,

        /// <summary>
        /// Position at Y-axis center.
        /// </summary>
        [Description("Position at Y-axis center.")]
        YAxisCenter,

        /// <summary>
        /// Position at Y-axis bottom.
        /// </summary>
        [Description("Position at Y-axis bottom.")]
        YAxisBottom,
        Above = AtYValue
    }
}

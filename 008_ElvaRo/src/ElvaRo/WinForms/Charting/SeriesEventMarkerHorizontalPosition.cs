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
        AtXValue,
        Center = AtXValue
    }
}

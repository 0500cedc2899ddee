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
    /// Pie titles style.
    /// </summary>
    [Description("Pie titles style.")]
    public enum PieTitleStyle
    {
        /// <summary>
        /// Titles are on shown on top of the pie slices.
        /// </summary>
        [Description("Titles are on shown on top of the pie slices.")]
        Titles,

        /// <summary>
        /// Values are on shown on top of the pie slices.
        /// </summary>
        [Description("Values are on shown on top of the pie slices.")]
        Values,

        /// <summary>
        /// Percents are on shown on top of the pie slices.
        /// </summary>
        [Description("Percents are on shown on top of the pie slices.")]
        Percents
    }
}

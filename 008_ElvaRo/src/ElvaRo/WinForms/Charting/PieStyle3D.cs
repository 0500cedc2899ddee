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
    /// 3D Pie style.
    /// </summary>
    [Description("3D Pie style.")]
    public enum PieStyle3D
    {
        /// <summary>
        /// Pie.
        /// </summary>
        [Description("Pie.")]
        Pie,

        /// <summary>
        /// Donut.
        /// </summary>
        [Description("Donut.")]
        Donut,

        // Alias of Pie: the pie branch beside Donut in PieSlice names it Normal.
        Normal = Pie
    }
}

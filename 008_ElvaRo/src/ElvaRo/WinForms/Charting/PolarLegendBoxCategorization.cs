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
    /// Polar legend box items categorization.
    /// </summary>
    [Description("Polar legend box items categorization.")]
    public enum PolarLegendBoxCategorization
    {
        /// <summary>
        /// No categorization.
        /// </summary>
        [Description("No categorization.")]
        None,

        /// <summary>
        /// Categorization by axes.
        /// </summary>
        [Description("Categorization by axes.")]
        Axes,

        /// <summary>
        /// Categorization by series type.
        /// </summary>
        [Description("Categorization by series type.")]
        SeriesType
    }
}

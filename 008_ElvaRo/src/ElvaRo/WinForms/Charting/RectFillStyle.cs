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
    /// Rectangle fill style.
    /// </summary>
    [Description("Rectangle fill style.")]
    public enum RectFillStyle
    {
        /// <summary>
        /// No fill.
        /// </summary>
        [Description("No fill.")]
        None,

        /// <summary>
        /// Color, gradient or solid.
        /// </summary>
        [Description("Color, gradient or solid.")]
        ColorOnly,

        /// <summary>
        /// Bitmap is drawn op top of the gradient color. 
        /// </summary>
        [Description("Bitmap is drawn op top of the gradient color. ")]
        Bitmap,

        /// <summary>
        /// Gradient color is drawn on top of the Bitmap.
        /// </summary>
        [Description("Gradient color is drawn on top of the Bitmap.")]
        ColorOverBitmap,
        Color = ColorOnly,
        Solid = ColorOnly,
        NoFill = None
    }
}

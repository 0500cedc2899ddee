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
    /// Scroll bar button style.
    /// </summary>
    [Description("Scroll bar button style.")]
    public enum ScrollButtonStyle
    {
        /// <summary>
        /// Rectangular shape.
        /// </summary>
        [Description("Rectangular shape.")]
        Rectangle,

        /// <summary>
        /// Oval shape.
        /// </summary>
        [Description("Oval shape.")]
        Oval,
        /// <summary>Alias (ScrollThumbOptions.SetStyle's normal thumb, drawn as a rectangle).</summary>
        ScrollThumbStyleNormal = Rectangle
    }
}

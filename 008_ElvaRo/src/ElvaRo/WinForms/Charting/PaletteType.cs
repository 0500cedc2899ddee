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
    /// Palette type.
    /// </summary>
    [Description("Palette type.")]
    public enum PaletteType
    {
        /// <summary>
        /// Uniform colored palette, clear steps.
        /// </summary>
        [Description("Uniform colored palette, clear steps.")]
        Uniform,

        /// <summary>
        /// Gradient palette, smooth steps.
        /// </summary>
        [Description("Gradient palette, smooth steps.")]
        Gradient,
        Steps = Uniform
    }
}

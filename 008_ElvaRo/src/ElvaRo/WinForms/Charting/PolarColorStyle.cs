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
    /// Polar line coloring style.
    /// </summary>
    [Description("Polar line coloring style.")]
    public enum PolarColorStyle
    {
        /// <summary>
        /// Colored by color from line style.
        /// </summary>
        [Description("Colored by color from line style.")]
        LineStyle,

        /// <summary>
        /// Paletted by Angle, various colors set by the palette, applied over base color.
        /// </summary>
        [Description("Paletted by Angle, various colors set by the palette, applied over base color.")]
        PalettedByAngle,

        /// <summary>
        /// Paletted by Amplitude, various colors set by the palette, applied over base color.
        /// </summary>
        [Description("Paletted by Amplitude, various colors set by the palette, applied over base color.")]
        PalettedByAmplitude,

        /// <summary>
        /// Paletted by Value, various colors set by the palette, applied over base color.
        /// </summary>
        [Description("Paletted by Value, various colors set by the palette, applied over base color.")]
        PalettedByValue
    }
}

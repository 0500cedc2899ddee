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
    /// Round grid mark location in relation to circle.
    /// </summary>
    [Description("Round grid mark location in relation to circle.")]
    public enum RoundGridTickmarkLocation
    {
        /// <summary>
        /// Tick mark is outside circle
        /// </summary>
        [Description("Tick mark is outside circle")]
        Outside,

        /// <summary>
        /// Tick mark is inside circle
        /// </summary>
        [Description("Tick mark is inside circle")]
        Inside
    }
}

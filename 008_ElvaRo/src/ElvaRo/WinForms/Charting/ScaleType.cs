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
    /// Axis scale type.
    /// </summary>
    [Description("Axis scale type.")]
    public enum ScaleType
    {
        /// <summary>
        /// Linear scale.
        /// </summary>
        [Description("Linear scale.")]
        Linear,

        /// <summary>
        /// Logarithmic scale.
        /// </summary>
        [Description("Logarithmic scale.")]
        Logarithmic
    }
}

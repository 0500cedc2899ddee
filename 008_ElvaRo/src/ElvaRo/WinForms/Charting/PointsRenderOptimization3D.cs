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
    /// Points rendering optimization.
    /// </summary>
    [Description("Points rendering optimization.")]
    public enum PointsRenderOptimization3D
    {
        /// <summary>
        /// No optimization, use point style.
        /// </summary>
        [Description("No optimization, use point style.")]
        None,

        /// <summary>
        /// Render points as pixels (1x1 points), to gain improvement in performance.
        /// </summary>
        [Description("Render points as pixels (1x1 points), to gain improvement in performance.")]
        Pixels,
    }
}

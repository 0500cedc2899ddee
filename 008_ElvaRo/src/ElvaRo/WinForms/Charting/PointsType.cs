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
    /// 2D point kinds. Points is value 0 and is what an unset field holds. ErrorPoints is 1.
    /// </summary>
    public enum PointsType
    {
        /// <summary>
        /// X-Y points.
        /// </summary>
        [Description("X-Y points.")]
        Points,

        /// <summary>
        /// X-Y points with error tolerance indicator.
        /// </summary>
        [Description("X-Y points with error tolerance indicator.")]
        ErrorPoints
    }
}

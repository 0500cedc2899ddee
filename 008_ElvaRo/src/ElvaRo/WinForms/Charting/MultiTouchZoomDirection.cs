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
    /// Touch zoom direction options.
    /// </summary>
    [Description("Touch zoom direction options.")]
    public enum MultiTouchZoomDirection
    {
        /// <summary>
        /// Zoom direction determined based on affine transformation, following cursor direction on screen.
        /// </summary>
        Rails,

        /// <summary>
        /// Zoom on x-Axis only.
        /// </summary>
        XAxis,

        /// <summary>
        /// Zoom on y-Axis only.
        /// </summary>
        YAxis,

        /// <summary>
        /// Zoom in free direction, always touch point distance corresponds to zoom amount.
        /// </summary>
        Free
    }
}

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
    /// Right-to-left zoom operation.
    /// </summary>
    [Description("Right-to-left zoom operation.")]
    public enum RightToLeftZoomAction3D
    {
        /// <summary>
        /// Disabled.
        /// </summary>
        [Description("Disabled.")]
        Off,

        /// <summary>
        /// Zoom in.
        /// </summary>
        [Description("Zoom in.")]
        RectangleZoomIn,

        /// <summary>
        /// Zoom out.
        /// </summary>
        [Description("Zoom out.")]
        ZoomOut
    }
}

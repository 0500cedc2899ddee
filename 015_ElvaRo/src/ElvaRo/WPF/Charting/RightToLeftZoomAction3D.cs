// RightToLeftZoomAction3D: joined from 008_ElvaRo/src/ElvaRo/WinForms/Charting/RightToLeftZoomAction3D.cs (the 008_ElvaRo flavour's copy); 015 and 023 hold none.
// RightToLeftZoomAction3D: joined from 018_ElvaRoWPFChartingMVVM/src/Enums.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 008 and 011 hold none.
using DrawingColor = System.Drawing.Color;
using ElvaRo.WPF.Charting.Annotations;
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

namespace ElvaRo.WPF.Charting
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

// RightToLeftZoomActionXY: joined from 016_ElvaRo/src/WPF/BindableCharting/RightToLeftZoomActionXY.cs (the 016_ElvaRo flavour's copy); 015 and 023 hold none.
// Joined from 015_ElvaRo/src/ElvaRo/WPF/Charting/RightToLeftZoomActionXY.cs (this flavour holds no copy), adapted to ElvaRo.WPF.Charting.
// RightToLeftZoomActionXY: joined from 008_ElvaRo/src/ElvaRo/WinForms/Charting/RightToLeftZoomActionXY.cs (the 008_ElvaRo flavour's copy); 015 and 023 hold none.
// RightToLeftZoomActionXY: joined from 018_ElvaRoWPFChartingMVVM/src/Enums.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 008 and 011 hold none.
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
    public enum RightToLeftZoomActionXY
    {
        /// <summary>
        /// Disabled.
        /// </summary>
        [Description("Disabled.")]
        Off,

        /// <summary>
        /// Fit view.
        /// </summary>
        [Description("Fit view.")]
        ZoomToFit,

        /// <summary>
        /// Zoom in.
        /// </summary>
        [Description("Zoom in.")]
        RectangleZoomIn,

        /// <summary>
        /// Zoom out.
        /// </summary>
        [Description("Zoom out.")]
        ZoomOut,

        /// <summary>
        /// Revert axis ranges.
        /// </summary>
        [Description("Revert axis ranges.")]
        RevertAxisRanges,

        /// <summary>
        /// Zoom to previous level.
        /// </summary>
        [Description("Zoom to previous level.")]
        PopFromZoomStack
    }
}

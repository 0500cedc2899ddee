// RightToLeftZoomActionRound: joined from 016_ElvaRo/src/WPF/BindableCharting/RightToLeftZoomActionRound.cs (the 016_ElvaRo flavour's copy); 015 and 023 hold none.
// Joined from 015_ElvaRo/src/ElvaRo/WPF/Charting/RightToLeftZoomActionRound.cs (this flavour holds no copy), adapted to ElvaRo.WPF.Charting.
// RightToLeftZoomActionRound: joined from 008_ElvaRo/src/ElvaRo/WinForms/Charting/RightToLeftZoomActionRound.cs (the 008_ElvaRo flavour's copy); 015 and 023 hold none.
// RightToLeftZoomActionRound: joined from 018_ElvaRoWPFChartingMVVM/src/Enums.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 008 and 011 hold none.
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
    /// Right-to-left zoom operation for Smith and Polar views.
    /// </summary>
    [Description("Right-to-left zoom operation for Smith and Polar views.")]
    public enum RightToLeftZoomActionRound
    {
        /// <summary>
        /// Disabled.
        /// </summary>
        [Description("Disabled.")]
        Off,

        /// <summary>
        /// Zoom to show all data
        /// </summary>
        [Description("Zoom to show all data")]
        ZoomToData,

        /// <summary>
        /// Zooming based on the default zoom and centering settings
        /// </summary>
        [Description("Zooming based on the default zoom and centering settings")]
        DefaultSettings,

        /// <summary>
        /// Zooming based on LabelsArea, showing the graph and the labels.
        /// </summary>
        [Description("Zooming based on LabelsArea, showing the graph and the labels.")]
        ZoomToLabelsArea,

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
        /// Zoom to previous level.
        /// </summary>
        [Description("Zoom to previous level.")]
        PopFromZoomStack

    }
}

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

        /// <summary>Same as Off (ViewRoundBase tests None).</summary>
        None = Off,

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

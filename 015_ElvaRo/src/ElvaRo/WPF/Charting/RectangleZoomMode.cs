// RectangleZoomMode: joined from 016_ElvaRo/src/WPF/BindableCharting/RectangleZoomMode.cs (the 016_ElvaRo flavour's copy); 015 and 023 hold none.
// Joined from 015_ElvaRo/src/ElvaRo/WPF/Charting/RectangleZoomMode.cs (this flavour holds no copy), adapted to ElvaRo.WPF.Charting.
// RectangleZoomMode: joined from 008_ElvaRo/src/ElvaRo/WinForms/Charting/RectangleZoomMode.cs (the 008_ElvaRo flavour's copy); 015 and 023 hold none.
// RectangleZoomMode: joined from 018_ElvaRoWPFChartingMVVM/src/Enums.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 008 and 011 hold none.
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
    /// Zoom mode.
    /// </summary>
    [Description("Zoom mode.")]
    public enum RectangleZoomMode
    {
        /// <summary>
        /// Zooms on X-axis range. Y-axis range remain as is.
        /// </summary>
        [Description("Zooms on X-axis range. Y-axis range remain as is.")]
        Horizontal,

        /// <summary>
        /// Zooms on Y-axis range. X-axis range remain as is.
        /// </summary>
        [Description("Zooms on Y-axis range. X-axis range remain as is.")]
        Vertical,

        /// <summary>
        /// Zooms on X and Y-axis.
        /// </summary>
        [Description("Zooms on X and Y-axis.")]
        HorizontalAndVertical,

        /// <summary>
        /// Zooms on X-axis, around X-axis ZoomOrigin value. 
        /// Y-axis range will be set by mouse start and end coordinates.
        /// </summary>
        [Description("Zooms on X-axis, around X-axis ZoomOrigin value. Y-axis range will be set by mouse start and end coordinates.")]
        AboutXAxisZoomOrigin,

        /// <summary>
        /// Zooms on Y-axis, around Y-axis ZoomOrigin value. 
        /// X-axis range will be set by mouse start and end coordinates.
        /// </summary>
        [Description("Zooms on Y-axis, around Y-axis ZoomOrigin value. X-axis range will be set by mouse start and end coordinates.")]
        AboutYAxisZoomOrigin,

        /// <summary>
        /// Zooms on both X- and Y-axis about axes ZoomOrigin values.
        /// </summary>
        [Description("Zooms on both X- and Y-axis about axes ZoomOrigin values.")]
        AboutXYZoomOrigin
    }
}

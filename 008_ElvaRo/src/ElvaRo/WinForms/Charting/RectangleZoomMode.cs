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

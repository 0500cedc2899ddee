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
    /// Result of a persistent rendering operation.
    /// </summary>
    public enum PersistentRenderingResult
    {
        /// <summary>
        /// Operation succeeded.
        /// </summary>
        Ok,

        /// <summary>
        /// X-axis scrolling mode of the series is not valid for the operation.
        /// </summary>
        InvalidXAxisScrollingModeInSeries,

        /// <summary>
        /// Owner view is not valid.
        /// </summary>
        InvalidOwnerView,

        /// <summary>
        /// X-axis is not valid.
        /// </summary>
        InvalidXAxis
    }
}

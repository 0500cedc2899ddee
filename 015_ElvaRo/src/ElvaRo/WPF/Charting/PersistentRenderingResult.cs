// PersistentRenderingResult: joined from 016_ElvaRo/src/WPF/BindableCharting/PersistentRenderingResult.cs (the 016_ElvaRo flavour's copy); 015 and 023 hold none.
// Joined from 015_ElvaRo/src/ElvaRo/WPF/Charting/PersistentRenderingResult.cs (this flavour holds no copy), adapted to ElvaRo.WPF.Charting.
// PersistentRenderingResult: joined from 008_ElvaRo/src/ElvaRo/WinForms/Charting/PersistentRenderingResult.cs (the 008_ElvaRo flavour's copy); 015 and 023 hold none.
// PersistentRenderingResult: joined from 018_ElvaRoWPFChartingMVVM/src/Enums.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 008 and 011 hold none.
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
        InvalidXAxis,

        /// <summary>
        /// The chart has no rendering device for the operation.
        /// </summary>
        NoRenderingDevice
    }
}

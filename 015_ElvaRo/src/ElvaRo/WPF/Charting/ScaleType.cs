// ScaleType: joined from 016_ElvaRo/src/WPF/BindableCharting/ScaleType.cs (the 016_ElvaRo flavour's copy); 015 and 023 hold none.
// Joined from 015_ElvaRo/src/ElvaRo/WPF/Charting/ScaleType.cs (this flavour holds no copy), adapted to ElvaRo.WPF.Charting.
// ScaleType: joined from 008_ElvaRo/src/ElvaRo/WinForms/Charting/ScaleType.cs (the 008_ElvaRo flavour's copy); 015 and 023 hold none.
// ScaleType: joined from 018_ElvaRoWPFChartingMVVM/src/Enums.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 008 and 011 hold none.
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
    /// Axis scale type.
    /// </summary>
    [Description("Axis scale type.")]
    public enum ScaleType
    {
        /// <summary>
        /// Linear scale.
        /// </summary>
        [Description("Linear scale.")]
        Linear,

        /// <summary>
        /// Logarithmic scale.
        /// </summary>
        [Description("Logarithmic scale.")]
        Logarithmic
    }
}

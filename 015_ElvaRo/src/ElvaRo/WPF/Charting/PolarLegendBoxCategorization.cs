// PolarLegendBoxCategorization: joined from 016_ElvaRo/src/WPF/BindableCharting/PolarLegendBoxCategorization.cs (the 016_ElvaRo flavour's copy); 015 and 023 hold none.
// Joined from 015_ElvaRo/src/ElvaRo/WPF/Charting/PolarLegendBoxCategorization.cs (this flavour holds no copy), adapted to ElvaRo.WPF.Charting.
// PolarLegendBoxCategorization: joined from 008_ElvaRo/src/ElvaRo/WinForms/Charting/PolarLegendBoxCategorization.cs (the 008_ElvaRo flavour's copy); 015 and 023 hold none.
// PolarLegendBoxCategorization: joined from 018_ElvaRoWPFChartingMVVM/src/Enums.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 008 and 011 hold none.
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
    /// Polar legend box items categorization.
    /// </summary>
    [Description("Polar legend box items categorization.")]
    public enum PolarLegendBoxCategorization
    {
        /// <summary>
        /// No categorization.
        /// </summary>
        [Description("No categorization.")]
        None,

        /// <summary>
        /// Categorization by axes.
        /// </summary>
        [Description("Categorization by axes.")]
        Axes,

        /// <summary>
        /// Categorization by series type.
        /// </summary>
        [Description("Categorization by series type.")]
        SeriesType
    }
}

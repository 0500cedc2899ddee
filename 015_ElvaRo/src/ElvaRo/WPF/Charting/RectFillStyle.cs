// RectFillStyle: joined from 016_ElvaRo/src/WPF/BindableCharting/RectFillStyle.cs (the 016_ElvaRo flavour's copy); 015 and 023 hold none.
// Joined from 015_ElvaRo/src/ElvaRo/WPF/Charting/RectFillStyle.cs (this flavour holds no copy), adapted to ElvaRo.WPF.Charting.
// RectFillStyle: joined from 008_ElvaRo/src/ElvaRo/WinForms/Charting/RectFillStyle.cs (the 008_ElvaRo flavour's copy); 015 and 023 hold none.
// RectFillStyle: joined from 018_ElvaRoWPFChartingMVVM/src/Enums.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 008 and 011 hold none.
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
    /// Rectangle fill style.
    /// </summary>
    [Description("Rectangle fill style.")]
    public enum RectFillStyle
    {
        /// <summary>
        /// No fill.
        /// </summary>
        [Description("No fill.")]
        None,

        /// <summary>
        /// Color, gradient or solid.
        /// </summary>
        [Description("Color, gradient or solid.")]
        ColorOnly,

        /// <summary>
        /// Bitmap is drawn op top of the gradient color. 
        /// </summary>
        [Description("Bitmap is drawn op top of the gradient color. ")]
        Bitmap,

        /// <summary>
        /// Gradient color is drawn on top of the Bitmap.
        /// </summary>
        [Description("Gradient color is drawn on top of the Bitmap.")]
        ColorOverBitmap,
        // Names other flavours and the programs use for the same member (008 LanneRen.17 / 018 LightningChart.9 NoFill = 015 LightningChart.10 None).
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)] NoFill = None,
        Off = None, // alias: 021 TradingChart.2.xaml.cs:178
        Color = ColorOnly, // alias: 021 indicators and drawing tools
    }
}

// Regression: joined from 016_ElvaRo/src/WPF/BindableCharting/Regression.cs (the 016_ElvaRo flavour's copy); 015 and 023 hold none.
// Joined from 015_ElvaRo/src/ElvaRo/WPF/Charting/Regression.cs (this flavour holds no copy), adapted to ElvaRo.WPF.Charting.
// Regression: joined from 008_ElvaRo/src/ElvaRo/WinForms/Charting/Regression.cs (the 008_ElvaRo flavour's copy); 015 and 023 hold none.
// Regression: joined from 018_ElvaRoWPFChartingMVVM/src/Enums.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 008 and 011 hold none.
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
    /// Regression type.
    /// </summary>
    [Description("Regression type.")]
    public enum Regression
    {
        /// <summary>
        /// No regression.
        /// </summary>
        [Description("No regression.")]
        None,

        /// <summary>
        /// Line fit.
        /// </summary>
        [Description("Line fit.")]
        LineFit,

        /// <summary>
        /// Polynomial fit.
        /// </summary>
        [Description("Polynomial fit.")]
        PolynomialFit
    }
}

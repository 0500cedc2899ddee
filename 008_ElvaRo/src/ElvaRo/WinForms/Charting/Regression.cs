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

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
    /// CSV file export separator.
    /// </summary>
    [Description("CSV file export separator.")]
    public enum SeparatorCSV
    {
        /// <summary>
        /// Use comma as value separator, and point as decimal separator.
        /// </summary>
        [Description("Use comma as value separator, and point as decimal separator.")]
        Comma,

        /// <summary>
        /// Use semicolon as value separator, and comma as decimal separator.
        /// </summary>
        [Description("Use semicolon as value separator, and comma as decimal separator.")]
        Semicolon,

        /// <summary>
        /// Decimal separator is detected from system settings. If it's comma, a semicolon
        /// is used as value separator. Else a comma is used as value separator.
        /// </summary>
        [Description("Decimal separator is detected from system settings. If it's comma, a semicolon is used as value separator. Else a comma is used as value separator.")]
        Auto
    }
}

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
    /// Polygon title horizontal alignment.
    /// </summary>
    [Description("Polygon title horizontal alignment.")]
    public enum PolygonTitleAlignmentHorizontal
    {
        /// <summary>
        /// Align left.
        /// </summary>
        [Description("Align left.")]
        Left = 1,

        /// <summary>
        /// Align center.
        /// </summary>
        [Description("Align center.")]
        Center = 2,

        /// <summary>
        /// Align to center of gravity.
        /// </summary>
        [Description("Align to center of gravity.")]
        CenterOfGravity = 5,

        /// <summary>
        /// Align right.
        /// </summary>
        [Description("Align right.")]
        Right = 3,
        Gravitation = CenterOfGravity
    }
}

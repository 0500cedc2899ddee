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
    /// Polygon title vertical alignment.
    /// </summary>
    [Description("Polygon title vertical alignment.")]
    public enum PolygonTitleAlignmentVertical
    {
        /// <summary>
        /// Align top.
        /// </summary>
        [Description("Align top.")]
        Top = 3,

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
        /// Align bottom.
        /// </summary>
        [Description("Align bottom.")]
        Bottom = 1,
        Gravitation = CenterOfGravity
    }
}

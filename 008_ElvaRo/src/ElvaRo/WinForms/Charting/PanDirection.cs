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
    /// Pan direction.
    /// </summary>
    [Description("Pan direction.")]
    public enum PanDirection
    {
        /// <summary>
        /// Horizontal pan only.
        /// </summary>
        [Description("Horizontal pan only.")]
        Horizontal,

        /// <summary>
        /// Vertical pan only.
        /// </summary>
        [Description("Vertical pan only.")]
        Vertical,

        /// <summary>
        /// Pan in horizontal and vertical direction.
        /// </summary>
        [Description("Pan in horizontal and vertical direction.")]
        Both
    }
}

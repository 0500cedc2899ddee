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
    /// Flags specifying point movement dimension.
    /// </summary>
    [Flags]
    [Description("Flags specifying point movement dimension.")]
    public enum MovementDimension
    {
        /// <summary>
        /// Move on X dimension.
        /// </summary>
        [Description("Move on X dimension.")]
        X = 0x01,

        /// <summary>
        /// Move on Y dimension.
        /// </summary>
        [Description("Move on Y dimension.")]
        Y = 0x02,

        /// <summary>
        /// Move on Z dimension.
        /// </summary>
        [Description("Move on Z dimension.")]
        Z = 0x04
    }
}

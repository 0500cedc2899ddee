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
    /// 3D plane orientation for Z-axis.
    /// </summary>
    [Description("3D plane orientation for Z-axis.")]
    public enum PlaneZAxis3D
    {
        /// <summary>
        /// Plane in X - Z direction.
        /// </summary>
        [Description("Plane in X - Z direction.")]
        XZ,

        /// <summary>
        /// Plane in Y - Z direction.
        /// </summary>
        [Description("Plane in Y - Z direction.")]
        YZ
    }
}

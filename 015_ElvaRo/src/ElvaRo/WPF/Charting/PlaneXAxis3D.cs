// PlaneXAxis3D: joined from 016_ElvaRo/src/WPF/BindableCharting/PlaneXAxis3D.cs (the 016_ElvaRo flavour's copy); 015 and 023 hold none.
// Joined from 015_ElvaRo/src/ElvaRo/WPF/Charting/PlaneXAxis3D.cs (this flavour holds no copy), adapted to ElvaRo.WPF.Charting.
// PlaneXAxis3D: joined from 008_ElvaRo/src/ElvaRo/WinForms/Charting/PlaneXAxis3D.cs (the 008_ElvaRo flavour's copy); 015 and 023 hold none.
// PlaneXAxis3D: joined from 018_ElvaRoWPFChartingMVVM/src/Enums.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 008 and 011 hold none.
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
    /// 3D plane orientation for X-axis.
    /// </summary>
    [Description("3D plane orientation for X-axis.")]
    public enum PlaneXAxis3D
    {
        /// <summary>
        /// Plane in X - Y direction.
        /// </summary>
        [Description("Plane in X - Y direction.")]
        XY,

        /// <summary>
        /// Plane in X - Z direction.
        /// </summary>
        [Description("Plane in X - Z direction.")]
        XZ
    }
}

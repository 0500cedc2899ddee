// PointsRenderOptimization3D: joined from 008_ElvaRo/src/ElvaRo/WinForms/Charting/PointsRenderOptimization3D.cs (the 008_ElvaRo flavour's copy); 015 and 023 hold none.
// PointsRenderOptimization3D: joined from 018_ElvaRoWPFChartingMVVM/src/Enums.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 008 and 011 hold none.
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
    /// Points rendering optimization.
    /// </summary>
    [Description("Points rendering optimization.")]
    public enum PointsRenderOptimization3D
    {
        /// <summary>
        /// No optimization, use point style.
        /// </summary>
        [Description("No optimization, use point style.")]
        None,

        /// <summary>
        /// Render points as pixels (1x1 points), to gain improvement in performance.
        /// </summary>
        [Description("Render points as pixels (1x1 points), to gain improvement in performance.")]
        Pixels,
    }
}

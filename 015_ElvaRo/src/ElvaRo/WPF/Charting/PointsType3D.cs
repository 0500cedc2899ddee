// PointsType3D: joined from 008_ElvaRo/src/ElvaRo/WinForms/Charting/PointsType3D.cs (the 008_ElvaRo flavour's copy); 015 and 023 hold none.
// PointsType3D: joined from 018_ElvaRoWPFChartingMVVM/src/Enums.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 008 and 011 hold none.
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
    /// 3D point storage kinds. Points is value 0 and is the default. The compact kinds follow it,
    /// so reordering would change which kind unset fields get.
    /// </summary>
    public enum PointsType3D
    {
        /// <summary>
        /// Points.
        /// </summary>
        [Description("Points.")]
        Points,

        /// <summary>
        /// Compact points, to save memory. Not applicable with fully bindable chart.
        /// </summary>
        [Description("Compact points, to save memory. Not applicable with fully bindable chart.")]
        CompactPoints,

        /// <summary>
        /// Colored compact points, to save memory. Not applicable with fully bindable chart.
        /// </summary>
        [Description("Colored compact points, to save memory. Not applicable with fully bindable chart.")]
        CompactPointsColor
    }
}

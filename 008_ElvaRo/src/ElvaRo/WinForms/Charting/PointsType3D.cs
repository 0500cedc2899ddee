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

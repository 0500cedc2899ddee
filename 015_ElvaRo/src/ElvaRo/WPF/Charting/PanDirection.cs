// PanDirection: joined from 016_ElvaRo/src/WPF/BindableCharting/PanDirection.cs (the 016_ElvaRo flavour's copy); 015 and 023 hold none.
// Joined from 015_ElvaRo/src/ElvaRo/WPF/Charting/PanDirection.cs (this flavour holds no copy), adapted to ElvaRo.WPF.Charting.
// PanDirection: joined from 008_ElvaRo/src/ElvaRo/WinForms/Charting/PanDirection.cs (the 008_ElvaRo flavour's copy); 015 and 023 hold none.
// PanDirection: joined from 018_ElvaRoWPFChartingMVVM/src/Enums.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 008 and 011 hold none.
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

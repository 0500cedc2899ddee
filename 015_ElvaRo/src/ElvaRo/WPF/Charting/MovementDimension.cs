// MovementDimension: joined from 016_ElvaRo/src/WPF/BindableCharting/MovementDimension.cs (the 016_ElvaRo flavour's copy); 015 and 023 hold none.
// Joined from 015_ElvaRo/src/ElvaRo/WPF/Charting/MovementDimension.cs (this flavour holds no copy), adapted to ElvaRo.WPF.Charting.
// MovementDimension: joined from 008_ElvaRo/src/ElvaRo/WinForms/Charting/MovementDimension.cs (the 008_ElvaRo flavour's copy); 015 and 023 hold none.
// MovementDimension: joined from 018_ElvaRoWPFChartingMVVM/src/Enums.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 008 and 011 hold none.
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

// PaletteType: joined from 008_ElvaRo/src/ElvaRo/WinForms/Charting/PaletteType.cs (the 008_ElvaRo flavour's copy); 015 and 023 hold none.
// PaletteType: joined from 018_ElvaRoWPFChartingMVVM/src/Enums.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 008 and 011 hold none.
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
    /// Palette type.
    /// </summary>
    [Description("Palette type.")]
    public enum PaletteType
    {
        /// <summary>
        /// Uniform colored palette, clear steps.
        /// </summary>
        [Description("Uniform colored palette, clear steps.")]
        Uniform,

        /// <summary>
        /// Gradient palette, smooth steps.
        /// </summary>
        [Description("Gradient palette, smooth steps.")]
        Gradient,
        // Names other flavours and the programs use for the same member (008 LanneRen.29 / 011 LightningChart.21 test Steps with only Uniform/Gradient declared).
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)] Steps = Uniform,
    }
}

// Joined from 015_ElvaRo/src/ElvaRo/WPF/Charting/WaterfallContourLineType.cs (this flavour holds no copy), adapted to ElvaRo.WPF.BindableCharting.
// WaterfallContourLineType: joined from 008_ElvaRo/src/ElvaRo/WinForms/Charting/WaterfallContourLineType.cs (the 008_ElvaRo flavour's copy); 015 and 023 hold none.
// WaterfallContourLineType: joined from 018_ElvaRoWPFChartingMVVM/src/Enums.2.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 008 and 011 hold none.
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System;

namespace ElvaRo.WPF.BindableCharting
{
    /// <summary>
    /// Waterfall series contour line type.
    /// </summary>
    [Description("Waterfall series contour line type.")]
    public enum WaterfallContourLineType : int
    {
        [Description("No contour line.")]
        None = 0,
        [Description("Performance optimized thin zone at palette step edge.")]
        FastColorZones = 1,
        [Description("Performance optimized thin zone at palette step edge, various colors set by the palette.")]
        FastPalettedZones = 2
    }
}

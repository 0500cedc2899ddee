// WaterfallContourLineType: joined from 018_ElvaRoWPFChartingMVVM/src/Enums.2.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 008 and 011 hold none.
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System;

namespace ElvaRo.WinForms.Charting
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

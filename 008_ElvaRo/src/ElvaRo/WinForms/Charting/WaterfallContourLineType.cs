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

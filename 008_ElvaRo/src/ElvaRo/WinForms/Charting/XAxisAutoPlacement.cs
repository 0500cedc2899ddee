// XAxisAutoPlacement: joined from 018_ElvaRoWPFChartingMVVM/src/Enums.2.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 008 and 011 hold none.
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// X-axis auto placement locations related to chart draw area.
    /// </summary>
    [Description("X-axis auto placement locations related to chart draw area.")]
    public enum XAxisAutoPlacement
    {
        /// <summary>
        /// Explicit is the last member (5); the side it uses comes from
        /// XAxisExplicitAutoPlacementSide.
        /// </summary>
        Off,
        AllBottom,
        AllTop,
        BottomThenTop,
        TopThenBottom,
        Explicit
    }
}

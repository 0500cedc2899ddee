// Joined from 015_ElvaRo/src/ElvaRo/WPF/Charting/XAxisAutoPlacement.cs (this flavour holds no copy), adapted to ElvaRo.WPF.BindableCharting.
// XAxisAutoPlacement: joined from 008_ElvaRo/src/ElvaRo/WinForms/Charting/XAxisAutoPlacement.cs (the 008_ElvaRo flavour's copy); 015 and 023 hold none.
// XAxisAutoPlacement: joined from 018_ElvaRoWPFChartingMVVM/src/Enums.2.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 008 and 011 hold none.
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System;

namespace ElvaRo.WPF.BindableCharting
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

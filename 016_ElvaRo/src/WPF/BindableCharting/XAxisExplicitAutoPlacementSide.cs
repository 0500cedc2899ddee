// Joined from 015_ElvaRo/src/ElvaRo/WPF/Charting/XAxisExplicitAutoPlacementSide.cs (this flavour holds no copy), adapted to ElvaRo.WPF.BindableCharting.
// XAxisExplicitAutoPlacementSide: joined from 008_ElvaRo/src/ElvaRo/WinForms/Charting/XAxisExplicitAutoPlacementSide.cs (the 008_ElvaRo flavour's copy); 015 and 023 hold none.
// XAxisExplicitAutoPlacementSide: joined from 018_ElvaRoWPFChartingMVVM/src/Enums.2.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 008 and 011 hold none.
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System;

namespace ElvaRo.WPF.BindableCharting
{
    /// <summary>
    /// X-axis explicit automatic location.
    /// </summary>
    [Description("X-axis explicit automatic location.")]
    public enum XAxisExplicitAutoPlacementSide
    {
        Top,
        Bottom
    }
}

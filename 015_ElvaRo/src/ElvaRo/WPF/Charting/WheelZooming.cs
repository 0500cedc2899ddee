// WheelZooming: joined from 008_ElvaRo/src/ElvaRo/WinForms/Charting/WheelZooming.cs (the 008_ElvaRo flavour's copy); 015 and 023 hold none.
// WheelZooming: joined from 018_ElvaRoWPFChartingMVVM/src/Enums.2.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 008 and 011 hold none.
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System;

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// Wheel zooming.
    /// </summary>
    [Description("Wheel zooming.")]
    public enum WheelZooming
    {
        [Description("Wheel zoom is disabled")]
        Off = 0,
        [Description("Horizontal zoom only.")]
        Horizontal = 1,
        [Description("Vertical zoom only.")]
        Vertical = 2,
        [Description("Zoom in horizontal and vertical direction.")]
        HorizontalAndVertical = 3,
        Both = HorizontalAndVertical, // alias: 021 TradingChart.6.cs:277
    }
}

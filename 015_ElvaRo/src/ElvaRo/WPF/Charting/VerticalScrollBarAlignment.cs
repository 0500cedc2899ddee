// VerticalScrollBarAlignment: joined from 008_ElvaRo/src/ElvaRo/WinForms/Charting/VerticalScrollBarAlignment.cs (the 008_ElvaRo flavour's copy); 015 and 023 hold none.
// VerticalScrollBarAlignment: joined from 018_ElvaRoWPFChartingMVVM/src/Enums.2.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 008 and 011 hold none.
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System;

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// Vertical scroll bar alignment.
    /// </summary>
    [Description("Vertical scroll bar alignment.")]
    public enum VerticalScrollBarAlignment
    {
        [Description("No alignment.")]
        None = 0,
        [Description("Scrollbar is vertically aligned to the right of the graph area.")]
        RightToGraph = 1,
        [Description("Scrollbar is vertically aligned to the center of the graph area.")]
        GraphCenter = 2,
        [Description("Scrollbar is vertically aligned to the left of the the graph area.")]
        LeftToGraph = 3
    }
}

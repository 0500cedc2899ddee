using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System;

namespace ElvaRo.WinForms.Charting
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

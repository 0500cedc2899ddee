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

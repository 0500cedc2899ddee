using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Y-axis auto placement locations related to chart draw area.
    /// </summary>
    [Description("Y-axis auto placement locations related to chart draw area.")]
    public enum YAxisAutoPlacement
    {
        /// <summary>
        /// Explicit (5) uses YAxisExplicitAutoPlacementSide to choose the side.
        /// </summary>
        Off,
        AllLeft,
        AllRight,
        LeftThenRight,
        RightThenLeft,
        Explicit
    }
}

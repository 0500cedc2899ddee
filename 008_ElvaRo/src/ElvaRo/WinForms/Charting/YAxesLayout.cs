using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Y-axis arrangement mode, when there's several Y-axes defined.
    /// </summary>
    [Description("Y-axis arrangement mode, when there's several Y-axes defined.")]
    public enum YAxesLayout
    {
        /// <summary>
        /// Starts at 1, so default(YAxesLayout) is 0 and not a named layout.
        /// </summary>
        [Description("Stack Y-axes.")]
        Stacked = 1,
        [Description("Layered Y-axes.")]
        Layered = 2,
        [Description("Segmented Y-axes.")]
        Segmented = 3
    }
}

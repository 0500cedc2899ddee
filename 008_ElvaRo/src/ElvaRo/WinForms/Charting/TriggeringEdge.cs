using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Triggering edge direction.
    /// </summary>
    [Description("Triggering edge direction.")]
    public enum TriggeringEdge : int
    {
        /// <summary>
        /// Raising is 0, so the default edge is the rising one.
        /// </summary>
        [Description("Raising edge.")]
        Raising = 0,
        [Description("Falling edge.")]
        Falling = 1
    }
}

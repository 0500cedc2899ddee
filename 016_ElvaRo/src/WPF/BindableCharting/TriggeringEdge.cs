using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System;

namespace ElvaRo.WPF.BindableCharting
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
        Falling = 1,
        /// <summary> Another name the chart code uses for Raising (same value). </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        Rising = Raising,
        /// <summary> Another name the chart code uses for Raising (same value). </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        Positive = Raising,
    }
}

// Joined from 015_ElvaRo/src/ElvaRo/WPF/Charting/TriggeringEdge.cs (this flavour holds no copy), adapted to ElvaRo.WPF.BindableCharting.
// TriggeringEdge: joined from 008_ElvaRo/src/ElvaRo/WinForms/Charting/TriggeringEdge.cs (the 008_ElvaRo flavour's copy); 015 and 023 hold none.
// TriggeringEdge: joined from 018_ElvaRoWPFChartingMVVM/src/Enums.2.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 008 and 011 hold none.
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

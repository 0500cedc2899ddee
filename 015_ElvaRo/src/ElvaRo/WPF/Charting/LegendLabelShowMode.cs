// LegendLabelShowMode: joined from 016_ElvaRo/src/WPF/BindableCharting/LegendLabelShowMode.cs (the 016_ElvaRo flavour's copy); 015 and 023 hold none.
// Joined from 017_ElvaRo/src/ElvaRo/WPF/ChartingMVVM/LCEnums.cs (this flavour holds no copy), adapted to ElvaRo.WPF.Charting.
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// Legend label step showing mode.
    /// </summary>
    public enum LegendLabelShowMode
    {
        /// <summary>Label appear according to the step of the series amplitude value.</summary>
        [System.ComponentModel.Description("Depends on step values (linear).")]
        ValueDepended = 0,
        /// <summary>Label appear according to the logarithmic step of the series amplitude value.</summary>
        [System.ComponentModel.Description("Depends on logarithmical step values.")]
        ValueDependedLogarithmical = 1,
        /// <summary>Labels appear so that all are equally apportioned on a rank, so numerical value of a step and distance between labels can vary.</summary>
        [System.ComponentModel.Description("Steps are allocated equally.")]
        EquidistantAllocation = 2
    }
}

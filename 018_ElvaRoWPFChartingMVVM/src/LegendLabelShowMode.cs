// LegendLabelShowMode: joined from 016_ElvaRo/src/WPF/BindableCharting/LegendLabelShowMode.cs (017's copy, adapted there);
// 017 holds it only inside LCEnums.cs beside enums that 018 holds, so that file stays out. Namespace ElvaRo.WPF.ChartingMVVM.
// Joined from 017_ElvaRo/src/ElvaRo/WPF/ChartingMVVM/LCEnums.cs (this flavour holds no copy), adapted to ElvaRo.WPF.ChartingMVVM.
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.ChartingMVVM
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

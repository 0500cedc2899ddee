// LegendLabelShowMode: the palette legend's label allocation mode that the legend-box palette pass (LanneRen.LegendPalette) switches on.
namespace ElvaRo.WinForms.Charting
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

using System.Collections.Generic;
using System.ComponentModel;

namespace ElvaRo.WPF.BindableCharting
{
	/// <summary>
	/// Bars stacking.
	/// </summary>
	[DescriptionAttribute("Bars stacking.")]
	public enum BarsStacking
	{
		/// <summary>
		/// Bars are shown side-by-side.
		/// </summary>
		[DescriptionAttribute("Bars are shown side-by-side.")]
		None,
		/// <summary>
		/// Bars are stacked.
		/// </summary>
		[DescriptionAttribute("Bars are stacked.")]
		Stack,
		/// <summary>
		/// Bars are stacked and stretched to produce certain sum.
		/// </summary>
		[DescriptionAttribute("Bars are stacked and stretched to produce certain sum.")]
		StackStretchToSum,
		/// <summary> Names the chart's bar code tests for the side-by-side mode (LightningChart.WallsAndBarGroups/BarSeriesVerticalGdi, LightningChartWPF). </summary>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		Overlap = None,
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		Normal = None,
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		Plane = None
	}
}

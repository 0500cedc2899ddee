using System.Collections.Generic;
using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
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
		Overlap = None
	}
}

// BarsGrouping: joined from 018_ElvaRoWPFChartingMVVM/src/BarsGrouping.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 015 and 023 hold none.
using System.ComponentModel;

namespace ElvaRo.WPF.Charting
{
	/// <summary>
	/// Bars grouping.
	/// </summary>
	[DescriptionAttribute("Bars grouping.")]
	public enum BarsGrouping
	{
		/// <summary>
		/// Bars are drawn grouped by their indices.
		/// </summary>
		[DescriptionAttribute("Bars are drawn grouped by their indices.")]
		ByIndex,
		/// <summary>
		/// Bars are drawn grouped by their indices. Fit bar widths.
		/// </summary>
		[DescriptionAttribute("Bars are drawn grouped by their indices. Fit bar widths.")]
		ByIndexFitWidth,
		/// <summary>
		/// Bars are drawn grouped by their X values.
		/// </summary>
		[DescriptionAttribute("Bars are drawn grouped by their X values.")]
		ByLocation
	}
}

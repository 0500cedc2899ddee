using System.ComponentModel;

namespace ElvaRo.WPF.BindableCharting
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
		ByLocation,
		/// <summary> The name LightningChart.WallsAndBarGroups's group-width chain tests for evenly spaced index groups. </summary>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		ByName = ByIndex
	}
}

using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Enumerator that describes based what method X bars are shown.
	/// </summary>
	[DescriptionAttribute("Bars view grouping for 3D.")]
	public enum BarViewGrouping3D
	{
		/// <summary>
		/// Bars are stacked on index
		/// </summary>
		[DescriptionAttribute("Bars are stacked on index")]
		StackedIndexed = 0,
		/// <summary>
		/// Bars stacked on X value
		/// </summary>
		[DescriptionAttribute("Bars stacked on X value")]
		StackedByXValue,
		/// <summary>
		/// Bars are stacked and stretched to produce certain sum.
		/// </summary>
		[DescriptionAttribute("Bars are stacked and stretched to produce certain sum.")]
		StackedStretchedToSum,
		/// <summary>
		/// Bars are shown next to each other for same index value and fitted to view.
		/// </summary>
		[DescriptionAttribute("Bars are shown next to each other for same index value and fitted to view.")]
		GroupedIndexedFitWidth,
		/// <summary>
		/// Grouped by index.
		/// </summary>
		[DescriptionAttribute("Grouped by index.")]
		GroupedIndexed,
		/// <summary>
		/// Grouped by X value.
		/// </summary>
		[DescriptionAttribute("Grouped by X value.")]
		GroupedByXValue,
		/// <summary>
		/// Bars are shown in near-far view, first series in list nearest and last farthest.
		/// </summary>
		[DescriptionAttribute("Bars are shown in near-far view, first series in list nearest and last farthest.")]
		Manhattan,
	}
}

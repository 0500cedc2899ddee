// BarsTitleHorizontalAlign: joined from 018_ElvaRoWPFChartingMVVM/src/BarsTitleHorizontalAlign.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 015 and 023 hold none.
using System.ComponentModel;

namespace ElvaRo.WPF.Charting
{
	/// <summary>
	/// Bar labels horizontal alignment.
	/// </summary>
	[DescriptionAttribute("Bar labels horizontal alignment.")]
	public enum BarsTitleHorizontalAlign
	{
		/// <summary>
		/// Align to left edge of the bar.
		/// </summary>
		[DescriptionAttribute("Align to left edge of the bar.")]
		BarLeft = 1,
		/// <summary>
		/// Align to center of the bar.
		/// </summary>
		[DescriptionAttribute("Align to center of the bar.")]
		BarCenter = 2,
		/// <summary>
		/// Align to right edge of the bar.
		/// </summary>
		[DescriptionAttribute("Align to right edge of the bar.")]
		BarRight = 3

	}
}

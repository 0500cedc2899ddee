using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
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

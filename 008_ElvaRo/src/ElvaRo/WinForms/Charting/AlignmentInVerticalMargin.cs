using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// LegendBox alignment when rendered vertically on top of each other.
	/// </summary>
	[DescriptionAttribute("LegendBox alignment when rendered vertically on top of each other.")]
	public enum AlignmentInVerticalMargin
	{
		/// <summary>
		/// LegendBox align by left edge.
		/// </summary>
        [DescriptionAttribute("LegendBox align by left edge.")]
		Left,
		/// <summary>
		/// LegendBox aligned at center.
		/// </summary>
        [DescriptionAttribute("LegendBox aligned at center.")]
        Center,
		/// <summary>
		/// LegendBox align by right edge.
		/// </summary>
        [DescriptionAttribute("LegendBox align by right edge.")]
        Right
	}
}

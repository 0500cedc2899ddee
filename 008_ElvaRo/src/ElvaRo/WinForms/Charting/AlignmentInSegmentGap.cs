using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// XY LegendBox alignment between segments.
	/// </summary>
	[DescriptionAttribute("XY LegendBox alignment between segments.")]
	public enum AlignmentInSegmentGap
	{
		/// <summary>
		/// Near.
		/// </summary>
		Near,
		/// <summary>
		/// Center.
		/// </summary>
		Center
	}
}

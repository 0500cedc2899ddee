// AlignmentInSegmentGap: joined from 018_ElvaRoWPFChartingMVVM/src/AlignmentInSegmentGap.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 015 and 023 hold none.
using System.ComponentModel;

namespace ElvaRo.WPF.Charting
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

// AlignmentInSegmentGap: joined from 018_ElvaRoWPFChartingMVVM/src/AlignmentInSegmentGap.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 008 and 011 hold none.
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

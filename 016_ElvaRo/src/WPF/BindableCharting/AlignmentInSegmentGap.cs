// Joined from 018_ElvaRoWPFChartingMVVM/src/AlignmentInSegmentGap.cs (this flavour holds no copy), adapted to ElvaRo.WPF.BindableCharting.
using System.ComponentModel;

namespace ElvaRo.WPF.BindableCharting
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

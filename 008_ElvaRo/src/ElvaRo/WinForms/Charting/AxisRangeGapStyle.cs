// AxisRangeGapStyle: joined from 018_ElvaRoWPFChartingMVVM/src/AxisRangeGapStyle.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 008 and 011 hold none.
using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Style for drawing an axis range gap
	/// </summary>
    public enum AxisRangeGapStyle
    {
		/// <summary>
		/// Empty space.
		/// </summary>
		[DescriptionAttribute("Empty space.")]
		None,
		/// <summary>
		/// Use Fill.
		/// </summary> 
		[DescriptionAttribute("Use Fill.")]
		Fill,
		/// <summary>
		/// Draw diagonal line down: \
		/// </summary>
		[DescriptionAttribute("Draw diagonal line down: \\" )]
		DiagonalLineDown,
		/// <summary>
		/// Draw diagonal line up: /
		/// </summary>
		[DescriptionAttribute("Draw diagonal line up: /")]
		DiagonalLineUp,
		/// <summary>Alias of None ("Empty space."; LanneRen.41's style test, where 016 LanneRen.21:134 tests None).</summary>
		Empty = None,
	}
}

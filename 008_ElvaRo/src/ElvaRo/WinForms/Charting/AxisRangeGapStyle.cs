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
		/// <summary>Alias of None ("Empty space."; LanneRen.ScaleBreakGapGdi's style test).</summary>
		Empty = None,
	}
}

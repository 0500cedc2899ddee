using System.ComponentModel;

namespace ElvaRo.WPF.BindableCharting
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
		/// <summary> Another name the GDI scale-break drawing (LightningChart.PolygonSeriesGdi) compares against for the empty gap;
		/// its Direct3D twin in LanneRen.AxisTitlesAndGaps tests None at the same place (same value as None). </summary>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		Jump = None,
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		Empty = None,
	}
}

// gtbbn: used only by AxisY (GetCurrentPlacementAsState, FromObjectToParameters, originalPlacement), which names it in the
// global namespace.
using ElvaRo.WinForms.Charting;

/// <summary>
/// Placement of a Y axis that the automatic layout may change and later restores: alignment of
/// the title and the units, of the axis, of its major and minor ticks, and the position in percents.
/// </summary>
internal struct gtbbn
{
	/// <summary>Horizontal alignment of the axis title.</summary>
	internal YAxisTitleAlignmentHorizontal dotln;

	/// <summary>Horizontal alignment of the units title.</summary>
	internal YAxisTitleAlignmentHorizontal dotlo;

	/// <summary>Horizontal alignment of the axis.</summary>
	internal AlignmentHorizontal dotlp;

	/// <summary>Alignment of the major ticks.</summary>
	internal Alignment dotlq;

	/// <summary>Alignment of the minor ticks.</summary>
	internal Alignment dotlr;

	/// <summary>Position of the axis in percents.</summary>
	internal double dotls;
}

// ChangeChanged: IntensityGridSeries passes ChangeChanged.XYValue when the cell positions were recalculated and
// ChangeChanged.Outline after a range change; the values are the bits ViewXY.ChildPropertyChanged reads
// (InvalidateFlags): 32 frees the series' draw data, 0 redraws.
namespace ElvaRo.WPF.BindableCharting.SeriesXY
{
	/// <summary>
	/// What a change of an intensity grid series requires from the view.
	/// </summary>
	internal static class ChangeChanged
	{
		/// <summary>Cell positions changed: the series' draw data is built again.</summary>
		internal const uint XYValue = InvalidateFlags.RefreshView;

		/// <summary>The outline (range) changed: a redraw.</summary>
		internal const uint Outline = InvalidateFlags.None;
	}
}

// RegenFlags: IntensityGridSeriesPolar and PointLineSeriesPolar pass RegenFlags.DrawData or RegenFlags.None to
// InvalidateChart(uint); ViewRoundBase.ChildPropertyChanged frees the series' draw data on 32.
namespace ElvaRo.WPF.BindableCharting.SeriesPolar
{
	/// <summary>
	/// What a changed setting of a polar series requires from the view.
	/// </summary>
	internal static class RegenFlags
	{
		/// <summary>Only a redraw.</summary>
		internal const uint None = 0;

		/// <summary>The series' draw data is built again.</summary>
		internal const uint DrawData = (uint)ElvaRo.Common.InternalEnums.PropertyApplyFlags.MARGINS_CHANGED;
	}
}

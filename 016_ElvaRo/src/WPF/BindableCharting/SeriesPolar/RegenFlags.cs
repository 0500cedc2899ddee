// RegenFlags: declared in no part. Written from its callers (IntensityGridSeriesPolar, PointLineSeriesPolar), which pass
// RegenFlags.DrawData or RegenFlags.None to InvalidateChart(uint). The values are the bits the receiving round view
// reads (ViewRoundBase.ChildPropertyChanged): a series whose draw properties changed has its draw data freed.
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
		internal const uint DrawData = (uint)ElvaRo.Common.InternalEnums.PropertyApplyFlags.DRAWPROPS_CHANGED;
	}
}

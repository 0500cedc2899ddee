// UpdateStatus: DigitalLineSeries passes UpdateStatus.UpdateDirectXData
// to InvalidateChart when its data or layout changed; the value is the bit with which ViewXY.ChildPropertyChanged frees a
// series' draw data (32), so that the next frame builds it again.
namespace ElvaRo.WPF.BindableCharting.SeriesXY
{
	/// <summary>
	/// What a change of a series needs from the view.
	/// </summary>
	internal static class UpdateStatus
	{
		/// <summary>The series' draw data is built again.</summary>
		internal const uint UpdateDirectXData = 32;
	}
}

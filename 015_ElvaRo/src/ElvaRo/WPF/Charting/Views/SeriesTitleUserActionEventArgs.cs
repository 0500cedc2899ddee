namespace ElvaRo.WPF.Charting.Views
{
	/// <summary> Contains information about selecting a series title. </summary>
	public class SeriesTitleUserActionEventArgs : ChartEventArgs
	{
		/// <summary> Associated series object. </summary>
		public UserInteractiveObject Series;

		/// <summary>
		/// Input device data from the action on the series title.
		/// </summary>
		public UserInteractiveDeviceEventArgs UserEventArguments;
	}
}

using System;

namespace ElvaRo.WPF.Charting.Views
{
	/// <summary> Contains information about checkbox checked event. </summary>
	public class CheckBoxStateChangedEventArgs : ChartEventArgs
	{
		/// <summary> Boolean value for checkbox state. </summary>
		public bool IsChecked;

		/// <summary> Associated series object. </summary>
		public UserInteractiveObject Series;
	}
}

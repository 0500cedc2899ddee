namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Arguments for event that is raised when <see cref="LightningChart.TotalChartCount"/> property value is changed. 
	/// With this different objects can be size based on amount of <see cref="LightningChart"/> in the app.
	/// </summary>
	public class TotalChartCountChangedEventArgs : ChartEventArgs
	{
		/// <summary>
		/// Amount of charts in memory.
		/// </summary>
		public int Count;
	}
}

namespace ElvaRo.WPF.BindableCharting.ChartManager
{
	/// <summary>
	/// Change codes that ChartManager passes to a chart's ChildPropertyChanged when a series is dragged
	/// from one chart to another (written from ChartManager's calls; no file declares it). The value is
	/// the one the 011 and 015 ChartManager twins pass at the same calls (16, 0x10).
	/// </summary>
	internal enum TreeNodePropertyID : uint
	{
		/// <summary>
		/// A series left or joined the chart: the chart redraws.
		/// </summary>
		Chart_ChartChanged = 16
	}
}

namespace ElvaRo.WPF.BindableCharting.ChartManager
{
	/// <summary>
	/// Change codes that ChartManager passes to a chart's ChildPropertyChanged when a series is dragged
	/// from one chart to another.
	/// </summary>
	internal enum TreeNodePropertyID : uint
	{
		/// <summary>
		/// A series left or joined the chart: the chart redraws.
		/// </summary>
		Chart_ChartChanged = 16
	}
}

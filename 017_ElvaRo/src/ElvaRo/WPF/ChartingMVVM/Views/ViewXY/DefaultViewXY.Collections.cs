namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{

	#region LineSeriesCursorCollection
	/// <summary>
	/// Collection of line-series cursors.
	/// </summary>
	public class LineSeriesCursorCollection : ChildObjectCollection<LineSeriesCursor >
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public LineSeriesCursorCollection()	: base(){}
	}
	#endregion

	#region DigitalLineSeriesCollection
	/// <summary>
	/// A collection of automatically tuned digital line-series.
	/// </summary>
	public class DigitalLineSeriesCollection : ChildObjectCollection<ElvaRo.WPF.ChartingMVVM.SeriesXY.DigitalLineSeries >
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public DigitalLineSeriesCollection() : base() {}
	}
	#endregion
	#region LiteLineSeriesCollection
	/// <summary>
	/// A collection of automatically tuned line-series with basic data set.
	/// </summary>
	public class LiteLineSeriesCollection : ChildObjectCollection< ElvaRo.WPF.ChartingMVVM.SeriesXY.LiteLineSeries >
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public LiteLineSeriesCollection()	: base() {}
	}
	#endregion

}

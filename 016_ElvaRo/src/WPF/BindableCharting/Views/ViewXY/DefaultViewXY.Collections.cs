// Joined from 017_ElvaRo/src/ElvaRo/WPF/ChartingMVVM/Views/ViewXY/DefaultViewXY.Collections.cs (this flavour holds no copy), adapted to ElvaRo.WPF.BindableCharting.
namespace ElvaRo.WPF.BindableCharting.Views.ViewXY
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
	public class DigitalLineSeriesCollection : ChildObjectCollection<ElvaRo.WPF.BindableCharting.SeriesXY.DigitalLineSeries >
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
	public class LiteLineSeriesCollection : ChildObjectCollection< ElvaRo.WPF.BindableCharting.SeriesXY.LiteLineSeries >
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public LiteLineSeriesCollection()	: base() {}
	}
	#endregion

}

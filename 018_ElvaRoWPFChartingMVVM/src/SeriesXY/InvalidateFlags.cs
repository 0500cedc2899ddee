// InvalidateFlags: Band and ViewBase use it (the values follow ViewXY.ChartNodeInternals's ChildPropertyChanged: 32 draw data, 64 legend box icon).
namespace ElvaRo.WPF.ChartingMVVM
{
	/// <summary>
	/// Change flags that XY series (Band, PointLineSeries) pass to InvalidateChart. The values follow
	/// ViewXY.ChildPropertyChanged: 32 frees the series' own draw data, 64 its legend box icon.
	/// </summary>
	internal static class InvalidateFlags
	{
		/// <summary>
		/// A plain redraw.
		/// </summary>
		internal const uint None = 0;
		/// <summary>
		/// The series' drawing changed: its draw data is rebuilt.
		/// </summary>
		internal const uint RefreshView = 32;
		/// <summary>
		/// Data shown in the legend box changed: the series' legend box icon is rebuilt.
		/// </summary>
		internal const uint Data = 64;
		/// <summary>
		/// An event handler asked to skip rendering for this change.
		/// </summary>
		internal const uint CancelRendering = 32768;
	}
}

// ChangeTypes, ViewXYInvalidationFlags, Events.EvtCmnFlags: declared in no part. Written from their callers
// (FreeformPointLineSeries, SampleDataBlockSeries, LiteLineSeries, PointDouble2DCollection), which pass them to
// InvalidateChart/ChildPropertyChanged(uint) or as a collection's change flag. The values are this flavour's change
// flags as ViewXY.ChildPropertyChanged reads them (32 frees the series' draw data, 0 is a plain redraw) and the numbers
// the twins pass at the same statements (015/017 FreeformPointLineSeries Clear/IndividualPointColoring: 0; 017
// LiteLineSeries points set: 32, LimitYToStackSegment: 0; every XY point collection of this flavour: 32).
namespace ElvaRo.WPF.BindableCharting.SeriesXY
{
	/// <summary>
	/// Change flags a freeform series hands to the chart when a setting is changed.
	/// </summary>
	internal static class ChangeTypes
	{
		/// <summary>A setting changed: a plain redraw.</summary>
		internal const uint PropertyChangedByUser = 0;
	}

	/// <summary>
	/// Change flags a sample data block series hands to the chart.
	/// </summary>
	internal static class ViewXYInvalidationFlags
	{
		/// <summary>The samples or their X mapping changed: the series' drawing is built again.</summary>
		internal const uint DetailLevel = 32;
	}
}

namespace ElvaRo.WPF.BindableCharting.SeriesXY.Events
{
	/// <summary>
	/// Change flags the lite line series and the polygon point collection hand to the chart.
	/// </summary>
	internal static class EvtCmnFlags
	{
		/// <summary>A plain redraw.</summary>
		internal const uint None = 0;
		/// <summary>The series' points changed: its drawing is built again.</summary>
		internal const uint IncSeriesSetupChange = 32;
		/// <summary>The series' points and data range changed: its drawing is built again.</summary>
		internal const uint IncComputeDataPropAxisMinMax = 32;
	}
}

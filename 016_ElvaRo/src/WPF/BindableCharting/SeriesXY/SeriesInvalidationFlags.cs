// ChangeTypes, ViewXYInvalidationFlags, Events.EvtCmnFlags: FreeformPointLineSeries, SampleDataBlockSeries,
// LiteLineSeries and PointDouble2DCollection pass them to InvalidateChart/ChildPropertyChanged(uint) or as a
// collection's change flag. The values are the change flags as ViewXY.ChildPropertyChanged reads them (32 frees
// the series' draw data, 0 is a plain redraw).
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

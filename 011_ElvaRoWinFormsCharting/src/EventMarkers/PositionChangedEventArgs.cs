using System;

namespace ElvaRo.WinForms.Charting.EventMarkers
{
	///<summary>
	///Contains data from the PositionChanged event for ChartEventMarker.
	///</summary>
	public class PositionChangedChartEventMarkerEventArgs : ChartEventArgs
	{
		///<summary>
		/// X axis value of the event marker.
		///</summary>
		public double X = Double.NaN;

		///<summary>
		/// A ChartEventMarker owner of the event marker.
		///</summary>
		public ChartEventMarker Marker = null;
	}

	///<summary>
	///Contains data from the PositionChanged event for SeriesEventMarker.
	///</summary>
	public class PositionChangedSeriesEventMarkerEventArgs : ChartEventArgs
	{
		///<summary>
		///X axis value of the event marker.
		///</summary>
		public double X = Double.NaN;

		///<summary>
		///Y axis value of the event marker.
		///</summary>
		public double Y = Double.NaN;

		///<summary>
		///A SeriesEventMarker owner of the event marker.
		///</summary>
		public SeriesEventMarker Marker = null;

		///<summary>
		/// Determines if the rendering of the marker have to be cancelled.
		///</summary>
		public bool CancelRendering = false;
	}
}

namespace ElvaRo.WPF.Charting.EventMarkers
{
    /// <summary>
    /// Event arguments for event <see cref="ChartEventMarker.PositionChanged"/>.
    /// </summary>
    public class PositionChangedChartEventMarkerEventArgs : ChartEventArgs
    {
        /// <summary>
        /// Source Event marker.
        /// </summary>
        public ChartEventMarker Marker;

        /// <summary>
        /// New value for X property.
        /// </summary>
        public double X = double.NaN;

        public PositionChangedChartEventMarkerEventArgs()
        {
        }
    }

    public class PositionChangedSeriesEventMarkerEventArgs : ChartEventArgs
    {
        public bool CancelRendering;
        public SeriesEventMarker Marker;
        /// <summary>
        /// X and Y stay NaN unless assigned. CancelRendering defaults to false.
        /// </summary>
        public double X = double.NaN;
        public double Y = double.NaN;

        public PositionChangedSeriesEventMarkerEventArgs()
        {
        }
    }
}

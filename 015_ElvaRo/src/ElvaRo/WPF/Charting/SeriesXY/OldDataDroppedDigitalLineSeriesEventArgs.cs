namespace ElvaRo.WPF.Charting.SeriesXY;

/// <summary>
/// Old-data-dropped arguments for a DigitalLineSeries.
/// </summary>
public class OldDataDroppedDigitalLineSeriesEventArgs : OldDataDroppedEventArgs
{
	public DigitalLineSeries Series;
}

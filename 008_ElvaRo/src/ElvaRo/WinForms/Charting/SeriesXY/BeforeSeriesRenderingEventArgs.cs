namespace ElvaRo.WinForms.Charting.SeriesXY
{
/// <summary>
/// Setting CancelSeriesRendering lets a handler cancel rendering of this series.
/// </summary>
public class BeforeSeriesRenderingEventArgs : ChartEventArgs
{
	public bool CancelSeriesRendering;

	public SeriesBaseXY Series;
}
}

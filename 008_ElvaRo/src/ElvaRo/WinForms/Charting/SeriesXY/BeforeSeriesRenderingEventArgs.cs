// BeforeSeriesRenderingEventArgs: joined from 017_ElvaRo/src/ElvaRo/WPF/ChartingMVVM/SeriesXY/BeforeSeriesRenderingEventArgs.cs (the 017_ElvaRo flavour's copy); 008 and 011 hold none.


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

// BeforeSeriesRenderingEventArgs: joined from 017_ElvaRo/src/ElvaRo/WPF/ChartingMVVM/SeriesXY/BeforeSeriesRenderingEventArgs.cs (the 017_ElvaRo flavour's copy); 015 and 023 hold none.
namespace ElvaRo.WPF.Charting.SeriesXY;

/// <summary>
/// Setting CancelSeriesRendering lets a handler cancel rendering of this series.
/// </summary>
public class BeforeSeriesRenderingEventArgs : ChartEventArgs
{
	public bool CancelSeriesRendering;

	public SeriesBaseXY Series;
}

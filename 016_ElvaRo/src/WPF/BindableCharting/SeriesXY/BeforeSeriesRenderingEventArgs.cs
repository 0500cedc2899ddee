// Joined from 017_ElvaRo/src/ElvaRo/WPF/ChartingMVVM/SeriesXY/BeforeSeriesRenderingEventArgs.cs (this flavour holds no copy), adapted to ElvaRo.WPF.BindableCharting.
namespace ElvaRo.WPF.BindableCharting.SeriesXY;

/// <summary>
/// Setting CancelSeriesRendering lets a handler cancel rendering of this series.
/// </summary>
public class BeforeSeriesRenderingEventArgs : ChartEventArgs
{
	public bool CancelSeriesRendering;

	public SeriesBaseXY Series;
}

// Joined from 017_ElvaRo/src/ElvaRo/WPF/ChartingMVVM/SeriesXY/OldDataDroppedBarSeriesEventArgs.cs (this flavour holds no copy), namespace adapted.
namespace ElvaRo.WPF.BindableCharting.SeriesXY;

/// <summary>
/// Old-data-dropped arguments for a BarSeries.
/// </summary>
public class OldDataDroppedBarSeriesEventArgs : OldDataDroppedEventArgs
{
	public BarSeries Series;
}

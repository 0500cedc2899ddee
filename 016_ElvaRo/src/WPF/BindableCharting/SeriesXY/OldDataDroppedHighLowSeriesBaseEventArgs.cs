// Joined from 017_ElvaRo/src/ElvaRo/WPF/ChartingMVVM/SeriesXY/OldDataDroppedHighLowSeriesBaseEventArgs.cs (this flavour holds no copy), adapted to ElvaRo.WPF.BindableCharting.
namespace ElvaRo.WPF.BindableCharting.SeriesXY;

/// <summary>
/// Old-data-dropped arguments for a HighLowSeriesBase.
/// </summary>
public class OldDataDroppedHighLowSeriesBaseEventArgs : OldDataDroppedEventArgs
{
	public HighLowSeriesBase Series;
}

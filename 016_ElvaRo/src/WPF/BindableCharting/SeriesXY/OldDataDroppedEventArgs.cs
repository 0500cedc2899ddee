// Joined from 017_ElvaRo/src/ElvaRo/WPF/ChartingMVVM/SeriesXY/OldDataDroppedEventArgs.cs (this flavour holds no copy), adapted to ElvaRo.WPF.BindableCharting.
namespace ElvaRo.WPF.BindableCharting.SeriesXY;

/// <summary>
/// Base for old-data-dropped events. Both X values default to NaN.
/// </summary>
public abstract class OldDataDroppedEventArgs : ChartEventArgs
{
	public double DroppedBeforeX = double.NaN;

	public double ExistingDataPointMinX = double.NaN;
}

namespace ElvaRo.WPF.BindableCharting.SeriesXY;

/// <summary>
/// Base for old-data-dropped events. Both X values default to NaN.
/// </summary>
public abstract class OldDataDroppedEventArgs : ChartEventArgs
{
	public double DroppedBeforeX = double.NaN;

	public double ExistingDataPointMinX = double.NaN;
}

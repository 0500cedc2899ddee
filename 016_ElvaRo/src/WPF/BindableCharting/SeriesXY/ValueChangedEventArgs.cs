namespace ElvaRo.WPF.BindableCharting.SeriesXY;

/// <summary>
/// Setting CancelRendering in a ValueChanged handler adds a flag to the update that follows.
/// </summary>
public class ValueChangedEventArgs : ChartEventArgs
{
	public bool CancelRendering;

	public ConstantLine ConstantLine;

	public double NewValue = double.NaN;
}

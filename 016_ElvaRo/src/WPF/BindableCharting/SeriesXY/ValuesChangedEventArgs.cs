namespace ElvaRo.WPF.BindableCharting.SeriesXY;

/// <summary>
/// Arguments for a band's new begin and end values. Both default to NaN.
/// </summary>
public class ValuesChangedEventArgs : ChartEventArgs
{
	public bool CancelRendering;

	public Band Band;

	public double NewBeginValue = double.NaN;

	public double NewEndValue = double.NaN;
}

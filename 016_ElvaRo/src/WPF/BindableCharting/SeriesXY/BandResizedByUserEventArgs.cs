namespace ElvaRo.WPF.BindableCharting.SeriesXY;

/// <summary>
/// Arguments for a band resize by the user. Values default to NaN.
/// </summary>
public class BandResizedByUserEventArgs : ChartEventArgs
{
	public bool CancelRendering;

	public Band Band;

	public double ValueBegin = double.NaN;

	public double ValueEnd = double.NaN;
}

namespace ElvaRo.WPF.BindableCharting.SeriesXY
{
	public abstract class IntensitySeriesBase : SeriesBaseXY
	{
	}
}

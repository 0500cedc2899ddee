using ElvaRo.WPF.BindableCharting.Series3D;

#if !DotNetCore  || WPF


namespace ElvaRo.WPF.BindableCharting.Views.View3D
{
	public class SeriesTitleUserInteractiveDeviceMovedEventArgs : ChartEventArgs
	{
		public SeriesBase3D Series;
	}
}
#endif

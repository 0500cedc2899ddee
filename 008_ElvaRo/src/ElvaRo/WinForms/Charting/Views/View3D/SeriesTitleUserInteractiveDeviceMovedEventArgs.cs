namespace ElvaRo.WinForms.Charting.Views.View3D
{
	/// <summary>
	/// Event arguments for mouse movement over a series title in the legend box.
	/// </summary>
	public class SeriesTitleUserInteractiveDeviceMovedEventArgs : ChartEventArgs
	{
		/// <summary>
		/// Null when the hovered object is not a SeriesBase3D, because the raising code uses an
		/// "as" cast.
		/// </summary>
		public ElvaRo.WinForms.Charting.Series3D.SeriesBase3D Series;

		public SeriesTitleUserInteractiveDeviceMovedEventArgs()
		{
		}
	}
}

namespace ElvaRo.WPF.Charting.Views.View3D
{
    /// <summary>
    /// Arguments of the series title mouse move over events.
    /// </summary>
    public class SeriesTitleUserInteractiveDeviceMovedEventArgs : ChartEventArgs
    {
        /// <summary>
        /// Series whose title the event concerns.
        /// </summary>
        public ElvaRo.WPF.Charting.Series3D.SeriesBase3D Series;

        /// <summary>
        /// Constructor.
        /// </summary>
        public SeriesTitleUserInteractiveDeviceMovedEventArgs()
        {
        }
    }
}

namespace ElvaRo.WPF.Charting.Views.ViewPie3D
{
    /// <summary>
    /// Details event.
    /// </summary>
    public class SeriesTitleDeviceMovedEventArgs : ChartEventArgs
    {
        /// <summary>
        /// Series under interaction.
        /// </summary>
        /// <exclude/>
        public PieSlice Series;

        /// <summary>
        /// Constructor.
        /// </summary>
        public SeriesTitleDeviceMovedEventArgs()
            : base()
        {
        }

    }
}

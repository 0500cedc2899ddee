namespace ElvaRo.WPF.ChartingMVVM.Views.ViewRound
{
    /// <summary>
    /// The args on the Series title Moved
    /// </summary>
    public class SeriesTitleDeviceMovedEventArgs : ChartEventArgs
    {
        /// <summary>
        /// The chart series
        /// </summary>
        public HighlightingItemBase Series;
    }
}

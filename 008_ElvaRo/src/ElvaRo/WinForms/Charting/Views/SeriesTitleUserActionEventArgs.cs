namespace ElvaRo.WinForms.Charting.Views
{
    /// <summary>
    /// Plain public fields filled by the code raising the event; nothing validates them.
    /// </summary>
    public class SeriesTitleUserActionEventArgs : ChartEventArgs
    {
        public UserInteractiveObject Series;
        public UserInteractiveDeviceEventArgs UserEventArguments;
    }
}

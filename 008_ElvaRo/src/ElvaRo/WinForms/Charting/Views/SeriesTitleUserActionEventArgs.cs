// SeriesTitleUserActionEventArgs: joined from 018_ElvaRoWPFChartingMVVM/src/Views/SeriesTitleUserActionEventArgs.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 008 and 011 hold none.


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

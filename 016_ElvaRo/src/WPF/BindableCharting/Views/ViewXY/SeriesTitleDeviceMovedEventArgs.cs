/*
 * Event data that names the SeriesBaseXY whose title device moved and holds nothing else.
 */
using ElvaRo.WPF.BindableCharting.SeriesXY;
using System.Windows;

namespace ElvaRo.WPF.BindableCharting.Views.ViewXY
{
    public class SeriesTitleDeviceMovedEventArgs : ChartEventArgs
    {
        public SeriesBaseXY Series;

        public SeriesTitleDeviceMovedEventArgs() { }
    }
}

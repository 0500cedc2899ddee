// Joined from 018_ElvaRoWPFChartingMVVM/src/Views/ViewXY/LiteLineSeriesCollection.cs (this flavour holds no copy), adapted to ElvaRo.WPF.BindableCharting.
using System.Windows;
using System.Windows.Controls;

namespace ElvaRo.WPF.BindableCharting.Views.ViewXY
{
    /// <summary>
    /// Collection of LiteLineSeries. A plain wrapper around ChildObjectCollection just to have a human readable type name in the XAML.
    /// </summary>
    public class LiteLineSeriesCollection : ChildObjectCollection<SeriesXY.LiteLineSeries>
    {
        /// <summary>
        /// Collection of LiteLineSeries. A plain wrapper around ChildObjectCollection just to have a human readable type name in the XAML.
        /// </summary>
        public LiteLineSeriesCollection()
        {
            // Nothing here.
        }
    }
}

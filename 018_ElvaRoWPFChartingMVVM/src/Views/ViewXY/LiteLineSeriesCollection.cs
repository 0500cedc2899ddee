using System.Windows;
using System.Windows.Controls;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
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

using System.Windows;
using System.Windows.Controls;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
    /// <summary>
    /// Collection of LiteFreeformLineSeries. A plain wrapper around ChildObjectCollection just to have a human readable type name in the XAML.
    /// </summary>
    public class LiteFreeformLineSeriesCollection : ChildObjectCollection<LiteFreeformLineSeries>
    {
        /// <summary>
        /// Collection of LiteFreeformLineSeries. A plain wrapper around ChildObjectCollection just to have a human readable type name in the XAML.
        /// </summary>
        public LiteFreeformLineSeriesCollection()
        {
            // Nothing here.
        }
    }
}

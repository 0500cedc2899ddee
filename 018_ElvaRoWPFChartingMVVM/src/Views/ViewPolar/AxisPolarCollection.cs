using System.Windows;

using ElvaRo.WPF.ChartingMVVM.Axes;
using System.Windows.Markup;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewPolar
{
    /// <summary>
    /// Class representing collection of Polar Axes in Polar chart.
    /// </summary>
    public class AxisPolarCollection : ChildObjectCollection<AxisPolar>
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public AxisPolarCollection() : base()
        {

        }
    }
}

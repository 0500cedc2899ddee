/*
 * Typed ChildObjectCollection of IntensityGridSeries items that adds nothing beyond a
 * parameterless constructor.
 */
using ElvaRo.WPF.BindableCharting.SeriesXY;
using System.Windows;

namespace ElvaRo.WPF.BindableCharting.Views.ViewXY
{
    public class IntensityGridSeriesCollection : ChildObjectCollection<IntensityGridSeries>
    {
        public IntensityGridSeriesCollection() { }
    }
}

/*
 * Typed collection of BarSeries children with no members of its own.
 */
using ElvaRo.WPF.BindableCharting.SeriesXY;

namespace ElvaRo.WPF.BindableCharting.Views.ViewXY
{
    public class BarSeriesCollection : ChildObjectCollection<BarSeries> { }
}

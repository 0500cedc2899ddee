/*
 * Typed ChildObjectCollection of IntensityMeshSeries items that adds nothing beyond a
 * parameterless constructor.
 */
using ElvaRo.WPF.BindableCharting.SeriesXY;
using System.Windows;

namespace ElvaRo.WPF.BindableCharting.Views.ViewXY
{
    public class IntensityMeshSeriesCollection : ChildObjectCollection<IntensityMeshSeries>
    {
        public IntensityMeshSeriesCollection() { }
    }
}

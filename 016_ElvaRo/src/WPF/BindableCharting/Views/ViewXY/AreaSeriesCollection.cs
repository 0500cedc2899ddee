// AreaSeriesCollection: declared nowhere in the repository; the typed child collection that its callers
// (ViewXY.AreaSeries) register as a dependency property, written like this flavour's other collections.
using ElvaRo.WPF.BindableCharting.SeriesXY;
namespace ElvaRo.WPF.BindableCharting.Views.ViewXY
{
    /// <summary>
    /// Typed collection of AreaSeries objects, based on ChildObjectCollection.
    /// </summary>
    public class AreaSeriesCollection : ChildObjectCollection<AreaSeries>
    {
        public AreaSeriesCollection() { }
    }
}

// IntensityGridSeriesPolarCollection: the polar view's IntensityGridSeries property holds it.
namespace ElvaRo.WPF.ChartingMVVM.Views.ViewPolar
{
    /// <summary>
    /// Collection class for intensity grid series polar objects.
    /// </summary>
    public class IntensityGridSeriesPolarCollection : PolarCollectionBase<ElvaRo.WPF.ChartingMVVM.SeriesPolar.IntensityGridSeriesPolar>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public IntensityGridSeriesPolarCollection() : base()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="list"></param>
        public IntensityGridSeriesPolarCollection(IntensityGridSeriesPolarList list) : base(list)
        {
        }
    }
}

// IntensityGridSeriesPolarCollection: moved verbatim from 017 Views/ViewPolar/ViewPolarCollections.cs (first commit; that file stays
// out of the build, 018 PolarOptionClasses.cs holds its other collections and PolarCollectionBase) for the polar view's
// IntensityGridSeries property (moved from 017 ViewPolarBase into 018 ViewPolarBase).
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

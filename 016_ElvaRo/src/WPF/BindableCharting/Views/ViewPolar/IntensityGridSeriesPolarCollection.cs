/*
 * Typed collection of polar intensity grid series, built on PolarCollectionBase and adding no
 * members of its own.
 */
using ElvaRo.WPF.BindableCharting.SeriesPolar;

namespace ElvaRo.WPF.BindableCharting.Views.ViewPolar
{
    /// <summary>
    /// The list constructor takes an IntensityGridSeriesPolarList, which must be usable as IList of
    /// these series to satisfy the base constructor.
    /// </summary>
    public class IntensityGridSeriesPolarCollection : PolarCollectionBase<IntensityGridSeriesPolar>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public IntensityGridSeriesPolarCollection()
        {

        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="list"></param>
        public IntensityGridSeriesPolarCollection(IntensityGridSeriesPolarList list) : base(list)
        {
        }
    }
}

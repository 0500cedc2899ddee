/*
 * Typed collection of polar point-line series, built on PolarCollectionBase and adding no members
 * of its own.
 */
using System.Collections.Generic;
using ElvaRo.WPF.BindableCharting.SeriesPolar;

namespace ElvaRo.WPF.BindableCharting.Views.ViewPolar
{
    /// <summary>
    /// Either starts empty or hands an existing list to the base constructor.
    /// </summary>
    public class PointLineSeriesPolarCollection : PolarCollectionBase<PointLineSeriesPolar>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public PointLineSeriesPolarCollection()
        {

        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="list"></param>
        public PointLineSeriesPolarCollection(IList<PointLineSeriesPolar> list) : base(list)
        {
        }
    }
}

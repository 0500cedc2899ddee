/*
 * Typed collection of polar area series, built on PolarCollectionBase and adding no members of its
 * own.
 */
using System.Collections.Generic;
using ElvaRo.WPF.BindableCharting.SeriesPolar;

namespace ElvaRo.WPF.BindableCharting.Views.ViewPolar
{
    /// <summary>
    /// Either starts empty or hands an existing list to the base constructor.
    /// </summary>
    public class AreaSeriesPolarCollection : PolarCollectionBase<AreaSeriesPolar>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public AreaSeriesPolarCollection()
        {

        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="list"></param>
        public AreaSeriesPolarCollection(IList<AreaSeriesPolar> list) : base(list)
        {
        }
    }
}

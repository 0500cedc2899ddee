/*
 * Generic base for the polar annotation and series collections; it only forwards its constructors
 * to ChildObjectCollection.
 */
using System.Collections.Generic;
using System.Windows;

namespace ElvaRo.WPF.BindableCharting.Views.ViewPolar
{
    /// <summary>
    /// Items must derive from Freezable.
    /// </summary>
    public class PolarCollectionBase<T> : ChildObjectCollection<T> where T : Freezable
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public PolarCollectionBase()
        {

        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="list"></param>
        public PolarCollectionBase(IList<T> list) : base(list)
        {
        }
    }
}

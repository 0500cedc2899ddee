/*
 * Typed collection of polar annotations, built on PolarCollectionBase and adding no members of its
 * own.
 */
using System.Collections.Generic;
using ElvaRo.WPF.BindableCharting.Annotations;

namespace ElvaRo.WPF.BindableCharting.Views.ViewPolar
{
    /// <summary>
    /// Either starts empty or hands an existing list to the base constructor.
    /// </summary>
    public class AnnotationPolarCollection : PolarCollectionBase<AnnotationPolar>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public AnnotationPolarCollection()
        {

        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="list"></param>
        public AnnotationPolarCollection(IList<AnnotationPolar> list) : base(list)
        {
        }
    }
}

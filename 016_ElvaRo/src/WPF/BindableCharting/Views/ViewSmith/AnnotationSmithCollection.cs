using System.Collections;
using System.Collections.Generic;
using System.Windows.Markup;
using ElvaRo.WPF.BindableCharting.Annotations;
using ElvaRo.WPF.BindableCharting.Axes;

namespace ElvaRo.WPF.BindableCharting.Views.ViewSmith
{
    // use as xaml resource if you need binding
    /// <summary>
    /// Collection of AnnotationSmith series that can be configured via XAML
    /// </summary>
    public class AnnotationSmithCollection : ChildObjectCollection<AnnotationSmith>
    {
        /// <summary>
        /// Creates a new instance of AnnotationSmithCollection
        /// </summary>
        public AnnotationSmithCollection() : base() { }

        /// <summary>
        /// Creates a new instance of AnnotationSmithCollection and fill it with provided list items
        /// </summary>
        /// <param name="list">The AnnotationSmiths that should be in the collection</param>
        public AnnotationSmithCollection(IList<AnnotationSmith> list) : base(list) { }
    }
}

using System.Collections;
using System.Collections.Generic;
using System.Windows.Markup;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.SeriesSmith;
using ElvaRo.WPF.BindableCharting.SeriesXY;

namespace ElvaRo.WPF.BindableCharting.Views.ViewSmith
{
    // use as xaml resource if you need binding
    /// <summary>
    /// Collection of PointLineSeriesSmith series' that can be configured via XAML
    /// </summary>
    public class PointLineSeriesSmithCollection : ChildObjectCollection<PointLineSeriesSmith>
    {
        /// <summary>
        /// Creates a new instance of PointLineSeriesSmithCollection
        /// </summary>
        public PointLineSeriesSmithCollection() : base() { }

        /// <summary>
        /// Creates a new instance of PointLineSeriesSmithCollection and fill it with provided list items
        /// </summary>
        /// <param name="list">The PointLineSeriesSmiths that should be in the collection</param>
        public PointLineSeriesSmithCollection(IList<PointLineSeriesSmith> list) : base(list) { }
    }
}

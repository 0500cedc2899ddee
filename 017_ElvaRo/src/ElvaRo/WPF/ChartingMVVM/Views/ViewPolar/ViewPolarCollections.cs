using System.Collections.Generic;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewPolar
{
    /// <summary>
    /// Collection class for point series polar objects.
    /// </summary>
    public class PointLineSeriesPolarCollection : PolarCollectionBase<ElvaRo.WPF.ChartingMVVM.SeriesPolar.PointLineSeriesPolar>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public PointLineSeriesPolarCollection() : base()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="list"></param>
        public PointLineSeriesPolarCollection(IList<ElvaRo.WPF.ChartingMVVM.SeriesPolar.PointLineSeriesPolar> list) : base(list)
        {
        }
    }

    /// <summary>
    /// Collection class for area series polar objects.
    /// </summary>
    public class AreaSeriesPolarCollection : PolarCollectionBase<ElvaRo.WPF.ChartingMVVM.SeriesPolar.AreaSeriesPolar>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public AreaSeriesPolarCollection() : base()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="list"></param>
        public AreaSeriesPolarCollection(IList<ElvaRo.WPF.ChartingMVVM.SeriesPolar.AreaSeriesPolar> list) : base(list)
        {
        }
    }


    /// <summary>
    /// Collection class for annotation polar objects.
    /// </summary>
    public class AnnotationPolarCollection : PolarCollectionBase<ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationPolar>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public AnnotationPolarCollection() : base()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="list"></param>
        public AnnotationPolarCollection(IList< ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationPolar> list) : base(list)
        {
        }
    }


    /// <summary>
    /// Base class for polar collection class.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class PolarCollectionBase<T> : ChildObjectCollection<T> where T : System.Windows.Freezable
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public PolarCollectionBase() : base()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="list"></param>
        public PolarCollectionBase(IList<T> list) : base(list)
        {
        }
    }
}

using System.Collections.Generic;

namespace ElvaRo.WPF.BindableCharting.Views.ViewXY
{
    /// <summary>
    /// List of series that support visualization of polygons.
    /// </summary>
    public class PolygonSeriesCollection : ChildObjectCollection<SeriesXY.PolygonSeries>
    {
        #region Constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        public PolygonSeriesCollection()
        {
        }

        #endregion
    }
}

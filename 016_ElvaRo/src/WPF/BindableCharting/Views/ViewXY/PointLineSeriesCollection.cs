using System.Collections.Generic;

namespace ElvaRo.WPF.BindableCharting.Views.ViewXY
{
    /// <summary>
    /// Serial point line series. List of series that support visualization of rectangular data series.
    /// </summary>
    public class PointLineSeriesCollection : ChildObjectCollection<SeriesXY.PointLineSeries>
    {
        #region Constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        public PointLineSeriesCollection()
        {
        }

        #endregion
    }
}

using System;
using System.ComponentModel;

namespace ElvaRo.WPF.Charting.SeriesSmith
{

    /// <summary>
    /// Point line series class for SmithChart.
    /// </summary>
    [Serializable]
    [Description("Point line series for smith chart.")]
    public class PointLineSeriesSmith : SeriesBaseSmith
    {

        #region NativeCode

        /// <summary>
        /// Removes the series from the owning chart's Smith line series list, only when the flag is
        /// set and the series is attached to a chart.
        /// </summary>
        internal override void rbriy(ChartNode node)
        {
            if (IsDisposed && m_Parent != null && m_Parent.Chart != null)
            {
                if (m_Parent.Chart.m_viewSmith.m_listSmithLineSeries != null)
                    m_Parent.Chart.m_viewSmith.m_listSmithLineSeries.Remove((PointLineSeriesSmith)node);
            }
        }

        #endregion

        #region Public Interface

        #region Constructors
        /// <summary>
        /// Constructs the <see cref="PointLineSeriesSmith"/> class.
        /// </summary>
        public PointLineSeriesSmith()
        {
            // Fills in the default line, point, palette and title styles and the legend entry, so
            // no drawing code meets a null style.
            Construct();
        }

        /// <exclude />
        public PointLineSeriesSmith(ElvaRo.WPF.Charting.Views.ViewSmith.ViewSmith owner, ElvaRo.WPF.Charting.Axes.AxisSmith axisSmith)
            : base(owner, axisSmith)
        {
            // The base constructor has already stored the view and axis, so the defaults are
            // created against an attached series.
            Construct();
        }


        #endregion

        #region IDisposable Members

        ///<summary>Performs disposal.</summary>
        ///<param name="disposing">True to disposing else false.</param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #endregion


        ///<summary>Converts the object to string.</summary>
        ///<returns>Returns the string representation of the object.</returns>
        public override string ToString()
        {
            // Always returns an empty string, whatever the series holds.
            return "";
        }



        #endregion
    }

}

using System;
using System.Windows;
using System.ComponentModel;
using ElvaRo.WPF.Charting.Views.ViewSmith;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.DataCursor;

namespace ElvaRo.WPF.Charting.SeriesSmith
{
    /// <summary>
    /// Series for smith chart.
    /// </summary>
    [Serializable]
    [Description("Point line series for smith chart.")]
    public class PointLineSeriesSmith : SeriesBaseSmith
    {
        #region public members

        /// <summary>
        /// Constructor.
        /// </summary>
        public PointLineSeriesSmith()
        {
            // Builds the default line, point, colour and title styles and the legend entry, so the
            // serialization path starts with the same defaults as a view-attached series.
            Construct();
        }
        /// <summary>
        /// Construtor. 
        /// </summary>
        /// <param name="owner">Owner View.</param>
        /// <param name="axisSmith">Axis to attach new series on.</param>
        public PointLineSeriesSmith(ViewSmith owner, AxisSmith axisSmith) : base(owner, axisSmith)
        {
            // The base constructor only records owner and axis; the styles and legend entry are
            // created here, after it returns.
            Construct();
        }
        /// <summary>
        /// Dispose series.
        /// </summary>
        /// <param name="disposing">True if disposing is called.</param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        /// <summary>
        /// Converts to string.
        /// </summary>
        /// <returns>Converted string.</returns>
        public override string ToString()
        {
            // An empty string is returned, so property grids and lists show no text for the
            // series.
            return "";
        }
        #endregion
    }
}

using System;
using System.ComponentModel;
using System.Windows;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Views.ViewSmith;

namespace ElvaRo.WPF.ChartingMVVM.SeriesSmith
{
    /// <summary>
    /// Point line series for smith chart.
    /// </summary>
    [Serializable]
    [Description("Point line series for smith chart.")]
    public class PointLineSeriesSmith : SeriesBaseSmith
    {
        #region Initialization.

        /// <summary>
        /// Creates an instance of PointLineSeriesSmith.
        /// </summary>
        public PointLineSeriesSmith()
        {
            // Both constructors call Construct, so each creation path ends in the same initial
            // state.
            Construct();
        }

        /// <summary>
        /// Removes this series from the Smith view's line-series list, but only when mtqxf is set
        /// and an owning chart exists. The node must be a PointLineSeriesSmith, or the cast throws.
        /// </summary>
        internal override void  muegk(ChartNode node)
        {
            if (mtqxf && mtucu != null && mtucu.Chart != null)
            {
                if (mtucu.Chart.m_viewSmith.m_listSmithLineSeries != null)
                {
                    mtucu.Chart.m_viewSmith.m_listSmithLineSeries.Remove((PointLineSeriesSmith)node);
                }
            }
        }

        /// <summary>
        /// Creates an instance of PointLineSeriesSmith.
        /// </summary>
        /// <param name="owner">Owner of the Series.</param>
        /// <param name="axisSmith">Smith axis where the series will be added to.</param>
        public PointLineSeriesSmith(ViewSmith owner, AxisSmith axisSmith)
            : base(owner, axisSmith)
        {
            Construct();
        }

        #endregion

        #region Methods.

        /// <summary>
        /// Release resources.
        /// </summary>
        /// <param name="disposing">Dispose.</param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Converts the current instance into its comprehensive string representation.
        /// </summary>
        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Creates a new instance of Freezable.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            // Freezable clones through this factory, so it must return this concrete type.
            return new PointLineSeriesSmith();
        }
        #endregion
    }
}

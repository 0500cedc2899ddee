using System;
using System.ComponentModel;
using System.Windows;

using System.Xml.Serialization;
 
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.BindableCharting.DataCursor;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.SeriesXY;
using ElvaRo.WPF.BindableCharting.Views.ViewPolar;
using ElvaRo.WPF.BindableCharting.SeriesPolar;
using ElvaRo.WPF.BindableCharting.Views.ViewSmith;
using ElvaRo.Common.InternalExtensions;
using System.Windows.Media.Media3D;
using ElvaRo.WPF.BindableCharting.SeriesRound;

namespace ElvaRo.WPF.BindableCharting.SeriesSmith
{
    /// <summary>
    /// Point line series for smith chart.
    /// </summary>
    [Serializable]
    [Description("Point line series for smith chart.")]
    public class PointLineSeriesSmith : SeriesBaseSmith
    {
        #region Construction Methods

        /// <summary>
        /// Constructor for PointLineSeriesSmith
        /// </summary>
        public PointLineSeriesSmith()
            : base()
        {
            // Both constructors share the same setup, so any initialisation must go into Construct
            // rather than into one constructor.
            Construct();
        }



        /// <summary>
        /// Constructor for PointLineSeriesSmith with ViewSmith and AxisSmith parameters.
        /// </summary>
        /// <param name="owner">Owner smith view.</param>
        /// <param name="axisSmith">Smith axis of the series.</param>
        public PointLineSeriesSmith(ViewSmith owner, AxisSmith axisSmith)
            : base(owner, axisSmith)
        {
            Construct();
        }

        #endregion



        #region Overrides

        /// <summary>
        /// Adds nothing to base disposal; the draw data built by the base class is released there.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
 
 

        /// <summary>
        /// ToString() is overriden to return an empty string.
        /// </summary>
        /// <returns>Empty string.</returns>
        public override string ToString()
        {
            // An empty string keeps the series from showing its type name where WPF displays
            // objects as text.
            return "";
        }

        /// <summary>
        /// Freezable cloning relies on this to create a PointLineSeriesSmith and not a base type.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new PointLineSeriesSmith();
        }


        #endregion
    }
}

/*
 * Concrete Smith-chart point-line series that adds no drawing or cursor logic of its own and
 * relies on SeriesBaseSmith for both. Each constructor calls Construct; the owner/axis constructor
 * first passes the view and axis to the base constructor. CreateInstanceCore gives Freezable a
 * fresh instance, and ToString returns an empty string.
 */
using System;
using System.Windows;
using System.Windows.Media.Converters;

using ns = ElvaRo.WPF.ChartingMVVM.Views.ViewSmith;
using ns2 = ElvaRo.WPF.ChartingMVVM.Axes;
using imp = ElvaRo.WPF.ChartingMVVM.Axes;

using ns4 = ElvaRo.WPF.ChartingMVVM;
using System.ComponentModel;
using imp2 = ElvaRo.WPF.ChartingMVVM.SeriesSmith;
using ElvaRo.WPF.ChartingMVVM.Views.ViewSmith;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.ChartingMVVM.SeriesSmith
{
    /// <summary>
    /// Point Line series for smith chart.
    /// </summary>
    [Serializable()]
    [Description("Point line series for smith chart.")]
    public class PointLineSeriesSmith : SeriesBaseSmith
    {
        public PointLineSeriesSmith()
        {
            Construct();
        }
        public PointLineSeriesSmith(ns.ViewSmith owner, ns2.AxisSmith axisSmith)
            : base(owner, axisSmith)
        {
            Construct();
        }
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        #region Object & Freezable
        public override string ToString()
        {
            return "";
        }
        /// <summary>
        /// Freezable uses this to make copies; the copy comes from the parameterless constructor,
        /// so it has no axis until SetSubNodeOwners attaches it to a ViewSmith.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new PointLineSeriesSmith();
        }
        #endregion
    }
}

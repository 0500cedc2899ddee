/*
 * Holds the view's line-series rendering options: GDI line compression, which defaults to on, and
 * enhanced anti-aliasing, which defaults to Off. Each public setter stores its value and raises
 * OnPropertyChanged with type 0 and an empty name, so changes reach the owning node. ToString
 * returns an empty string.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.TypeConverters;
using ElvaRo.WPF.Charting.Titles;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

namespace ElvaRo.WPF.Charting.Views.ViewXY
{
    /// <summary>
    /// View rendering options.
    /// </summary>
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("View rendering options.")]
    [Serializable()]
    public class RenderOptionsViewXY : ChartNode
    {
        internal bool m_bGDIRendering;
        /// <summary>
        /// Defaults to true, so line compression is on unless it is turned off.
        /// </summary>
        internal bool m_bGDILineSeriesCompression = true;
        internal EnhancedAntiAliasing m_enhancedAA = EnhancedAntiAliasing.Off;

        // construction
        #region construction

        public RenderOptionsViewXY() { }

        public RenderOptionsViewXY(IChartNode owner)
            : base(owner)
        {
        }

        protected override void Dispose(bool disposing)
        {
            // This node has no child nodes of its own to release, so disposal is left to the base
            // class.
            base.Dispose(disposing);
        }

        #endregion


        public override string ToString()
        {
            // Returns an empty string whatever the option values are.
            return "";
        }


        // public properties
        #region public properties

        /// <summary>
        /// Compress GDI line series data.
        /// </summary>
        [Description("Compress GDI line series data.")]
        public bool GDILineSeriesCompression
        {
            get { return this.m_bGDILineSeriesCompression; }
            set
            {
                // Like the other setter, this sends type 0 with an empty property name.
                this.m_bGDILineSeriesCompression = value;
                this.OnPropertyChanged(this, this, 0u, "");
            }
        }


        /// <summary>
        /// Line series enhanced anti-aliasing.
        /// </summary>
        [Description("Line series enhanced anti-aliasing.")]
        public EnhancedAntiAliasing LineSeriesEnhancedAntiAliasing
        {
            get { return this.m_enhancedAA; }
            set
            {
                this.m_enhancedAA = value;
                this.OnPropertyChanged(this, this, 0u, "");
            }
        }


        #endregion
    }
}

/*
 * A border around the graph area that adds one flag to ThinBorder: whether to draw the border
 * behind the series. The base class reads the flag through IsRenderBehindSeriesEnabled. The public
 * property raises OnPropertyChanged with type 0, while the internal SetRenderBehindSeries changes
 * the flag without any notification.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.TypeConverters;
using ElvaRo.WPF.Charting.Titles;
using ElvaRo.WPF.Charting;

namespace ElvaRo.WPF.Charting.Views.ViewXY
{
    /// <summary>
    /// Border rendered around graph area.
    /// </summary>
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Border rendered around graph area.")]
    [Serializable()]
    public class ThinBorderXY : ThinBorder
    {
        /// <summary>
        /// Defaults to false, so the border is drawn in front of the series.
        /// </summary>
        internal bool m_RenderBehindSeries;
        
        internal override bool IsRenderBehindSeriesEnabled()
        {
            return m_RenderBehindSeries;
        }

        // construction
        #region construction

        public ThinBorderXY() { }

        public ThinBorderXY(IChartNode Owner)
            : base(Owner, true)
        {
        }

        #endregion

        // public properties
        #region public properties
        internal void SetRenderBehindSeries(bool objectMember)
        {
            // No notification is raised here, unlike the public setter.
            this.m_RenderBehindSeries = objectMember;
        }

        /// <summary>
        /// Render border behind series.
        /// </summary>
        public bool RenderBehindSeries
        {
            get { return this.m_RenderBehindSeries; }
            set
            {
                this.m_RenderBehindSeries = value;
                this.OnPropertyChanged(this, this, 0u, "");
            }
        }

        #endregion

    }
}

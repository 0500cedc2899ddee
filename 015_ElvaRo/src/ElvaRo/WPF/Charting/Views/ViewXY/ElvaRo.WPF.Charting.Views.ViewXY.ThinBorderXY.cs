/*
 * Graph-area border that adds a render-behind-series flag to ThinBorder and gives that flag to the
 * base class through the rbrjl override.
 */
using System;

namespace ElvaRo.WPF.Charting.Views.ViewXY
{
    /// <summary>
    /// Border rendered around graph area.
    /// </summary>
    [Serializable]
    [System.ComponentModel.Description("Border rendered around graph area.")]
    public class ThinBorderXY : ThinBorder
    {
        internal bool m_RenderBehindSeries;
        /// <summary>
        /// Override from ThinBorder.
        /// </summary>
        internal override bool rbrjl()
        {
            return m_RenderBehindSeries;
        }

        /// <summary>
        /// Empty constructor for serialization purposes.
        /// </summary>
        public ThinBorderXY()
            : base()
        {
        }
        public ThinBorderXY(IChartNode Owner)
            : base(Owner, true)
        {
        }
        /// <summary>
        /// Sets the flag without calling rbriz, unlike the RenderBehindSeries setter, so no change
        /// is reported.
        /// </summary>
        internal void rbltl(bool value)
        {
            m_RenderBehindSeries = value;
        }
        public bool RenderBehindSeries
        {
            get { return m_RenderBehindSeries; }
            set { m_RenderBehindSeries = value; rbriz(this, this, 0u, ""); }
        }
    }
}

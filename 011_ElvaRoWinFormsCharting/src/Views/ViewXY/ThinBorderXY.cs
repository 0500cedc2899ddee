/*
 * Border drawn around the graph area, with a flag that decides whether it is drawn behind the
 * series.
 */
using System;

namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
    /// <summary>
    /// Border rendered around graph area.
    /// </summary>
    [Serializable]
    [System.ComponentModel.TypeConverter(typeof(ElvaRo.WinForms.Charting.TypeConverters.GeneralTypeConverter))]
    [System.ComponentModel.Description("Border rendered around graph area.")]
    public class ThinBorderXY : ThinBorder
    {
        internal bool m_RenderBehindSeries = false;
        /// <summary>
        /// Overrides the base query so the border's draw order follows m_RenderBehindSeries, which
        /// is false by default.
        /// </summary>
        override internal bool GetRenderBehindSeries()
        {
            return m_RenderBehindSeries;
        }

        public ThinBorderXY()
        {
        }

        public ThinBorderXY(IChartNode Owner)
            : base(Owner, true)
        {
        }

        /// <summary>
        /// Sets the flag without calling ValueModified, unlike the RenderBehindSeries property
        /// setter.
        /// </summary>
        internal void SetRenderBehindSeries(bool renderbehindseries)
        {
            m_RenderBehindSeries = renderbehindseries;
        }

        /// <summary>
        /// Render behind series.
        /// </summary>
        public bool RenderBehindSeries { get { return m_RenderBehindSeries; } set { m_RenderBehindSeries = value; ValueModified(this, this, 0, "");} }



    }//class ThinBorder
}

/*
 * Serializable set of XY view rendering options: GDI line series compression, on by default, and
 * enhanced anti-aliasing for line series, off by default. Each public setter reports its change
 * through rbriz.
 */
using System;

namespace ElvaRo.WPF.Charting.Views.ViewXY
{
    /// <summary>
    /// View rendering options.
    /// </summary>
    [Serializable]
    [System.ComponentModel.Description("View rendering options.")]
    public class RenderOptionsViewXY : ChartNode
    {
        internal bool m_bGDIRendering;
        internal bool m_bGDILineSeriesCompression = true;
        internal EnhancedAntiAliasing m_enhancedAA = EnhancedAntiAliasing.Off;

        /// <summary>
        /// Empty constructor for serialization purposes.
        /// </summary>
        public RenderOptionsViewXY()
        {

        }

        /// <summary>
        /// Passes the owner to ChartNode. All option values come from the field initializers.
        /// </summary>
        public RenderOptionsViewXY(IChartNode owner)
            : base(owner)
        {

        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }


        /// <summary>
        /// Returns an empty string, so the options object shows no text of its own.
        /// </summary>
        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Compress GDI line series data.
        /// </summary>
        [System.ComponentModel.Description("Compress GDI line series data.")]
        public bool GDILineSeriesCompression
        {
            get { return m_bGDILineSeriesCompression; }
            set { m_bGDILineSeriesCompression = value; rbriz(this, this, 0u, ""); }
        }

        /// <summary>
        /// Line series enhanced anti-aliasing.
        /// </summary>
        [System.ComponentModel.Description("Line series enhanced anti-aliasing.")]
        public EnhancedAntiAliasing LineSeriesEnhancedAntiAliasing
        {
            get
            {
                return m_enhancedAA;
            }
            set
            {
                m_enhancedAA = value;
                // Reports the change with level 0 and an empty property name, the same as
                // GDILineSeriesCompression.
                rbriz(this, this, 0u, "");
            }
        }
    }
}

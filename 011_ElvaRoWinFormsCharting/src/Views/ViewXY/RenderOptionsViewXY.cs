/*
 * Holds view-level rendering options: GDI line series compression and enhanced anti-aliasing for
 * line series. Each public setter stores the value and reports it through ValueModified with
 * modification type 0.
 */
using System;

namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
    /// <summary>
    /// View rendering options.
    /// </summary>
    [System.ComponentModel.TypeConverter(typeof(ElvaRo.WinForms.Charting.TypeConverters.GeneralTypeConverter))]
    [Serializable, System.ComponentModel.Description("View rendering options.")]
    public class RenderOptionsViewXY : ChartNode
    {
        /// <summary>
        /// No public property exposes this flag.
        /// </summary>
        internal bool m_bGDIRendering = false;
        internal bool m_bGDILineSeriesCompression = true;
        /// <summary>
        /// Off by default, matching the DefaultValue attribute on its property.
        /// </summary>
        internal EnhancedAntiAliasing m_enhancedAA = EnhancedAntiAliasing.Off;

        /// <summary>
        /// Runs the base class's parameterless constructor and sets no owner.
        /// </summary>
        public RenderOptionsViewXY()
        {
        }
        public RenderOptionsViewXY(IChartNode owner)
            : base(owner)
        {
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Returns an empty string rather than the type name.
        /// </summary>
        public override string ToString()
        {
            return "";
        }
        
        /// <summary>
        /// Compress GDI line series data.
        /// </summary>
        [System.ComponentModel.DefaultValue(true)]
        [System.ComponentModel.Description("Compress GDI line series data.")]
        public bool GDILineSeriesCompression { get { return m_bGDILineSeriesCompression; } set { m_bGDILineSeriesCompression = value; ValueModified(this, this, 0, ""); } }
        
        /// <summary>
        /// Line series enhanced anti-aliasing.
        /// </summary>
        [System.ComponentModel.DefaultValue(EnhancedAntiAliasing.Off)]
        [System.ComponentModel.Description("Line series enhanced anti-aliasing.")]
        public EnhancedAntiAliasing LineSeriesEnhancedAntiAliasing { get { return m_enhancedAA; } set { m_enhancedAA = value; ValueModified(this, this, 0, ""); } }

    }//class RenderOptionsViewXY : ChartNode
}

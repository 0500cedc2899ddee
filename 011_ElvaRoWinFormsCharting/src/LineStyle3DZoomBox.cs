/*
 * Pattern, pattern scale, anti-aliasing and color settings for the zoom box outline, with no width
 * setting. The color starts from the default zoom rectangle color. It is kept as a serialized UI
 * Color plus a non-serialized rendering color and ARGB integer. SetColor updates all three, and
 * OnDeserialized recomputes the last two from the UI color. Property setters here only store
 * values and raise no change notification.
 */
using System;
using System.Drawing;
using ElvaRo.WinForms.Charting.TypeConverters;
using System.ComponentModel;
using ElvaRo.DirectX;
using System.Runtime.Serialization;

namespace ElvaRo.WinForms.Charting
{
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Line drawing parameters.")]
    public class LineStyle3DZoomBox : ChartNode
    {

        #region Variables

        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.ColorRD m_colorRD = DefaultColors.ZoomRectangle.ToColorRD();

        internal Color m_colorUI;

        /// <summary>
        /// Initialized from the default zoom color, then replaced by the constructor's SetColor
        /// call.
        /// </summary>
        [NonSerialized]
        internal int m_iARGB = DefaultColors.ZoomRectangle.ToArgb();

        internal LinePattern m_enumPattern = LinePattern.Solid;
        
        internal int m_iPatternScale = 1;
        
        internal LineAntialias m_enumAntiAliasing;

        

        #endregion

        #region Constructors / Destructor
        public LineStyle3DZoomBox() : this(null) { }
        #region public constructors

        public LineStyle3DZoomBox(IChartNode owner)
            : base(owner)
        {
            SetColor(m_colorRD.ToColor());
        }
        #endregion
        #endregion
        
        #region Save / Load

        private void SetColor(Color colorUI)
        {
            m_colorUI = colorUI;
            m_colorRD = m_colorUI.ToColorRD();
            m_iARGB = m_colorRD.Color;
        }
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Needed because the rendering and ARGB colors are not serialized and would otherwise come
        /// back as defaults.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            SetColor(m_colorUI);
        }
        #endregion
        #region Overrides

        public override string ToString()
        {
            return "";
        }

        #endregion

        #region Properties


        [Description("Pattern of line.")]
        [DefaultValue(typeof(LinePattern), "Solid")]
        public LinePattern Pattern
        {
            get { return m_enumPattern; }
            set { m_enumPattern = value; }
        }

        [Description("Pattern scale.")]
        [DefaultValue(1)]
        public int PatternScale
        {
            get { return m_iPatternScale; }
            set
            {
                // Stored, then clamped: values below 1, such as 0 or -5, become 1.
                m_iPatternScale = value;
				if (m_iPatternScale < 1) { m_iPatternScale = 1; }
            }
        }


        [Description("Gets and sets anti-aliased line.")]
        [DefaultValue(typeof(LineAntialias), "None")]
        public LineAntialias AntiAliasing
        {
            get { return m_enumAntiAliasing; }
            set { m_enumAntiAliasing = value; }
        }


        [Description("Line color.")]
        [DefaultValue(typeof(Color), "Yellow")]
        public Color Color
        {
            get { return m_colorUI; }
            // Goes through SetColor so the rendering and ARGB forms stay in step with the returned
            // UI color.
            set { SetColor(value); }
        }

        #endregion

    }

}

#region Using directives

using System;
using System.Drawing;
using System.ComponentModel;
using System.Runtime.Serialization;

using ElvaRo.MathComponents;

#endregion

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// Line style.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
    [Description("Line drawing parameters.")]
    public class LineStyle3DZoomBox : ChartNode
    {
        /// <summary>
        /// Enable Anti Aliasing when lines are drawn.
        /// </summary>
        internal LineAntialias m_enumAntiAliasing;

        /// <summary>
        /// Color of line
        /// </summary>
        internal System.Windows.Media.Color m_colorUI;

        /// <summary>
        /// Create new instance.
        /// </summary>
        public LineStyle3DZoomBox()
            : this(null)
        {
        }

        /// <summary>
        /// Not serialized as an exception; it is kept together with the other pattern settings.
        /// </summary>
        internal LinePattern m_enumPattern = LinePattern.Solid;

        /// <summary>
        /// Pattern scale
        /// </summary>
        internal int m_iPatternScale = 1;

        /// <summary>
        /// Color of line
        /// </summary>
        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.ColorRD m_color = CC.ToColorRD(DefaultColors.lineStyle2);

        /// <summary>
        /// Color of line
        /// </summary>
        [NonSerialized]
        internal int m_iColor = ExtensionsClass.ToColorInt(DefaultColors.lineStyle2);

        /// <summary>
        /// Create new instance.
        /// </summary>
        /// <param name="owner"></param>
        public LineStyle3DZoomBox(IChartNode owner)
            : base(owner)
        {
            // Runs the default color through SetColor so the UI, rendering and integer forms
            // agree.
            SetColor(CC.ColorUI(m_color));
        }


        /// <summary>
        /// Keeps the UI, rendering and integer colors in step; set them only through here.
        /// </summary>
        private void SetColor(System.Windows.Media.Color color)
        {
            m_colorUI = color;
            m_color = CC.ToColorRD(m_colorUI);
            m_iColor = m_color.Color;
        }

        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Restores the rendering colors after deserialization.
        /// </summary>
        /// <param name="context"></param>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            // Only the UI color is serialized, so the other two forms are rebuilt from it.
            SetColor(m_colorUI);
        }

        /// <summary>
        /// Returns an empty string.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return "";
        }

        #region Public properties

        /// <summary>
        /// Gets or sets the line pattern.
        /// </summary>
        [Description("Pattern of line.")]
        public LinePattern Pattern
        {
            get { return m_enumPattern; }
            set
            {
                // None of this class's setters raise a change notification, so edits take effect
                // only when the zoom box is next drawn.
                m_enumPattern = value;
            }
        }

        /// <summary>
        /// Gets or sets the pattern scale.
        /// </summary>
        [Description("Pattern scale.")]
        public int PatternScale
        {
            get { return m_iPatternScale; }
            set
            {
                m_iPatternScale = value;
                // Pattern scale is kept at 1 or more, e.g. 0 becomes 1.
                if (m_iPatternScale < 1)
                    m_iPatternScale = 1;
            }
        }

        /// <summary>
        /// Gets and sets whether the the anti-alias properties of the <see cref="Graphics"/> used in drawing when the lines are rendered.
        /// </summary>
        [Description("Gets and sets anti-aliased line.")]
        public LineAntialias AntiAliasing
        {
            get { return m_enumAntiAliasing; }
            set
            {
                m_enumAntiAliasing = value;
            }
        }

        /// <summary>
        /// Gets and sets the color of this line.
        /// </summary>
        [Description("Line color.")]
        public System.Windows.Media.Color Color
        {
            get { return m_colorUI; }
            set
            {
                SetColor(value);
            }
        }
        #endregion



    }
}

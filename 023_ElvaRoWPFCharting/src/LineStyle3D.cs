#region Using directives

using System;
using System.Drawing;
using System.ComponentModel;
using System.Runtime.Serialization;

using ElvaRo.MathComponents;
using ElvaRo.UI;
using ElvaRo.RenderingDefinitions;

#endregion

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// Line style.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
    [Description("Line drawing parameters.")]
    public class LineStyle3D : ChartNode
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
        /// Not serialized; deserialization resets it to Native.
        /// </summary>
        [NonSerialized]
        internal UIColorMode m_UIC;

        public LineStyle3D()
            : this(null)
        {
        }

        /// <summary>
        /// Line width
        /// </summary>
        internal double m_dWidth = 1.0;

        /// <summary>
        /// Line pattern
        /// </summary>
        internal LinePattern m_enumPattern = LinePattern.Solid;

        /// <summary>
        /// Pattern scale
        /// </summary>
        internal int m_iPatternScale = 1;

        /// <summary>
        /// Not serialized differently from other settings; changes are notified as a highlighting
        /// change.
        /// </summary>
        internal LineOptimization m_enumLineOptimization = LineOptimization.Normal;

        /// <summary>
        /// Color of line
        /// </summary>
        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.ColorRD m_color = CC.ToColorRD(DefaultColors.lineStyles[0]);

        /// <summary>
        /// Integer color of line
        /// </summary>
        [NonSerialized]
        internal int m_iColor = ExtensionsClass.ToColorInt(DefaultColors.lineStyles[0]);

        /// <summary>
        /// Create new instance.
        /// </summary>
        /// <param name="owner"></param>
        public LineStyle3D(IChartNode owner)
            : base(owner)
        {
            // Runs the default color through SetColor so all three color forms agree.
            SetColor(CC.ColorUI(m_color));
        }
        
        /// <summary>
        /// Restores the rendering colors after deserialization.
        /// </summary>
        [OnDeserialized]
        internal void OnDeserialized(StreamingContext context)
        {
            // Only the UI color is serialized, so the rendering and integer forms are rebuilt
            // here.
            m_color = CC.ToColorRD(m_colorUI);
            m_iColor = m_color.Color;
            //set native color
            m_UIC = UIColorMode.Native;
        }

        /// <summary>
        /// Update colors.
        /// </summary>
        /// <param name="color"></param>
        private void SetColor(System.Windows.Media.Color color)
        {
            m_colorUI = color;
            m_color = CC.ToColorRD(m_colorUI);
            m_iColor = m_color.Color;
        }

        /// <summary>
        /// Each conversion creates a new unowned LineStyle; the line optimization setting has no 2D
        /// counterpart and is dropped.
        /// </summary>
        public static implicit operator LineStyle(LineStyle3D s)
        {
            LineStyle NewLineStyle2D = new LineStyle();
            ElvaRo.WPF.Charting.ChartTools.ColorCopy(ref NewLineStyle2D.m_color, s.m_color, ref NewLineStyle2D.m_colorUI);
            // Recomputed from the copied color rather than taken from the source's integer color.
            NewLineStyle2D.m_iColor = NewLineStyle2D.m_color.Color;
            NewLineStyle2D.m_enumAntiAliasing = s.m_enumAntiAliasing;
            NewLineStyle2D.m_UIC = s.m_UIC;
            NewLineStyle2D.m_enumPattern = s.m_enumPattern;
            // A 3D width below 1, such as 0, is copied as is, bypassing the 2D Width setter's
            // minimum of 1.
            NewLineStyle2D.m_dWidth = s.m_dWidth;
            NewLineStyle2D.m_iPatternScale = s.m_iPatternScale;
            return NewLineStyle2D;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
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
        /// Width of line.
        /// </summary>
        [Description("Line width.")]
        public double Width
        {
            get { return m_dWidth; }
            set
            {
                // Unlike the 2D style, zero width is allowed here; only negatives are raised to 0.
                if (value < 0.0) 
                    m_dWidth = 0.0; 
                else 
                    m_dWidth = value;
                NotifyPropertyChange(this, this, (uint)NotifyFlags.DataChanged, "");
            }
        }

        /// <summary>
        /// Gets or sets the line pattern.
        /// </summary>
        [Description("Pattern of line.")]
        public LinePattern Pattern
        {
            get { return m_enumPattern; }
            set
            {
                m_enumPattern = value;
                NotifyPropertyChange(this, this, (uint)NotifyFlags.DataChanged, "");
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
                if (m_iPatternScale < 1)
                    m_iPatternScale = 1;
                NotifyPropertyChange(this, this, (uint)NotifyFlags.DataChanged, "");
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
                NotifyPropertyChange(this, this, (uint)NotifyFlags.DataChanged, "");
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
                NotifyPropertyChange(this, this, (uint)NotifyFlags.DataChanged, "");
            }
        }

        /// <summary>
        /// Defines the level of line segment optimization used when rendering the <see cref="ScatterWaterfallSeries3D"/> data points.
        /// </summary>
        [Description("Enable line rendering optimization.")]
        public LineOptimization LineOptimization
        {
            get
            {
                return this.m_enumLineOptimization;
            }
            set
            {
                this.m_enumLineOptimization = value;
                // Raises a highlighting change flag, unlike the other setters which raise a data
                // change.
                this.NotifyPropertyChange(this, this, (uint)NotifyFlags.HighlightingChanged, "");
            }
        }
        #endregion


    }
}

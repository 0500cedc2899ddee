#region Using directives

using System;
using System.Drawing;
using System.ComponentModel;
using System.Runtime.Serialization;

using ElvaRo.MathComponents;
using ElvaRo.RenderingDefinitions;
using System.Windows.Media;

#endregion

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// Line style.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
    [Description("Line drawing parameters.")]
    public class LineStyle : ChartNode, IComparable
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
        /// Line colors as integers.
        /// </summary>
        [NonSerialized]
        internal int m_iColor;
        
        /// <summary>
        /// Not serialized; deserialization resets it to Native.
        /// </summary>
        [NonSerialized]
        internal UIColorMode m_UIC;
        /// <summary>
        /// Create new instance.
        /// </summary>
        public LineStyle()
            : this(null)
        {
        }

        /// <summary>
        /// Width of line
        /// </summary>
        internal double m_dWidth = 1.0;

        /// <summary>
        /// Pattern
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
        internal ElvaRo.RenderingDefinitions.ColorRD m_color = (ElvaRo.RenderingDefinitions.ColorRD)DefaultColors.lineStyles[0];
        
        /// <summary>
        /// Create new instance.
        /// </summary>
        /// <param name="owner"></param>
        public LineStyle(IChartNode owner)
            : base(owner)
        {
            // Runs the default color through SetColor so the UI, rendering and integer forms agree
            // from the start.
            SetColor(CC.ColorUI(m_color));
            Init();
        }

        internal void Init()
        {

        }

        /// <summary>
        /// Update colors.
        /// </summary>
        /// <param name="color"></param>
        internal void SetColor(System.Windows.Media.Color color)
        {
            // All three color fields are kept in step; set them only through this method.
            m_colorUI = color;
            m_color = CC.ToColorRD(m_colorUI);
            m_iColor = m_color.Color;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Restores the rendering colors after deserialization.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            // Only the UI color is serialized, so the rendering and integer colors are rebuilt
            // from it here.
            SetColor(m_colorUI);
            m_UIC = UIColorMode.Native;

        }

        /// <summary>
        /// Returns deep copy of the object.
        /// </summary>
        /// <returns></returns>
        internal LineStyle Clone()
        {
            // Builds on the parameterless constructor, so the copy has no owner.
            LineStyle NewLineStyle2D = new LineStyle();
            ElvaRo.WPF.Charting.ChartTools.ColorCopy(ref NewLineStyle2D.m_color, m_color, ref NewLineStyle2D.m_colorUI);
            // Copied directly instead of recomputed from the copied color.
            NewLineStyle2D.m_iColor = m_iColor;
            NewLineStyle2D.m_enumAntiAliasing = m_enumAntiAliasing;
            NewLineStyle2D.m_UIC = m_UIC;
            NewLineStyle2D.m_enumPattern = m_enumPattern;
            NewLineStyle2D.m_dWidth = m_dWidth;
            NewLineStyle2D.m_iPatternScale = m_iPatternScale;
            return NewLineStyle2D;
        }


        /// <summary>
        /// Returns an empty string.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return "";
        }

        #region IComparableInt Members
        
        /// <summary>
        /// Compares two LineStyle2D with each other and determines if the property values have changed, thus if the object is dirty.
        /// </summary>
        /// <param name="other">LineStyle2D object to compare against this</param>
        /// <returns>0 if equal, other than 0 if object is dirty.</returns>
        public int CompareTo(LineStyle other)
        {
            // Equality is by reference only: two distinct styles with identical values still
            // compare as different, so any new instance counts as dirty.
            if (!ReferenceEquals(this, other))
                return -1;
            return 0;
        }

        /// <summary>
        /// Compares two LineStyle2D with each other and determines if the property values have changed, thus if the object is dirty.
        /// </summary>
        /// <param name="obj">Object to compare against</param>
        /// <returns>0 if equal, other than 0 if object is dirty.</returns>
        public int CompareTo(object obj)
        {
            if (obj is LineStyle)
                return CompareTo(obj as LineStyle);
            // Null and non-LineStyle objects always compare as different.
            return -1;
        }

        #endregion



        #region Public properties
        /// <summary>
        /// Width of line.
        /// </summary>
        [Description("Width of line.")]
        public double Width
        {
            get { return m_dWidth; }
            set
            {
                // Widths below 1, including 0 and negatives, are raised to 1; NaN fails the
                // comparison and is stored as is.
                if (value < 1)
                    m_dWidth = 1;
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
                // Pattern scale is kept at 1 or more; for example 0 or -5 becomes 1.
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
        #endregion
    }
}

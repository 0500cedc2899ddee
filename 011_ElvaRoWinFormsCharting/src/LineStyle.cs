/*
 * Holds the width, pattern, pattern scale, anti-aliasing and color used to draw a line, and
 * invalidates the object whenever a property changes. Color is kept in three synced forms: the
 * serialized UI Color, plus a rendering color and a packed ARGB integer that are not serialized.
 * SetColor updates all three, and OnDeserialized rebuilds the last two from the UI color.
 * CreateCopy clones the field values into a fresh instance, and CompareTo treats only the same
 * instance as equal.
 */
using System;
using System.Drawing;
using System.IO.Compression;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using ElvaRo.WinForms.Charting.TypeConverters;
using ElvaRo.DirectX;
using System.ComponentModel;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting
{
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Line drawing parameters.")]
    public class LineStyle : ChartNode, IComparable
    {
        
        #region Properties

        [Description("Width of line.")]
        [DefaultValue(typeof(float), "1")]
        public double Width
        {
            get { return m_dWidth; }
            set
            {
                // Widths below 1 are raised to 1; for example 0.5 is stored as 1, while 2.5 is
                // kept.
                if (value < 1) { m_dWidth = 1; } else { m_dWidth = value; }
                InvalidateObject(this, this, 48u, "");
            }
        }

        [Description("Pattern of line.")]
        [DefaultValue(typeof(LinePattern), "Solid")]
        public LinePattern Pattern
        {
            get { return m_enumPattern; }
            set
            {
                m_enumPattern = value;
                InvalidateObject(this, this, 48u, "");
            }
        }

        [Description("Pattern scale.")]
        [DefaultValue(1)]
        public int PatternScale
        {
            get { return m_iPatternScale; }
            set
            {
                // Stored first, then clamped so the scale is never below 1; 0 or -3 become 1.
                m_iPatternScale = value;
                if (m_iPatternScale < 1) { m_iPatternScale = 1; }
                InvalidateObject(this, this, 48u, "");
            }
        }

        [Description("Gets and sets anti-aliased line.")]
        [DefaultValue(typeof(LineAntialias), "None")]
        public LineAntialias AntiAliasing
        {
            get { return m_enumAntiAliasing; }
            set
            {
                m_enumAntiAliasing = value;
                InvalidateObject(this, this, 48u, "");
            }
        }

        [Description("Line color.")]
        [DefaultValue(typeof(Color), "Yellow")]
        public Color Color
        {
            get { return m_colorUI; }
            set
            {
                SetColor(value);
                InvalidateObject(this, this, 48u, "");
            }
        }
        #endregion

        #region Variables

        /// <summary>
        /// Seeded from the first default series color; the constructor then passes it through
        /// SetColor to fill the UI and ARGB forms.
        /// </summary>
        [NonSerialized]
        internal ColorRD m_colorRD = (ColorRD)DefaultColors.SeriesForBlackBackground[0];

        internal Color m_colorUI;

        [NonSerialized]
        internal int m_iARGB;

        
        internal double m_dWidth = 1;
        
        internal LinePattern m_enumPattern = LinePattern.Solid;
        
        internal int m_iPatternScale = 1;
        
        internal LineAntialias m_enumAntiAliasing;

        [NonSerialized]
        internal RD_Object m_renderingObject;

        #endregion

        #region Constructors / Destructor
        public LineStyle() : this(null) { }
        public LineStyle( IChartNode owner )
            : base( owner )

        {
            SetColor(m_colorRD.ToColor());
            InitRenderingObject();
        }

        internal void InitRenderingObject()
        {
        }

        internal void SetColor(Color colorUI)
        {
            m_colorUI = colorUI;
            m_colorRD = m_colorUI.ToColorRD();
            m_iARGB = m_colorRD.Color;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        #endregion

        #region Save / Load

        /// <summary>
        /// Non-serialized fields come back as defaults, so the rendering and ARGB colors are
        /// recomputed from the saved UI color and the rendering object is reset to RD_Object.Empty.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        { 
            SetColor(m_colorUI);
            m_renderingObject = RD_Object.Empty;
        }
        #endregion

        #region Copy
        /// <summary>
        /// The copy starts from the parameterless constructor, so it has no owner. Each line
        /// setting and the rendering object are then assigned straight to fields, bypassing the
        /// property setters and their invalidation.
        /// </summary>
        internal LineStyle CreateCopy()
        {
            LineStyle temp = new LineStyle();
            ChartTools.CopyColor(ref temp.m_colorRD, m_colorRD, ref temp.m_colorUI);
            temp.m_iARGB = m_iARGB;
            temp.m_enumAntiAliasing = m_enumAntiAliasing;
            temp.m_renderingObject = m_renderingObject;
            temp.m_enumPattern = m_enumPattern;
            temp.m_dWidth = m_dWidth;
            temp.m_iPatternScale = m_iPatternScale;
            return temp;
        }
        #endregion

        #region Overrides

        public override string ToString()
        {
            return "";
        }

        #endregion

        
        /// <summary>
        /// Returns 0 only when other is this same instance; any other LineStyle, even one with
        /// identical settings, gives -1.
        /// </summary>
        public int CompareTo(LineStyle other)
        {
            if (!ReferenceEquals(this, other))
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Null and non-LineStyle arguments fail the type test and return -1.
        /// </summary>
        public int CompareTo(Object obj)
        {
            if (obj is LineStyle)
            {
                return CompareTo(obj as LineStyle);
            }
            return -1;
        }
    }
}

/*
 * Line settings for 3D drawing: width, pattern, pattern scale, anti-aliasing, color and a line
 * optimization mode. Each property setter reports its change through ExecPropertyChanged. Here
 * RD_Object is an alias for LineJointMitering, so the non-serialized rendering object is a joint
 * mitering value, and it is set to Rounded after deserialization. The serialized UI Color drives a
 * non-serialized rendering color and ARGB integer. An implicit conversion produces a LineStyle
 * from these settings.
 */
using System;
using System.Drawing;
using ElvaRo.WinForms.Charting.TypeConverters;
using System.ComponentModel;
using System.Runtime.Serialization;
using ElvaRo.RenderingDefinitions;
using RD_Object = ElvaRo.RenderingDefinitions.LineJointMitering;

namespace ElvaRo.WinForms.Charting
{
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Line drawing parameters.")]
    public class LineStyle3D : ChartNode
    {
        #region Variables

        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.ColorRD m_colorRD = DefaultColors.SeriesForBlackBackground[0].ToColorRD();

        internal Color m_colorUI;

        /// <summary>
        /// Initialized from the default color here, but the constructor's SetColor call overwrites
        /// it from the rendering color.
        /// </summary>
        [NonSerialized]
        internal int m_iARGB = DefaultColors.SeriesForBlackBackground[0].ToArgb();

        
        internal double m_dWidth = 1;

        internal LinePattern m_enumPattern = LinePattern.Solid;
        
        internal int m_iPatternScale = 1;
        
        internal LineAntialias m_enumAntiAliasing;

        [NonSerialized]
        internal RD_Object m_renderingObject;


        internal LineOptimization m_enumLineOptimization = ElvaRo.WinForms.Charting.LineOptimization.Normal;


        #endregion

        #region Constructors / Destructor
        public LineStyle3D() : this(null) { }
        #region public constructors

        public LineStyle3D(IChartNode owner)
            : base(owner)
        {
            SetColor(m_colorRD.ToColor());
        }
        #endregion
        #endregion
        
        #region Save / Load

        /// <summary>
        /// Non-serialized fields are not restored, so both color forms are rebuilt from the saved
        /// UI color and the mitering is set to Rounded.
        /// </summary>
        [OnDeserialized]
        internal void OnDeserialized(StreamingContext context)
        {
            m_colorRD = m_colorUI.ToColorRD();
            m_iARGB = m_colorRD.Color;
            m_renderingObject = RD_Object.Rounded;
        }

        #endregion

        #region Conversion
        private void SetColor(Color colorUI)
        {
            m_colorUI = colorUI;
            m_colorRD = m_colorUI.ToColorRD();
            m_iARGB = m_colorRD.Color;
        }

        /// <summary>
        /// Creates an owner-less LineStyle and writes its fields directly, skipping its setters: a
        /// width of 0.5 is carried as 0.5, although LineStyle.Width would raise it to 1. The color
        /// goes through ChartTools.AssignColor into natja and m_colorUI, and natjm takes natja's
        /// Color value. LineOptimization has no counterpart in LineStyle and is dropped.
        /// </summary>
        public static implicit operator LineStyle(LineStyle3D s)
        {
            
            LineStyle temp = new LineStyle();
            ChartTools.AssignColor(ref temp.natja, s.m_colorRD, ref temp.m_colorUI);
            temp.natjm = temp.natja.Color;
            temp.m_enumAntiAliasing = s.m_enumAntiAliasing;
            temp.natjn = s.m_renderingObject;
            temp.m_enumPattern = s.m_enumPattern;
            temp.m_dWidth = s.m_dWidth;
            temp.m_iPatternScale = s.m_iPatternScale;
            return temp;
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #region Overrides

        public override string ToString()
        {
            return "";
        }

        #endregion

        #region Properties

        [Description("Line width.")]
        [DefaultValue(typeof(double), "1.0")]
        public double Width
        {
            get { return m_dWidth; }
            set
            {
                // Negative widths become 0, so 0 is accepted here, unlike LineStyle, which raises
                // anything below 1 to 1.
                if (value < 0) { m_dWidth = 0; } else { m_dWidth = value; }
                ExecPropertyChanged(this, this, 48u, "");
            }
        }

        [Description("Pattern of line.")]
        [DefaultValue(LinePattern.Solid)]
        public LinePattern Pattern
        {
            get { return m_enumPattern; }
            set
            {
                m_enumPattern = value;
                ExecPropertyChanged(this, this, 48u, "");
            }
        }

        [Description("Pattern scale.")]
        [DefaultValue(1)]
        public int PatternScale
        {
            get { return m_iPatternScale; }
            set
            {
                // Clamped after storing, so the scale never drops below 1.
                m_iPatternScale = value;
                if (m_iPatternScale < 1) { m_iPatternScale = 1; }
                ExecPropertyChanged(this, this, 48u, "");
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
                ExecPropertyChanged(this, this, 48u, "");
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
                ExecPropertyChanged(this, this, 48u, "");
            }
        }

        [Description("Enable line rendering optimization.")]
        [DefaultValue(typeof(LineOptimization), "Normal")]
        public LineOptimization LineOptimization
        {
            get { return m_enumLineOptimization; }
            set
            {
                m_enumLineOptimization = value;
                // Passes change flag 32 rather than the 48 used by the other line properties.
                ExecPropertyChanged(this, this, 32u, "");
            }
        }

        #endregion

    }

}

using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization;

using ColorRD = ElvaRo.RenderingDefinitions.ColorRD;



namespace ElvaRo.WinForms.Charting.DataCursor
{
    /// <summary>
    /// Configuration for data cursors interactive features
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(ElvaRo.WinForms.Charting.TypeConverters.GeneralTypeConverter))]
    [Description("Result table showing information about the closest data value.")]
    public class ConfigurePolar : ChartNode
    {
        #region Constructors and Destructor
        /// <summary>
        /// Constructor without owner
        /// </summary>
        public ConfigurePolar() : this(null)
        {			
        }

        /// <summary>
        /// Constructor with parameters
        /// </summary>
        /// <param name="owner"></param>
        public ConfigurePolar(IChartNode owner) : base(owner)
        {			
            // Defaults are set here and not in field initializers, so both constructors share
            // them.
            Initialize();
        }


        /// <summary>
        /// Initializes instances of the class
        /// </summary>
        void Initialize()
        {
            // Default values for members of this class
            m_AmplitudeLabelBackground = ColorRD.Black;
            // Both labels start as yellow text on black with a white border, giving contrast on
            // the default dark background.
            m_AngleLabelBackground = ColorRD.Black;

            m_AmplitudeLabelForeground = ColorRD.Yellow;
            m_AngleLabelForeground = ColorRD.Yellow;

            m_AmplitudeBorderColor = ColorRD.White;
            m_AngleBorderColor = ColorRD.White;

            // Line styles are created with this node as owner, so they are disposed with it in
            // Dispose.
            m_AmplitudeLineStyle = new LineStyle(this);
            m_AmplitudeLineStyle.Pattern = LinePattern.Dot;
            m_AngleLineStyle = new LineStyle(this);
            m_AngleLineStyle.Pattern = LinePattern.Dot;

            // Only the angle label follows its series color by default; the amplitude label keeps
            // its fixed border color.
            m_bAngleLabelDynamicColor = true;
            m_bAmplitudeLabelDynamicColor = false;

            m_bAngleLabelVisible = true;
            m_bAmplitudeLabelVisible = true;

            m_bAmplitudeLineVisible = true;
            m_bAngleLineVisible = true;
            InitEventHandlers();
        }

        /// <summary>
        /// Initializes event handling
        /// </summary>
        void InitEventHandlers()
        {
        }

        /// <summary>
        /// Nothing to load; kept so callers can treat this node like the others.
        /// </summary>
        internal void LoadData( DataLoadContext sender)
        {
        }

        /// <summary>
        /// Releases resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Child line styles are disposed only on explicit disposal; references are dropped in
            // both cases so they are not reused.
            if (disposing)
            {
                if (m_AmplitudeLineStyle != null)
                {
                    m_AmplitudeLineStyle.Dispose();
                }
                if (m_AngleLineStyle != null)
                {
                    m_AngleLineStyle.Dispose();
                }
            }
            m_AmplitudeLineStyle = null;
            m_AngleLineStyle = null;
            base.Dispose(disposing);
        }
        #endregion

        #region ISerializable Members
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // Deserialization bypasses the constructor, so event wiring is redone here to match a
            // newly built instance.
            InitEventHandlers();
        }

        #endregion ISerializable Members

        #region ToString() -override
        /// <summary>
        /// Converts the value of this instance to a string.
        /// </summary>
        /// <returns>string</returns>
        public override string ToString()
        {
            return "";
        }
        #endregion ToString() -override

        #region Public Properties

        /// <summary>
        /// Visibility of axis angle label.
        /// </summary>
        public bool AngleLabelVisible
        {
            get { return this.m_bAngleLabelVisible; }
            set
            {
                this.m_bAngleLabelVisible = value;
            }
        }

        /// <summary>
        /// Visibility of axis angle line.
        /// </summary>
        public bool AngleLineVisible
        {
            get { return this.m_bAngleLineVisible; }
            set
            {
                this.m_bAngleLineVisible = value;
            }
        }

        /// <summary>
        /// Visibility of axis amplitude label.
        /// </summary>
        public bool AmplitudeLabelVisible
        {
            get { return this.m_bAmplitudeLabelVisible; }
            set
            {
                this.m_bAmplitudeLabelVisible = value;
            }
        }

        /// <summary>
        /// Visibility of axis amplitude line.
        /// </summary>
        public bool AmplitudeLineVisible
        {
            get { return this.m_bAmplitudeLineVisible; }
            set
            {
                this.m_bAmplitudeLineVisible = value;
            }
        }

        /// <summary>
        /// Dynamic changing of label border color to match angle series color.
        /// </summary>
        public bool AngleLabelDynamicColor
        {
            get { return this.m_bAngleLabelDynamicColor; }
            set
            {
                this.m_bAngleLabelDynamicColor = value;
            }
        }

        /// <summary>
        /// Dynamic changing of label border color to match amplitude series color.
        /// </summary>
        public bool AmplitudeLabelDynamicColor
        {
            get { return this.m_bAmplitudeLabelDynamicColor; }
            set
            {
                this.m_bAmplitudeLabelDynamicColor = value;
            }
        }

        /// <summary>
        /// Tag marker background color.
        /// </summary>
        public Color AmplitudeLabelBackground
        {
            get { return Helpers.ToColor(m_AmplitudeLabelBackground); }
            set
            {
                m_AmplitudeLabelBackground = Helpers.ToColorRD(value);
            }
        }

        /// <summary>
        /// Tag marker border color.
        /// </summary>
        public Color AngleBorderColor
        {
            get { return Helpers.ToColor(m_AngleBorderColor); }
            set
            {
                m_AngleBorderColor = Helpers.ToColorRD(value);
            }
        }

        /// <summary>
        /// Tag marker border color.
        /// </summary>
        public Color AmplitudeBorderColor
        {
            get { return Helpers.ToColor(this.m_AmplitudeBorderColor); }
            set
            {
                this.m_AmplitudeBorderColor = Helpers.ToColorRD(value);
            }
        }

        /// <summary>
        /// Line style for series.
        /// </summary>
        public LineStyle AmplitudeLineStyle
        {
            get { return m_AmplitudeLineStyle; }
            set
            {
                // Assigns the reference as given; the previous style is not disposed and a null is
                // kept and skipped later by Dispose.
                m_AmplitudeLineStyle = value;
            }
        }

        /// <summary>
        /// Line style for series.
        /// </summary>
        public LineStyle AngleLineStyle
        {
            get { return m_AngleLineStyle; }
            set
            {
                // Same as AmplitudeLineStyle: the old style is not disposed here.
                m_AngleLineStyle = value;
            }
        }

        /// <summary>
        /// Tag marker foreground color.
        /// </summary>
        public Color AmplitudeLabelForeground
        {
            get { return Helpers.ToColor(m_AmplitudeLabelForeground); }
            set
            {
                m_AmplitudeLabelForeground = Helpers.ToColorRD(value);
            }
        }


        /// <summary>
        /// Tag marker background color.
        /// </summary>
        public Color AngleLabelBackground
        {
            get { return Helpers.ToColor(m_AngleLabelBackground); }
            set
            {
                m_AngleLabelBackground = Helpers.ToColorRD(value);
            }
        }

        /// <summary>
        /// Tag marker foreground color.
        /// </summary>
        public Color AngleLabelForeground
        {
            get { return Helpers.ToColor(m_AngleLabelForeground); }
            set
            {
                m_AngleLabelForeground = Helpers.ToColorRD(value);
            }
        }

        #endregion
        
        #region Private Properties

        #endregion

        #region Private Constructors

        #endregion

        #region Private Methods

        #endregion

        #region Private Variables


        /// <summary>
        /// Visibility value for axis angle label.
        /// </summary>
        internal bool m_bAngleLabelVisible;

        /// <summary>
        /// Visibility value for axis amplitude label.
        /// </summary>
        internal bool m_bAmplitudeLabelVisible;

        /// <summary>
        /// Set true in Initialize, so both lines show by default.
        /// </summary>
        internal bool m_bAngleLineVisible;
        internal bool m_bAmplitudeLineVisible;

        /// <summary>
        /// Defaults are true for angle and false for amplitude, set in Initialize.
        /// </summary>
        internal bool m_bAngleLabelDynamicColor;
        internal bool m_bAmplitudeLabelDynamicColor;
        /// <summary>
        /// Owned and disposed by this node unless replaced through the property setter.
        /// </summary>
        internal LineStyle m_AmplitudeLineStyle;
        internal LineStyle m_AngleLineStyle;
        /// <summary>
        /// Kept in the renderer's color type; the public properties convert to and from
        /// System.Drawing.Color on each access.
        /// </summary>
        internal ColorRD m_AmplitudeLabelBackground;
        internal ColorRD m_AmplitudeLabelForeground;
        internal ColorRD m_AngleLabelBackground;
        internal ColorRD m_AngleLabelForeground;
        internal ColorRD m_AngleBorderColor;
        internal ColorRD m_AmplitudeBorderColor;

        #endregion
    }
}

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
    public class ConfigureSmith : ChartNode
    {
        #region Constructors and Destructor
        /// <summary>
        /// Constructor without owner
        /// </summary>
        public ConfigureSmith() : this(null)
        {			
        }

        /// <summary>
        /// Constructor with parameters
        /// </summary>
        /// <param name="owner"></param>
        public ConfigureSmith(IChartNode owner) : base(owner)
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
            m_ImgLabelBackground = ColorRD.Black;
            // Both labels start as yellow text on black with a white border.
            m_RealLabelBackground = ColorRD.Black;

            m_ImgLabelForeground = ColorRD.Yellow;
            m_RealLabelForeground = ColorRD.Yellow;

            m_ImgBorderColor = ColorRD.White;
            m_RealBorderColor = ColorRD.White;

            // Line styles are created with this node as owner, so they are disposed with it in
            // Dispose.
            m_ImgLineStyle = new LineStyle(this);
            m_ImgLineStyle.Pattern = LinePattern.Dot;
            m_RealLineStyle = new LineStyle(this);
            m_RealLineStyle.Pattern = LinePattern.Dot;

            // Unlike the polar settings, neither label follows its series color by default.
            m_bRealLabelDynamicColor = false;
            m_bImgLabelDynamicColor = false;

            m_bRealLabelVisible = true;
            m_bImgLabelVisible = true;

            m_bImgLineVisible = true;
            m_bRealLineVisible = true;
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
            // both cases.
            if (disposing)
            {
                if (m_ImgLineStyle != null)
                {
                    m_ImgLineStyle.Dispose();
                }
                if (m_RealLineStyle != null)
                {
                    m_RealLineStyle.Dispose();
                }
            }
            m_ImgLineStyle = null;
            m_RealLineStyle = null;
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
        /// Visibility of axis Real label.
        /// </summary>
        public bool RealLabelVisible
        {
            get { return this.m_bRealLabelVisible; }
            set
            {
                this.m_bRealLabelVisible = value;
            }
        }

        /// <summary>
        /// Visibility of axis Real line.
        /// </summary>
        public bool RealLineVisible
        {
            get { return this.m_bRealLineVisible; }
            set
            {
                this.m_bRealLineVisible = value;
            }
        }

        /// <summary>
        /// Visibility of axis Imaginary label.
        /// </summary>
        public bool ImaginaryLabelVisible
        {
            get { return this.m_bImgLabelVisible; }
            set
            {
                this.m_bImgLabelVisible = value;
            }
        }

        /// <summary>
        /// Visibility of axis Imaginary line.
        /// </summary>
        public bool ImaginaryLineVisible
        {
            get { return this.m_bImgLineVisible; }
            set
            {
                this.m_bImgLineVisible = value;
            }
        }

        /// <summary>
        /// Dynamic changing of label border color to match Real series color.
        /// </summary>
        public bool RealLabelDynamicColor
        {
            get { return this.m_bRealLabelDynamicColor; }
            set
            {
                this.m_bRealLabelDynamicColor = value;
            }
        }

        /// <summary>
        /// Dynamic changing of label border color to match Imaginary series color.
        /// </summary>
        public bool ImaginaryLabelDynamicColor
        {
            get { return this.m_bImgLabelDynamicColor; }
            set
            {
                this.m_bImgLabelDynamicColor = value;
            }
        }

        /// <summary>
        /// Tag marker background color.
        /// </summary>
        public Color ImaginaryLabelBackground
        {
            get { return Helpers.ToColor(m_ImgLabelBackground); }
            set
            {
                m_ImgLabelBackground = Helpers.ToColorRD(value);
            }
        }

        /// <summary>
        /// Tag marker border color.
        /// </summary>
        public Color RealBorderColor
        {
            get { return Helpers.ToColor(m_RealBorderColor); }
            set
            {
                m_RealBorderColor = Helpers.ToColorRD(value);
            }
        }

        /// <summary>
        /// Tag marker border color.
        /// </summary>
        public Color ImaginaryBorderColor
        {
            get { return Helpers.ToColor(this.m_ImgBorderColor); }
            set
            {
                this.m_ImgBorderColor = Helpers.ToColorRD(value);
            }
        }

        /// <summary>
        /// Line style for series.
        /// </summary>
        public LineStyle ImaginaryLineStyle
        {
            get { return m_ImgLineStyle; }
            set
            {
                // Assigns the reference as given; the previous style is not disposed and a null is
                // kept and skipped later by Dispose.
                m_ImgLineStyle = value;
            }
        }

        /// <summary>
        /// Line style for series.
        /// </summary>
        public LineStyle RealLineStyle
        {
            get { return m_RealLineStyle; }
            set
            {
                // Same as ImaginaryLineStyle: the old style is not disposed here.
                m_RealLineStyle = value;
            }
        }

        /// <summary>
        /// Tag marker foreground color.
        /// </summary>
        public Color ImaginaryLabelForeground
        {
            get { return Helpers.ToColor(m_ImgLabelForeground); }
            set
            {
                m_ImgLabelForeground = Helpers.ToColorRD(value);
            }
        }


        /// <summary>
        /// Tag marker background color.
        /// </summary>
        public Color RealLabelBackground
        {
            get { return Helpers.ToColor(m_RealLabelBackground); }
            set
            {
                m_RealLabelBackground = Helpers.ToColorRD(value);
            }
        }

        /// <summary>
        /// Tag marker foreground color.
        /// </summary>
        public Color RealLabelForeground
        {
            get { return Helpers.ToColor(m_RealLabelForeground); }
            set
            {
                m_RealLabelForeground = Helpers.ToColorRD(value);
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
        /// Visibility value for axis Real label.
        /// </summary>
        internal bool m_bRealLabelVisible;

        /// <summary>
        /// Visibility value for axis Imaginary label.
        /// </summary>
        internal bool m_bImgLabelVisible;

        /// <summary>
        /// Visibility value for axis Real linestyle.
        /// </summary>
        internal bool m_bRealLineVisible;
        /// <summary>
        /// Visibility value for axis imaginary linestyle.
        /// </summary>
        internal bool m_bImgLineVisible;

        /// <summary>
        /// Both default to false, set in Initialize.
        /// </summary>
        internal bool m_bRealLabelDynamicColor;
        internal bool m_bImgLabelDynamicColor;
        /// <summary>
        /// Owned and disposed by this node unless replaced through the property setter.
        /// </summary>
        internal LineStyle m_ImgLineStyle;
        internal LineStyle m_RealLineStyle;
        /// <summary>
        /// Kept in the renderer's color type; the public properties convert to and from
        /// System.Drawing.Color on each access.
        /// </summary>
        internal ColorRD m_ImgLabelBackground;
        internal ColorRD m_ImgLabelForeground;
        internal ColorRD m_RealLabelBackground;
        internal ColorRD m_RealLabelForeground;
        internal ColorRD m_RealBorderColor;
        internal ColorRD m_ImgBorderColor;

        #endregion
    }
}

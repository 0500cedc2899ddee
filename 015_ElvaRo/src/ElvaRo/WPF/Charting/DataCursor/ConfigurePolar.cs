using System;
using ElvaRo.RenderingDefinitions;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Windows.Media;

namespace ElvaRo.WPF.Charting.DataCursor
{
    /// <summary>
    /// Result table showing information about the closest data value.
    /// </summary>
    [Serializable]
    [Description("Result table showing information about the closest data value.")]
    public class ConfigurePolar : ChartNode
    {


        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public ConfigurePolar() : this(null)
        {
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="owner">Owner node</param>
        public ConfigurePolar(IChartNode owner) : base(owner)
        {
            // All defaults are set here and not in field initializers, so every constructor path
            // gets the same starting state.
            Construct();
        }
        #endregion
        #region Declaration
        /// <summary>
        /// These fields have no initializers, so only Construct gives them their defaults, and
        /// every constructor must reach it.
        /// </summary>
        internal bool m_bAngleLabelVisible;
        internal bool m_bAmplitudeLabelVisible;

        internal bool m_bAngleLineVisible;
        internal bool m_bAmplitudeLineVisible;
        internal bool m_bAngleLabelUseSeriesColor;
        internal bool m_bAmplitudeLabelUseSeriesColor;

        internal LineStyle m_AmplitudeLineStyle;
        internal LineStyle m_AngleLineStyle;

        /// <summary>
        /// With the defaults, labels use yellow text on black with a white border; series colouring
        /// is on by default and is meant to replace the label colour.
        /// </summary>
        internal ColorRD m_AmplitudeLabelBackground;
        internal ColorRD m_AmplitudeLabelForeground;
        internal ColorRD m_AngleLabelBackground;
        internal ColorRD m_AngleLabelForeground;
        internal ColorRD m_AngleLabelBorderColor;
        internal ColorRD m_AmplitudeLabelBorderColor;
        #endregion
        #region Methods
        private void Construct()
        {
            m_AmplitudeLabelBackground = ColorRD.Black;
            m_AngleLabelBackground = ColorRD.Black;
            m_AmplitudeLabelForeground = ColorRD.Yellow;
            m_AngleLabelForeground = ColorRD.Yellow;
            m_AmplitudeLabelBorderColor = ColorRD.White;
            m_AngleLabelBorderColor = ColorRD.White;
            // Each line style is created with this node as owner and drawn dotted by default. The
            // node disposes both styles itself.
            m_AmplitudeLineStyle = new LineStyle(this) { Pattern = LinePattern.Dot };
            m_AngleLineStyle = new LineStyle(this) { Pattern = LinePattern.Dot };
            m_bAngleLabelUseSeriesColor = true;
            m_bAmplitudeLabelUseSeriesColor = true;
            m_bAngleLabelVisible = true;
            m_bAmplitudeLabelVisible = true;
            m_bAmplitudeLineVisible = true;
            m_bAngleLineVisible = true;
            AddStylesToInternalList();
        }
        private void AddStylesToInternalList()
        {
        }
        internal void XmlLinkResolved(XmlLink link)
        {
        }
        /// <summary>
        /// The styles are disposed only on an explicit dispose, but the references are cleared in
        /// both cases so later use fails plainly instead of touching a disposed object.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if ((m_AmplitudeLineStyle != null))
                {
                    m_AmplitudeLineStyle.Dispose();
                }
                if ((m_AngleLineStyle != null))
                {
                    m_AngleLineStyle.Dispose();
                }
            }
            m_AmplitudeLineStyle = null;
            m_AngleLineStyle = null;
            base.Dispose(disposing);
        }
        /// <summary>
        /// Field defaults and constructors are not run on deserialization; the line styles and
        /// colours come from the serialized data.
        /// </summary>
        [OnDeserialized]
        void OnDeserialized(StreamingContext context)
        {
            AddStylesToInternalList();
        }
        /// <summary>
        /// Converts to a string the value of this instance
        /// </summary>
        /// <returns> </returns>
        public override string ToString()
        {
            return "";
        }
        #endregion

        #region Properties

        /// <summary>
        /// Defines if the angle axis label is visible
        /// </summary>
        public bool AngleLabelVisible
        {
            get { return m_bAngleLabelVisible; }
            set
            {
                m_bAngleLabelVisible = value;
            }
        }

        /// <summary>
        /// Defines if the angle cursor line is visible
        /// </summary>
        public bool AngleLineVisible
        {
            get { return m_bAngleLineVisible; }
            set
            {
                m_bAngleLineVisible = value;
            }
        }

        /// <summary>
        /// Defines if the amplitude axis label is visible
        /// </summary>
        public bool AmplitudeLabelVisible
        {
            get { return m_bAmplitudeLabelVisible; }
            set
            {
                m_bAmplitudeLabelVisible = value;
            }
        }

        /// <summary>
        /// Defines if the amplitude cursor line is visible
        /// </summary>
        public bool AmplitudeLineVisible
        {
            get { return m_bAmplitudeLineVisible; }
            set
            {
                m_bAmplitudeLineVisible = value;
            }
        }

        /// <summary>
        /// If set, the color of the data point closest to the cursor is used as a color for the label
        /// </summary>
        public bool AngleLabelUseSeriesColor
        {
            get { return m_bAngleLabelUseSeriesColor; }
            set
            {
                m_bAngleLabelUseSeriesColor = value;
            }
        }

        /// <summary>
        /// If set, the color of the data point closest to the cursor is used as a color for the label
        /// </summary>
        public bool AmplitudeLabelUseSeriesColor
        {
            get { return m_bAmplitudeLabelUseSeriesColor; }
            set
            {
                m_bAmplitudeLabelUseSeriesColor = value;
            }
        }

        /// <summary>
        /// Amplitude axis label background color
        /// </summary>
        public Color AmplitudeLabelBackground
        {
            get
            {
                return global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_AmplitudeLabelBackground);
            }
            set
            {
                m_AmplitudeLabelBackground = value.ToColorRD();
            }
        }

        /// <summary>
        /// Angle axis label border color
        /// </summary>
        public Color AngleLabelBorderColor
        {
            get
            {
                return global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_AngleLabelBorderColor);
            }
            set
            {
                m_AngleLabelBorderColor = value.ToColorRD();
            }
        }

        /// <summary>
        /// Amplitude axis label border color
        /// </summary>
        public Color AmplitudeLabelBorderColor
        {
            get
            {
                return global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_AmplitudeLabelBorderColor);
            }
            set
            {
                m_AmplitudeLabelBorderColor = value.ToColorRD();
            }
        }

        /// <summary>
        /// Line style used by the amplitude axis cursor
        /// </summary>
        public LineStyle AmplitudeLineStyle
        {
            get
            {
                return m_AmplitudeLineStyle;
            }
            // The setter replaces the reference without disposing the old style, and Dispose later
            // disposes whatever style is assigned at that time.
            set
            {
                m_AmplitudeLineStyle = value;
            }
        }

        /// <summary>
        /// Line style used by the angle axis cursor
        /// </summary>
        public LineStyle AngleLineStyle
        {
            get
            {
                return m_AngleLineStyle;
            }
            set
            {
                m_AngleLineStyle = value;
            }
        }

        /// <summary>
        /// Amplitude label foreground 
        /// </summary>
        public Color AmplitudeLabelForeground
        {
            get
            {
                return global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_AmplitudeLabelForeground);
            }
            set
            {
                m_AmplitudeLabelForeground = value.ToColorRD();
            }
        }

        /// <summary>
        /// Angle label background 
        /// </summary>
        public Color AngleLabelBackground
        {
            get
            {
                return global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_AngleLabelBackground);
            }
            set
            {
                m_AngleLabelBackground = value.ToColorRD();
            }
        }

        /// <summary>
        /// Angle label foreground 
        /// </summary>
        public Color AngleLabelForeground
        {
            get
            {
                return global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_AngleLabelForeground);
            }
            set
            {
                m_AngleLabelForeground = value.ToColorRD();
            }
        }

        #endregion
    }
}

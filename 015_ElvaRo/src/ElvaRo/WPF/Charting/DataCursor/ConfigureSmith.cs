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
    public class ConfigureSmith : ChartNode
    {




        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public ConfigureSmith() : this(null)
        {
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="owner">Owner node</param>
        public ConfigureSmith(IChartNode owner) : base(owner)
        {
            // Every constructor passes through here, because the fields have no initializers of
            // their own.
            Construct();
        }
        #endregion
        #region Declaration

        /// <summary>
        /// Real and imaginary mirror the polar angle and amplitude settings one for one; a change
        /// here usually needs the same change in ConfigurePolar.
        /// </summary>
        internal bool m_bRealLabelVisible;
        internal bool m_bImgLabelVisible;

        internal bool m_bRealLineVisible;
        internal bool m_bImgLineVisible;
        internal bool m_bRealLabelUseSeriesColor;
        internal bool m_bImgLabelUseSeriesColor;

        /// <summary>
        /// Both cursor lines get their own dotted LineStyle owned by this node, so changing one
        /// never changes the other.
        /// </summary>
        internal LineStyle m_ImgLineStyle;
        internal LineStyle m_RealLineStyle;

        internal ColorRD m_ImgLabelBackground;
        internal ColorRD m_ImgLabelForeground;
        internal ColorRD m_RealLabelBackground;
        internal ColorRD m_RealLabelForeground;
        internal ColorRD m_RealLabelBorderColor;
        internal ColorRD m_ImgLabelBorderColor;
        #endregion
        #region Methods
        private void Construct()
        {


            m_ImgLabelBackground = ColorRD.Black;
            m_RealLabelBackground = ColorRD.Black;
            m_ImgLabelForeground = ColorRD.Yellow;
            m_RealLabelForeground = ColorRD.Yellow;
            m_ImgLabelBorderColor = ColorRD.White;
            m_RealLabelBorderColor= ColorRD.White;
            m_ImgLineStyle = new LineStyle(this) { Pattern = LinePattern.Dot };
            m_RealLineStyle = new LineStyle(this) { Pattern = LinePattern.Dot };
            m_bRealLabelUseSeriesColor = true;
            m_bImgLabelUseSeriesColor = true;
            m_bRealLabelVisible = true;
            m_bImgLabelVisible = true;
            m_bImgLineVisible = true;
            m_bRealLineVisible = true;
            AddStylesToInternalList();
        }
        private void AddStylesToInternalList()
        {
        }
        internal void XmlLinkResolved(XmlLink link)
        {
        }
        /// <summary>
        /// Both line styles are owned by this node and are disposed only when disposing is true;
        /// the references are cleared either way.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if ((m_ImgLineStyle != null))
                {
                    m_ImgLineStyle.Dispose();
                }
                if ((m_RealLineStyle != null))
                {
                    m_RealLineStyle.Dispose();
                }
            }
            m_ImgLineStyle = null;
            m_RealLineStyle = null;
            base.Dispose(disposing);
        }
        /// <summary>
        /// Deserialization bypasses Construct, so the serialized line styles and colours are kept
        /// as loaded.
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
        /// Defines if the Real value axis label is visible
        /// </summary>
        public bool RealLabelVisible
        {
            get { return m_bRealLabelVisible; }
            set
            {
                m_bRealLabelVisible = value;
            }
        }

        /// <summary>
        /// Defines if the Real value cursor line is visible
        /// </summary>
        public bool RealLineVisible
        {
            get { return m_bRealLineVisible; }
            set
            {
                m_bRealLineVisible = value;
            }
        }

        /// <summary>
        /// Defines if the Imaginary axis label is visible
        /// </summary>
        public bool ImaginaryLabelVisible
        {
            get { return m_bImgLabelVisible; }
            set
            {
                m_bImgLabelVisible = value;
            }
        }

        /// <summary>
        /// Defines if the Imaginary cursor line is visible
        /// </summary>
        public bool ImaginaryLineVisible
        {
            get { return m_bImgLineVisible; }
            set
            {
                m_bImgLineVisible = value;
            }
        }

        /// <summary>
        /// If set, the color of the data point closest to the cursor is used as a color for the label
        /// </summary>
        public bool RealLabelUseSeriesColor
        {
            get { return m_bRealLabelUseSeriesColor; }
            set
            {
                m_bRealLabelUseSeriesColor = value;
            }
        }

        /// <summary>
        /// If set, the color of the data point closest to the cursor is used as a color for the label
        /// </summary>
        public bool ImaginaryLabelUseSeriesColor
        {
            get { return m_bImgLabelUseSeriesColor; }
            set
            {
                m_bImgLabelUseSeriesColor = value;
            }
        }

        /// <summary>
        /// Imaginary value axis label background color
        /// </summary>
        public Color ImaginaryLabelBackground
        {
            get
            {
                return global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_ImgLabelBackground);
            }
            set
            {
                m_ImgLabelBackground = value.ToColorRD();
            }
        }

        /// <summary>
        /// Real value axis label border color
        /// </summary>
        public Color RealBorderColor
        {
            // The public names RealBorderColor and ImaginaryBorderColor map to the label border
            // colour fields.
            get
            {
                return global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_RealLabelBorderColor);
            }
            set
            {
                m_RealLabelBorderColor = value.ToColorRD();
            }
        }

        /// <summary>
        /// Imaginary value axis label border color
        /// </summary>
        public Color ImaginaryBorderColor
        {
            get
            {
                return global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_ImgLabelBorderColor);
            }
            set
            {
                m_ImgLabelBorderColor = value.ToColorRD();
            }
        }

        /// <summary>
        /// Line style used by the imaginary value axis cursor
        /// </summary>
        public LineStyle ImaginaryLineStyle
        {
            get
            {
                return m_ImgLineStyle;
            }
            // Whatever style is assigned here is disposed together with this node, so a shared
            // style must not be assigned to two nodes.
            set
            {
                m_ImgLineStyle = value;
            }
        }

        /// <summary>
        /// Line style used by the Real value axis cursor
        /// </summary>
        public LineStyle RealLineStyle
        {
            get
            {
                return m_RealLineStyle;
            }
            set
            {
                m_RealLineStyle = value;
            }
        }

        /// <summary>
        /// Imaginary value label foreground 
        /// </summary>
        public Color ImaginaryLabelForeground
        {
            get
            {
                return global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_ImgLabelForeground);
            }
            set
            {
                m_ImgLabelForeground = value.ToColorRD();
            }
        }

        /// <summary>
        /// Real value label background 
        /// </summary>
        public Color RealLabelBackground
        {
            get
            {
                return global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_RealLabelBackground);
            }
            set
            {
                m_RealLabelBackground = value.ToColorRD();
            }
        }

        /// <summary>
        /// Real value label foreground 
        /// </summary>
        public Color RealLabelForeground
        {
            get
            {
                return global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_RealLabelForeground);
            }
            set
            {
                m_RealLabelForeground = value.ToColorRD();
            }
        }
        #endregion
    }
}

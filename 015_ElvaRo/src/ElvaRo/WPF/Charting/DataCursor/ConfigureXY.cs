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
    public class ConfigureXY : ChartNode
    {
        #region Constructor
        public ConfigureXY() : this((IChartNode)null)
        {
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="owner">Owner node</param>
        public ConfigureXY(IChartNode owner) : base(owner)
        {
            Construct();
        }
        #endregion
        #region Declaration

        /// <summary>
        /// The field initializers differ from Construct: backgrounds start white and foregrounds
        /// black here, but Construct then sets black and yellow, so the constructor values are what
        /// callers see.
        /// </summary>
        internal bool m_bXAxisLabelVisible = true;
        internal bool m_bYAxisLabelVisible = true;

        internal bool m_bXAxisLineVisible = true;
        internal bool m_bYAxisLineVisible = true;

        internal bool m_bXAxisLabelUseSeriesColor = true;
        internal bool m_bYAxisLabelUseSeriesColor = true;

        /// <summary>
        /// These initial colours are replaced in Construct, so changing them here has no effect on
        /// constructed instances.
        /// </summary>
        internal ColorRD m_XAxisLabelBackground = ColorRD.White;
        internal ColorRD m_XAxisLabelForeground = ColorRD.Black;
        internal ColorRD m_YAxisLabelBackground = ColorRD.White;
        internal ColorRD m_YAxisLabelForeground = ColorRD.Black;
        internal ColorRD m_XAxisLabelBorderColor = ColorRD.White;
        internal ColorRD m_YAxisLabelBorderColor = ColorRD.White;

        #endregion
        #region Methods
        /// <summary>
        /// These are the values that take effect after construction; a deserialized instance keeps
        /// its stored colours instead.
        /// </summary>
        private void Construct()
        {
            m_XAxisLabelBackground = ColorRD.Black;
            m_YAxisLabelBackground = ColorRD.Black;
            m_XAxisLabelForeground = ColorRD.Yellow;
            m_YAxisLabelForeground = ColorRD.Yellow;
            m_YAxisLabelBorderColor = ColorRD.White;
            m_XAxisLabelBorderColor = ColorRD.White;
            m_bXAxisLabelUseSeriesColor = true;
            m_bYAxisLabelUseSeriesColor = true;
            m_bXAxisLabelVisible = true;
            m_bYAxisLabelVisible = true;
            m_bYAxisLineVisible = true;
            m_bXAxisLineVisible = true;
            AddStylesToInternalList();
        }
        private void AddStylesToInternalList()
        {
        }
        internal void XmlLinkResolved(XmlLink link)
        {
        }
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        /// <summary>
        /// Deserialization keeps the stored values and runs neither the field initializers nor
        /// Construct.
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
        /// Defines if the X axis label is visible
        /// </summary>
        public bool XAxisLabelVisible
        {
            get { return m_bXAxisLabelVisible; }
            set
            {
                m_bXAxisLabelVisible = value;
            }
        }

        /// <summary>
        /// Defines if the X axis cursor line is visible
        /// </summary>
        public bool XAxisLineVisible
        {
            get { return m_bXAxisLineVisible; }
            set
            {
                m_bXAxisLineVisible = value;
            }
        }

        /// <summary>
        /// Defines if the Y axis label is visible
        /// </summary>
        public bool YAxisLabelVisible
        {
            get { return m_bYAxisLabelVisible; }
            set
            {
                m_bYAxisLabelVisible = value;
            }
        }

        /// <summary>
        /// Defines if the Y axis cursor line is visible
        /// </summary>
        public bool YAxisLineVisible
        {
            get { return m_bYAxisLineVisible; }
            set
            {
                m_bYAxisLineVisible = value;
            }
        }

        /// <summary>
        ///If set, the color of the data point closest to the cursor is used as a color for the label
        /// </summary>
        public bool XAxisLabelUseSeriesColor
        {
            get { return m_bXAxisLabelUseSeriesColor; }
            set
            {
                m_bXAxisLabelUseSeriesColor = value;
            }
        }

        /// <summary>
        /// If set, the color of the data point closest to the cursor is used as a color for the label
        /// </summary>
        public bool YAxisLabelUseSeriesColor
        {
            get { return m_bYAxisLabelUseSeriesColor; }
            set
            {
                m_bYAxisLabelUseSeriesColor = value;
            }
        }

        /// <summary>
        /// X axis label background color
        /// </summary>
        public Color XAxisLabelBackground
        {
            get
            {
                // Colours are stored as ColorRD and converted on each access to and from a WPF
                // Color.
                return m_XAxisLabelBackground.From();
            }
            set
            {
                m_XAxisLabelBackground = value.ToColorRD();
            }
        }

        /// <summary>
        /// X axis label border color
        /// </summary>
        public Color XAxisLabelBorderColor
        {
            get
            {
                return m_XAxisLabelBorderColor.From();
            }
            set
            {
                m_XAxisLabelBorderColor = value.ToColorRD();
            }
        }

        /// <summary>
        /// Y axis label border color
        /// </summary>
        public Color YAxisLabelBorderColor
        {
            get
            {
                return m_YAxisLabelBorderColor.From();
            }
            set
            {
                m_YAxisLabelBorderColor = value.ToColorRD();
            }
        }


        /// <summary>
        /// X axis label foreground color
        /// </summary>
        public Color XAxisLabelForeground
        {
            get
            {
                return m_XAxisLabelForeground.From();
            }
            set
            {
                m_XAxisLabelForeground = value.ToColorRD();
            }
        }

        /// <summary>
        /// Y axis label background color
        /// </summary>
        public Color YAxisLabelBackground
        {
            get
            {
                return m_YAxisLabelBackground.From();
            }
            set
            {
                m_YAxisLabelBackground = value.ToColorRD();
            }
        }

        /// <summary>
        /// Y axis label foreground color
        /// </summary>
        public Color YAxisLabelForeground
        {
            get
            {
                return m_YAxisLabelForeground.From();
            }
            set
            {
                m_YAxisLabelForeground = value.ToColorRD();
            }
        }
        #endregion
    }
}

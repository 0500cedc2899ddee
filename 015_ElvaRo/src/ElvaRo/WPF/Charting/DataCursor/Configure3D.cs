using System;
using ElvaRo.RenderingDefinitions;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows.Media;

namespace ElvaRo.WPF.Charting.DataCursor
{
    /// <summary>
    /// Result table showing information about the closest data value.
    /// </summary>
    [Serializable]
    [Description("Result table showing information about the closest data value.")]
    public class Configure3D : ChartNode
    {
        #region Constructor
        /// <summary>
        /// This parameterless constructor creates an instance with no owner, which a serializer or
        /// designer can use.
        /// </summary>
        public Configure3D() : this(null)
        {
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="owner">Owner node</param>
        public Configure3D(IChartNode owner) : base(owner)
        {
            Construct();
        }
        #endregion
        #region Declaration
        /// <summary>
        /// The same defaults are assigned again in Construct; both places must be changed together,
        /// or the instance loses the new value.
        /// </summary>
        internal bool m_bXAxisLineVisible = true;
        internal bool m_bYAxisLineVisible = true;
        internal bool m_bZAxisLineVisible = true;
        /// <summary>
        /// The Arrow fields hold what the public XAxisLabelVisible, YAxisLabelVisible and
        /// ZAxisLabelVisible properties report, so labels and arrows share one flag per axis.
        /// </summary>
        internal bool m_bXAxisArrowVisible = true;
        internal bool m_bYAxisArrowVisible = true;
        internal bool m_bZAxisArrowVisible = true;

        internal bool m_bXAxisArrowUseSeriesColor = true;
        internal bool m_bYAxisArrowUseSeriesColor = true;
        internal bool m_bZAxisArrowUseSeriesColor = true;

        /// <summary>
        /// Arrow label backgrounds start out white, unlike the black label backgrounds used by the
        /// XY, polar and Smith settings.
        /// </summary>
        internal ColorRD m_XAxisArrowBackground = ColorRD.White;
        internal ColorRD m_ZAxisArrowBackground = ColorRD.White;
        internal ColorRD m_YAxisArrowBackground = ColorRD.White;

        #endregion
        #region Methods
        /// <summary>
        /// Construct repeats the field initializers with the same values, so the defaults for this
        /// class live in two places.
        /// </summary>
        private void Construct()
        {
            m_XAxisArrowBackground= ColorRD.White;
            m_YAxisArrowBackground = ColorRD.White;
            m_ZAxisArrowBackground = ColorRD.White;
            m_bXAxisLineVisible = true;
            m_bYAxisLineVisible = true;
            m_bZAxisLineVisible = true;
            m_bXAxisArrowVisible = true;
            m_bYAxisArrowVisible = true;
            m_bZAxisArrowVisible = true;
            m_bXAxisArrowUseSeriesColor = true;
            m_bZAxisArrowUseSeriesColor = true;
            m_bYAxisArrowUseSeriesColor = true;
            // This call is kept in step with OnDeserialized, so any styles later added to the
            // internal list are registered both after construction and after deserialization.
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
        [OnDeserialized]
        void OnDeserialized(StreamingContext context)
        {
            // Deserialization skips the constructors, so styles are registered again here.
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
        /// Defines if the cursor line on the X axis is visible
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
        /// Defines if the cursor line on the Y axis is visible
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
        /// Defines if the cursor line on the Z axis is visible
        /// </summary>
        public bool ZAxisLineVisible
        {
            get { return m_bZAxisLineVisible; }
            set
            {
                m_bZAxisLineVisible = value;
            }
        }
        /// <summary>
        /// Defines if the X axis label is visible
        /// </summary>
        public bool XAxisLabelVisible
        {
            // The label flag is stored in the arrow field for this axis.
            get { return m_bXAxisArrowVisible; }
            set
            {
                m_bXAxisArrowVisible = value;
            }
        }

        /// <summary>
        /// Defines if the Y axis label is visible
        /// </summary>
        public bool YAxisLabelVisible
        {
            get { return m_bYAxisArrowVisible; }
            set
            {
                m_bYAxisArrowVisible = value;
            }
        }
        /// <summary>
        /// Defines if the Z axis label is visible
        /// </summary>
        public bool ZAxisLabelVisible
        {
            get { return m_bZAxisArrowVisible; }
            set
            {
                m_bZAxisArrowVisible = value;
            }
        }
        /// <summary>
        /// If set, the color of the data point closest to the cursor is used as a color for the label
        /// </summary>
        public bool XAxisArrowUseSeriesColor
        {
            get { return m_bXAxisArrowUseSeriesColor; }
            set
            {
                m_bXAxisArrowUseSeriesColor = value;
            }
        }

        /// <summary>
        /// If set, the color of the data point closest to the cursor is used as a color for the label
        /// </summary>
        public bool YAxisArrowUseSeriesColor
        {
            get { return m_bYAxisArrowUseSeriesColor; }
            set
            {
                m_bYAxisArrowUseSeriesColor = value;
            }
        }
        /// <summary>
        /// If set, the color of the data point closest to the cursor is used as a color for the label
        /// </summary>
        public bool ZAxisArrowUseSeriesColor
        {
            get { return m_bZAxisArrowUseSeriesColor; }
            set
            {
                m_bZAxisArrowUseSeriesColor = value;
            }
        }

        /// <summary>
        /// X axis arrow label background color
        /// </summary>
        public Color XAxisArrowBackground
        {

            get
            {
                // The colour is kept as ColorRD and converted to and from a WPF Color on each
                // access, so the getter returns a new value each time.
                return global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_XAxisArrowBackground);
            }
            set
            {
                m_XAxisArrowBackground = value.ToColorRD();
                
            }
        }

        /// <summary>
        /// Z axis arrow label background color
        /// </summary>
        public Color ZAxisArrowBackground
        {

            get
            {
                return global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_ZAxisArrowBackground);
            }
            set
            {
                m_ZAxisArrowBackground = value.ToColorRD();

            }
        }


        /// <summary>
        /// Y axis arrow label background color
        /// </summary>
        public Color YAxisArrowBackground
        {

            get
            {
                return global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_YAxisArrowBackground);
            }
            set
            {
                m_YAxisArrowBackground = value.ToColorRD();
            }
        }
        #endregion
    }
}

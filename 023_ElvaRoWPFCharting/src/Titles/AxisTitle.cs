using System;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.TypeConverters;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace ElvaRo.WPF.Charting.Titles
{
    /// <summary>
    /// Axis title. Shows title text for axis.
    /// </summary>
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Axis title. Shows title text for axis.")]
    [Serializable]
    public class AxisTitle : BorderedFilledTitle
    {
        #region Fields
        /// <summary>
        /// Alignment value.
        /// </summary>
        internal double m_dAlignToValue;
        /// <summary>
        /// Title distance from axis line. Value is ignored, if AxisTitleAutoPlacement is enabled.
        /// </summary>
        internal int m_iDistanceFromAxis = 10;

        /// <summary>
        /// Runtime distance is not serialized and is reset to 10 after deserialization, independent
        /// of DistanceToAxis.
        /// </summary>
        [NonSerialized]
        internal int m_actualDistance = 10;
        #endregion
        #region Constructors
        /// <summary>
        /// Default constructor.
        /// </summary>
        public AxisTitle()
            :
            base()
        {
            InitializeState();
        }
        /// <summary>
        /// Constructor to be used, if class is being created inside Chart control. Documented only for internal use!
        /// </summary>
        public AxisTitle(IChartNode owner)
            : base(owner)
        {
            InitializeState();
        }
        internal AxisTitle(IChartNode owner, FontUsage fontUsage)
            : base(owner, fontUsage)
        {
            InitializeState();
        }
        #endregion

        /// <summary>
        /// Method contains main construtor state.
        /// Called automatically, when class is instantiated.
        /// </summary>
        private void InitializeState()
        {
            // Fills both the UI color and the rendering color from the default, keeping the two in
            // step.
            ChartTools.SetColorAndUpdateColorRD(ref m_colorUI, DefaultColors.AxisTitle, ref m_color);
        }

        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            // The rendering color is rebuilt from the serialized UI color, because only the UI
            // value is guaranteed to come back from the stream.
            m_actualDistance = 10;
            m_color = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_colorUI);
        }

        /// <summary>
        /// Gets text representation for this instance.
        /// </summary>
        public override string ToString()
        {
            // An empty string keeps designers and property grids from showing a type name for the
            // title.
            return "";
        }

        /// <summary>
        /// Alignment value.
        /// </summary>
        [Description("Alignment value.")]
        public double AlignToValue
        {
            set
            {
                m_dAlignToValue = value;
                // Any change raises a change notification so the chart redraws the title with the
                // new alignment.
                OnPropertyChanged(this, this, 0, "");
            }
            get
            {
                return m_dAlignToValue;
            }
        }
        /// <summary>
        /// Title distance from axis line. Value is ignored, if AxisTitleAutoPlacement is enabled.
        /// </summary>
        [Description("Title distance from axis line. Value is ignored, if AxisTitleAutoPlacement is enabled.")]
        public int DistanceToAxis
        {
            set
            {
                m_iDistanceFromAxis = value;
                // The new distance is stored and announced even when automatic title placement
                // will ignore it.
                OnPropertyChanged(this, this, 0, "");
            }
            get
            {
                return m_iDistanceFromAxis;
            }
        }
    }
}

using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Runtime.Serialization;
using ElvaRo.RenderingDefinitions;
using EventInfoObject = System.EventArgs;

namespace ElvaRo.WinForms.Charting.DataCursor
{
    /// <summary>
    /// Display settings for the XY data cursor: X and Y guide line and label visibility, series
    /// colouring and label colours.
    /// </summary>
    [Serializable]
    [Description("Result table showing information about the closest data value.")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ConfigureXY : ChartNode
    {
        #region constructor

        /// <name>ConfigureXY.ConfigureXY()</name>
        /// <proto>public ConfigureXY()</proto>
        /// <summary>
        /// Creates a ConfigureXY with default properties.
        /// </summary>
        public ConfigureXY()
            : this(null)
        { }

        #endregion

        #region class member variables

        /// <summary>
        /// The initializers give white backgrounds and black text, but init then overrides them
        /// with black backgrounds and yellow text. A constructed instance therefore ends up with
        /// init's values. Deserialization runs neither, so those values come from the stream.
        /// </summary>
        internal Boolean m_bXAxisLabelVisible = true;
        internal Boolean m_bYAxisLabelVisible = true;
        internal Boolean m_bXAxisLineVisible = true;
        internal Boolean m_bYAxisLineVisible = true;
        internal Boolean m_bXAxisLabelUseSeriesColor = true;
        internal Boolean m_bYAxisLabelUseSeriesColor = true;
        internal ColorRD m_XAxisLabelBackground = ColorRD.White;
        internal ColorRD m_XAxisLabelForeground = ColorRD.Black;
        internal ColorRD m_YAxisLabelBackground = ColorRD.White;
        internal ColorRD m_YAxisLabelForeground = ColorRD.Black;
        internal ColorRD m_XAxisLabelBorderColor = ColorRD.White;
        internal ColorRD m_YAxisLabelBorderColor = ColorRD.White;

        #endregion

        #region constructor

        /// <name>ConfigureXY.ConfigureXY(IChartNode owner)</name>
        /// <proto>public ConfigureXY(IChartNode owner)</proto>
        /// <summary>
        /// Creates a ConfigureXY with the given owner and by setting it properties to default.
        /// </summary>
        /// <param name="owner">Owner of created node.</param>
        public ConfigureXY(IChartNode owner)
            : base(owner)
        {
            init();
        }

        private void init()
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
            init2();
        }

        private void init2()
        {
        }

        #endregion

        internal void OnScalingFactorChanged(EventInfoObject eventInfo)
        {

        }

        /// <summary>
        /// Disposes the node.
        /// </summary>
        /// <param name="disposing">If true, unmanaged objects are freed.</param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Only init2 runs, and it does nothing, so the defaults from init are not reapplied after
        /// deserialization.
        /// </summary>
        [OnDeserialized]
        void OnDeserialized(StreamingContext context)
        {
            init2();
        }

        /// <summary>
        /// Converts the value of this instance to a String.
        /// </summary>
        /// <returns>Just empty value.</returns>
        public override string ToString()
        {
            return "";
        }

        #region Properties

        /// <name>ConfigureXY.XAxisLabelVisible</name>
        /// <proto>public Boolean XAxisLabelVisible { get; set; }</proto>
        /// <summary>
        /// Determines whether the X-axis value of the data cursor should be displayed.
        /// </summary>
        public Boolean XAxisLabelVisible
        {
            get { return m_bXAxisLabelVisible; }
            set { m_bXAxisLabelVisible = value; }
        }

        /// <name>ConfigureXY.XAxisLineVisible</name>
        /// <proto>public Boolean XAxisLineVisible { get; set; }</proto>
        /// <summary>
        /// Determines whether the X-axis guide of the data cursor should be displayed.
        /// </summary>
        public Boolean XAxisLineVisible
        {
            get { return m_bXAxisLineVisible; }
            set { m_bXAxisLineVisible = value; }
        }

        /// <name>ConfigureXY.YAxisLabelVisible</name>
        /// <proto>public Boolean YAxisLabelVisible { get; set; }</proto>
        /// <summary>
        /// Determines whether the Y-axis value of the data cursor should be displayed.
        /// </summary>
        public Boolean YAxisLabelVisible
        {
            get { return m_bYAxisLabelVisible; }
            set { m_bYAxisLabelVisible = value; }
        }

        /// <name>ConfigureXY.YAxisLineVisible</name>
        /// <proto>public Boolean YAxisLineVisible { get; set; }</proto>
        /// <summary>
        /// Determines whether the Y-axis guide of the data cursor should be displayed.
        /// </summary>
        public Boolean YAxisLineVisible
        {
            get { return m_bYAxisLineVisible; }
            set { m_bYAxisLineVisible = value; }
        }

        /// <name>ConfigureXY.XAxisLabelUseSeriesColor</name>
        /// <proto>public Boolean XAxisLabelUseSeriesColor { get; set; }</proto>
        /// <summary>
        /// Towards to true uses series color for the X-axis value of the data cursor.
        /// </summary>
        public Boolean XAxisLabelUseSeriesColor
        {
            get { return m_bXAxisLabelUseSeriesColor; }
            set { m_bXAxisLabelUseSeriesColor = value; }
        }

        /// <name>ConfigureXY.YAxisLabelUseSeriesColor</name>
        /// <proto>public Boolean YAxisLabelUseSeriesColor { get; set; }</proto>
        /// <summary>
        /// Towards to true uses series color for the Y-axis value of the data cursor.
        /// </summary>
        public Boolean YAxisLabelUseSeriesColor
        {
            get { return m_bYAxisLabelUseSeriesColor; }
            set { m_bYAxisLabelUseSeriesColor = value; }
        }

        /// <name>ConfigureXY.XAxisLabelBackground</name>
        /// <proto>public Color XAxisLabelBackground { get; set; }</proto>
        /// <summary>
        /// Background color of the X-axis value of the data cursor.
        /// </summary>
        public Color XAxisLabelBackground
        {
            get { return ChartExtensions.ToColor(m_XAxisLabelBackground); }
            set { m_XAxisLabelBackground = ChartExtensions.ColorToRD(value); }
        }

        /// <name>ConfigureXY.XAxisLabelBorderColor</name>
        /// <proto>public Color XAxisLabelBorderColor { get; set; }</proto>
        /// <summary>
        /// Sets the border color of the X-axis value of the data cursor.
        /// </summary>
        public Color XAxisLabelBorderColor
        {
            get { return ChartExtensions.ToColor(m_XAxisLabelBorderColor); }
            set { m_XAxisLabelBorderColor = ChartExtensions.ColorToRD(value); }
        }

        /// <name>ConfigureXY.YAxisLabelBorderColor</name>
        /// <proto>public Color YAxisLabelBorderColor { get; set; }</proto>
        /// <summary>
        /// Sets the border color of the Y-axis value of the data cursor.
        /// </summary>
        public Color YAxisLabelBorderColor
        {
            get { return ChartExtensions.ToColor(m_YAxisLabelBorderColor); }
            set { m_YAxisLabelBorderColor = ChartExtensions.ColorToRD(value); }
        }

        /// <name>ConfigureXY.XAxisLabelForeground</name>
        /// <proto>public Color XAxisLabelForeground { get; set; }</proto>
        /// <summary>
        /// Foreground color of the X-axis value of the data cursor.
        /// </summary>
        public Color XAxisLabelForeground
        {
            get { return ChartExtensions.ToColor(m_XAxisLabelForeground); }
            set { m_XAxisLabelForeground = ChartExtensions.ColorToRD(value); }
        }

        /// <name>ConfigureXY.YAxisLabelBackground</name>
        /// <proto>public Color YAxisLabelBackground { get; set; }</proto>
        /// <summary>
        /// Background color of the Y-axis value of the data cursor.
        /// </summary>
        public Color YAxisLabelBackground
        {
            get { return ChartExtensions.ToColor(m_YAxisLabelBackground); }
            set { m_YAxisLabelBackground = ChartExtensions.ColorToRD(value); }
        }

        /// <name>ConfigureXY.YAxisLabelForeground</name>
        /// <proto>public Color YAxisLabelForeground { get; set; }</proto>
        /// <summary>
        /// Foreground color of the Y-axis value of the data cursor.
        /// </summary>
        public Color YAxisLabelForeground
        {
            get { return ChartExtensions.ToColor(m_YAxisLabelForeground); }
            set { m_YAxisLabelForeground = ChartExtensions.ColorToRD(value); }
        }

        #endregion
    }
}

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
    /// Display settings for the 3D data cursor: per-axis guide line visibility, arrow (label)
    /// visibility, series-colour use and arrow backgrounds. All defaults are true and white.
    /// </summary>
    [Serializable]
    [Description("Result table showing information about the closest data value.")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class Configure3D : ChartNode
    {
        #region constructor

        /// <name>Configure3D.Configure3D()</name>
        /// <proto>public Configure3D()</proto>
        /// <summary>
        /// Creates a Configure3D with default properties.
        /// </summary>
        public Configure3D()
            : this(null)
        { }

        #endregion

        #region class member variables

        /// <summary>
        /// These field initializers run, and init sets the same values again. A deserialized
        /// instance skips both, because the binary formatter calls no constructor, so these fields
        /// keep whatever the stream holds.
        /// </summary>
        internal Boolean m_bXAxisLineVisible = true;
        internal Boolean m_bYAxisLineVisible = true;
        internal Boolean m_bZAxisLineVisible = true;
        internal Boolean m_bXAxisArrowVisible = true;
        internal Boolean m_bYAxisArrowVisible = true;
        internal Boolean m_bZAxisArrowVisible = true;
        internal Boolean m_bXAxisArrowUseSeriesColor = true;
        internal Boolean m_bYAxisArrowUseSeriesColor = true;
        internal Boolean m_bZAxisArrowUseSeriesColor = true;
        internal ColorRD m_XAxisArrowBackground = ColorRD.White;
        internal ColorRD m_ZAxisArrowBackground = ColorRD.White;
        internal ColorRD m_YAxisArrowBackground = ColorRD.White;

        #endregion

        #region constructor

        /// <name>Configure3D.Configure3D(IChartNode owner)</name>
        /// <proto>public Configure3D(IChartNode owner)</proto>
        /// <summary>
        /// Creates a Configure3D with the given owner and by setting it properties to default.
        /// </summary>
        /// <param name="owner">Owner of created node.</param>
        public Configure3D(IChartNode owner)
            : base(owner)
        {
            init();
        }

        private void init()
        {
            m_XAxisArrowBackground = ColorRD.White;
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
        /// Only init2 runs after deserialization, and it does nothing. The defaults in init are not
        /// reapplied, so values come only from the stream.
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

        #region properties

        /// <name>Configure3D.XAxisLineVisible</name>
        /// <proto>public Boolean XAxisLineVisible { get; set; }</proto>
        /// <summary>
        /// Enables or disables the visibility of the X-axis line.
        /// </summary>
        public Boolean XAxisLineVisible
        {
            set { m_bXAxisLineVisible = value; }
            get { return m_bXAxisLineVisible; }
        }

        /// <name>Configure3D.YAxisLineVisible</name>
        /// <proto>public Boolean YAxisLineVisible { get; set; }</proto>
        /// <summary>
        /// Enables or disables the visibility of the Y-axis line.
        /// </summary>
        public Boolean YAxisLineVisible
        {
            set { m_bYAxisLineVisible = value; }
            get { return m_bYAxisLineVisible; }
        }

        /// <name>Configure3D.ZAxisLineVisible</name>
        /// <proto>public Boolean ZAxisLineVisible { get; set; }</proto>
        /// <summary>
        /// Enables or disables the visibility of the Z-axis line.
        /// </summary>
        public Boolean ZAxisLineVisible
        {
            set { m_bZAxisLineVisible = value; }
            get { return m_bZAxisLineVisible; }
        }

        /// <name>Configure3D.XAxisLabelVisible</name>
        /// <proto>public Boolean XAxisLabelVisible { get; set; }</proto>
        /// <summary>
        /// Enables or disables the visibility of the X-axis label.
        /// </summary>
        public Boolean XAxisLabelVisible
        {
            // The Label properties are backed by the Arrow fields, so XAxisLabelVisible and the
            // arrow visibility are one setting.
            set { m_bXAxisArrowVisible = value; }
            get { return m_bXAxisArrowVisible; }
        }

        /// <name>Configure3D.YAxisLabelVisible</name>
        /// <proto>public Boolean YAxisLabelVisible { get; set; }</proto>
        /// <summary>
        /// Enables or disables the visibility of the Y-axis label.
        /// </summary>
        public Boolean YAxisLabelVisible
        {
            set { m_bYAxisArrowVisible = value; }
            get { return m_bYAxisArrowVisible; }
        }

        /// <name>Configure3D.ZAxisLabelVisible</name>
        /// <proto>public Boolean ZAxisLabelVisible { get; set; }</proto>
        /// <summary>
        /// Enables or disables the visibility of the Z-axis label.
        /// </summary>
        public Boolean ZAxisLabelVisible
        {
            set { m_bZAxisArrowVisible = value; }
            get { return m_bZAxisArrowVisible; }
        }

        /// <name>Configure3D.XAxisArrowUseSeriesColor</name>
        /// <proto>public Boolean XAxisArrowUseSeriesColor { get; set; }</proto>
        /// <summary>
        /// Enables or disables the change of X-axis arrow color when the cursor is placed at series point.
        /// </summary>
        public Boolean XAxisArrowUseSeriesColor
        {
            set { m_bXAxisArrowUseSeriesColor = value; }
            get { return m_bXAxisArrowUseSeriesColor; }
        }

        /// <name>Configure3D.YAxisArrowUseSeriesColor</name>
        /// <proto>public Boolean YAxisArrowUseSeriesColor { get; set; }</proto>
        /// <summary>
        /// Enables or disables the change of Y-axis arrow color when the cursor is placed at series point.
        /// </summary>
        public Boolean YAxisArrowUseSeriesColor
        {
            set { m_bYAxisArrowUseSeriesColor = value; }
            get { return m_bYAxisArrowUseSeriesColor; }
        }

        /// <name>Configure3D.ZAxisArrowUseSeriesColor</name>
        /// <proto>public Boolean ZAxisArrowUseSeriesColor { get; set; }</proto>
        /// <summary>
        /// Enables or disables the change of Z-axis arrow color when the cursor is placed at series point.
        /// </summary>
        public Boolean ZAxisArrowUseSeriesColor
        {
            set { m_bZAxisArrowUseSeriesColor = value; }
            get { return m_bZAxisArrowUseSeriesColor; }
        }

        /// <name>Configure3D.XAxisArrowBackground</name>
        /// <proto>public Color XAxisArrowBackground { get; set; }</proto>
        /// <summary>
        /// Background color of the X-axis arrow.
        /// </summary>
        public Color XAxisArrowBackground
        {
            // The colour is stored as ColorRD and converted on each get and set. Whether a round
            // trip returns an identical Color depends on those Global conversions.
            set { m_XAxisArrowBackground = ChartExtensions.ColorToRD(value); }
            get { return ChartExtensions.ToColor(m_XAxisArrowBackground); }
        }

        /// <name>Configure3D.ZAxisArrowBackground</name>
        /// <proto>public Color ZAxisArrowBackground { get; set; }</proto>
        /// <summary>
        /// Background color of the Z-axis arrow.
        /// </summary>
        public Color ZAxisArrowBackground
        {
            set { m_ZAxisArrowBackground = ChartExtensions.ColorToRD(value); }
            get { return ChartExtensions.ToColor(m_ZAxisArrowBackground); }
        }

        /// <name>Configure3D.YAxisArrowBackground</name>
        /// <proto>public Color YAxisArrowBackground { get; set; }</proto>
        /// <summary>
        /// Background color of the Y-axis arrow.
        /// </summary>
        public Color YAxisArrowBackground
        {
            set { m_YAxisArrowBackground = ChartExtensions.ColorToRD(value); }
            get { return ChartExtensions.ToColor(m_YAxisArrowBackground); }
        }

        #endregion
    }
}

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
    /// Display settings for the polar data cursor: angle and amplitude guide lines and labels. The
    /// defaults are dotted lines, black label backgrounds, yellow text, white borders and series
    /// colouring on.
    /// </summary>
    [Serializable]
    [Description("Result table showing information about the closest data value.")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ConfigurePolar : ChartNode
    {
        #region constructor

        /// <name>ConfigurePolar.ConfigurePolar()</name>
        /// <proto>public ConfigurePolar()</proto>
        /// <summary>
        /// Creates a ConfigurePolar with default properties.
        /// </summary>
        public ConfigurePolar()
            : this(null)
        { }

        #endregion

        #region class member variables

        /// <summary>
        /// These fields have no initializers, so every default comes from init in the constructor.
        /// Deserialization bypasses the constructor, and these values then come only from the
        /// stream.
        /// </summary>
        internal Boolean m_bAngleLabelVisible;
        internal Boolean m_bAmplitudeLabelVisible;
        internal Boolean m_bAngleLineVisible;
        internal Boolean m_bAmplitudeLineVisible;
        internal Boolean m_bAngleLabelUseSeriesColor;
        internal Boolean m_bAmplitudeLabelUseSeriesColor;
        internal LineStyle m_AmplitudeLineStyle;
        internal LineStyle m_AngleLineStyle;
        internal ColorRD m_AmplitudeLabelBackground;
        internal ColorRD m_AmplitudeLabelForeground;
        internal ColorRD m_AngleLabelBackground;
        internal ColorRD m_AngleLabelForeground;

        internal ColorRD m_AngleLabelBorderColor;
        internal ColorRD m_AmplitudeLabelBorderColor;
        #endregion

        #region constructor

        /// <name>ConfigurePolar.ConfigurePolar(IChartNode owner)</name>
        /// <proto>public ConfigurePolar(IChartNode owner)</proto>
        /// <summary>
        /// Creates a ConfigurePolar with the given owner and by setting it properties to default.
        /// </summary>
        /// <param name="owner">Owner of created node.</param>
        public ConfigurePolar(IChartNode owner)
            : base(owner)
        {
            init();
        }

        private void init()
        {
            m_AmplitudeLabelBackground = ColorRD.Black;
            m_AngleLabelBackground = ColorRD.Black;
            m_AmplitudeLabelForeground = ColorRD.Yellow;
            m_AngleLabelForeground = ColorRD.Yellow;
            m_AmplitudeLabelBorderColor = ColorRD.White;
            m_AngleLabelBorderColor = ColorRD.White;
            // The line styles are created with this node as owner and disposed in Dispose, so this
            // node owns them.
            m_AmplitudeLineStyle = new LineStyle(this) { Pattern = LinePattern.Dot };
            m_AngleLineStyle = new LineStyle(this) { Pattern = LinePattern.Dot };
            m_bAngleLabelUseSeriesColor = true;
            m_bAmplitudeLabelUseSeriesColor = true;
            m_bAngleLabelVisible = true;
            m_bAmplitudeLabelVisible = true;
            m_bAmplitudeLineVisible = true;
            m_bAngleLineVisible = true;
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
            // The styles are disposed only on an explicit dispose. The references are cleared in
            // both paths, so later reads of the style properties return null.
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

        /// <summary>
        /// Only init2 runs after deserialization, and it does nothing. The defaults in init are not
        /// reapplied.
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

        /// <name>ConfigurePolar.AngleLabelVisible</name>
        /// <proto>public Boolean AngleLabelVisible { get; set; }</proto>
        /// <summary>
        /// Determines whether the angle value of the crosshair should be displayed.
        /// </summary>
        public Boolean AngleLabelVisible
        {
            get { return m_bAngleLabelVisible; }
            set { m_bAngleLabelVisible = value; }
        }

        /// <name>ConfigurePolar.AngleLineVisible</name>
        /// <proto>public Boolean AngleLineVisible { get; set; }</proto>
        /// <summary>
        /// Determines whether the angle guide of the crosshair should be displayed.
        /// </summary>
        public Boolean AngleLineVisible
        {
            get { return m_bAngleLineVisible; }
            set { m_bAngleLineVisible = value; }
        }

        /// <name>ConfigurePolar.AmplitudeLabelVisible</name>
        /// <proto>public Boolean AmplitudeLabelVisible { get; set; }</proto>
        /// <summary>
        /// Determines whether the amplitude value of the crosshair should be displayed.
        /// </summary>
        public Boolean AmplitudeLabelVisible
        {
            get { return m_bAmplitudeLabelVisible; }
            set { m_bAmplitudeLabelVisible = value; }
        }

        /// <name>ConfigurePolar.AmplitudeLineVisible</name>
        /// <proto>public Boolean AmplitudeLineVisible { get; set; }</proto>
        /// <summary>
        /// Determines whether the amplitude guide of the crosshair should be displayed.
        /// </summary>
        public Boolean AmplitudeLineVisible
        {
            get { return m_bAmplitudeLineVisible; }
            set { m_bAmplitudeLineVisible = value; }
        }

        /// <name>ConfigurePolar.AngleLabelUseSeriesColor</name>
        /// <proto>public Boolean AngleLabelUseSeriesColor { get; set; }</proto>
        /// <summary>
        /// Towards to true uses series color for the angle label of the crosshair.
        /// </summary>
        public Boolean AngleLabelUseSeriesColor
        {
            get { return m_bAngleLabelUseSeriesColor; }
            set { m_bAngleLabelUseSeriesColor = value; }
        }

        /// <name>ConfigurePolar.AmplitudeLabelUseSeriesColor</name>
        /// <proto>public Boolean AmplitudeLabelUseSeriesColor { get; set; }</proto>
        /// <summary>
        /// Towards to true uses series color for the amplitude label of the crosshair.
        /// </summary>
        public Boolean AmplitudeLabelUseSeriesColor
        {
            get { return m_bAmplitudeLabelUseSeriesColor; }
            set { m_bAmplitudeLabelUseSeriesColor = value; }
        }

        /// <name>ConfigurePolar.AmplitudeLabelBackground</name>
        /// <proto>public Color AmplitudeLabelBackground { get; set; }</proto>
        /// <summary>
        /// Background color of the amplitude label of the crosshair.
        /// </summary>
        public Color AmplitudeLabelBackground
        {
            get { return ChartExtensions.ToColor(m_AmplitudeLabelBackground); }
            set { m_AmplitudeLabelBackground = ChartExtensions.ColorToRD(value); }
        }

        /// <name>ConfigurePolar.AngleLabelBorderColor</name>
        /// <proto>public Color AngleLabelBorderColor { get; set; }</proto>
        /// <summary>
        /// Sets the border color of the angle label in the data cursor.
        /// </summary>
        public Color AngleLabelBorderColor
        {
            get { return ChartExtensions.ToColor(m_AngleLabelBorderColor); }
            set { m_AngleLabelBorderColor = ChartExtensions.ColorToRD(value); }
        }

        /// <name>ConfigurePolar.AmplitudeLabelBorderColor</name>
        /// <proto>public Color AmplitudeLabelBorderColor { get; set; }</proto>
        /// <summary>
        /// Sets the border color of the amplitude label of the data cursor.
        /// </summary>
        public Color AmplitudeLabelBorderColor
        {
            get { return ChartExtensions.ToColor(m_AmplitudeLabelBorderColor); }
            set { m_AmplitudeLabelBorderColor = ChartExtensions.ColorToRD(value); }
        }

        /// <name>ConfigurePolar.AmplitudeLineStyle</name>
        /// <proto>public LineStyle AmplitudeLineStyle { get; set; }</proto>
        /// <summary>
        /// Line style of the amplitude guide of the crosshair.
        /// </summary>
        public LineStyle AmplitudeLineStyle
        {
            // The setter replaces the reference without disposing the previous style. Whatever
            // style is held at dispose time is the one disposed.
            get { return m_AmplitudeLineStyle; }
            set { m_AmplitudeLineStyle = value; }
        }

        /// <name>ConfigurePolar.AngleLineStyle</name>
        /// <proto>public LineStyle AngleLineStyle { get; set; }</proto>
        /// <summary>
        /// Line style of the angle guide of the crosshair.
        /// </summary>
        public LineStyle AngleLineStyle
        {
            get { return m_AngleLineStyle; }
            set { m_AngleLineStyle = value; }
        }

        /// <name>ConfigurePolar.AmplitudeLabelForeground</name>
        /// <proto>public Color AmplitudeLabelForeground { get; set; }</proto>
        /// <summary>
        /// Foreground color of the amplitude label of the crosshair.
        /// </summary>
        public Color AmplitudeLabelForeground
        {
            get { return ChartExtensions.ToColor(m_AmplitudeLabelForeground); }
            set { m_AmplitudeLabelForeground = ChartExtensions.ColorToRD(value); }
        }

        /// <name>ConfigurePolar.AngleLabelBackground</name>
        /// <proto>public Color AngleLabelBackground { get; set; }</proto>
        /// <summary>
        /// Background color of the angle label of the crosshair.
        /// </summary>
        public Color AngleLabelBackground
        {
            get { return ChartExtensions.ToColor(m_AngleLabelBackground); }
            set { m_AngleLabelBackground = ChartExtensions.ColorToRD(value); }
        }

        /// <name>ConfigurePolar.AngleLabelForeground</name>
        /// <proto>public Color AngleLabelForeground { get; set; }</proto>
        /// <summary>
        /// Foreground color of the angle label of the crosshair.
        /// </summary>
        public Color AngleLabelForeground
        {
            get { return ChartExtensions.ToColor(m_AngleLabelForeground); }
            set { m_AngleLabelForeground = ChartExtensions.ColorToRD(value); }
        }
        #endregion
    }
}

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
    /// Display settings for the Smith data cursor: real and imaginary guide lines and labels. The
    /// defaults are dotted lines, black label backgrounds, yellow text, white borders and series
    /// colouring on.
    /// </summary>
    [Serializable]
    [Description("Result table showing information about the closest data value.")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ConfigureSmith : ChartNode
    {
        #region constructor

        /// <name>ConfigureSmith.ConfigureSmith()</name>
        /// <proto>public ConfigureSmith()</proto>
        /// <summary>
        /// Creates a ConfigureSmith with default properties.
        /// </summary>
        public ConfigureSmith()
            : this(null)
        { }

        #endregion

        #region class member variables

        /// <summary>
        /// There are no initializers, so every default comes from init in the constructor. A
        /// deserialized instance takes its values from the stream only.
        /// </summary>
        internal Boolean m_bRealLabelVisible;
        internal Boolean m_bImgLabelVisible;
        internal Boolean m_bRealLineVisible;
        internal Boolean m_bImgLineVisible;
        internal Boolean m_bRealLabelUseSeriesColor;
        internal Boolean m_bImgLabelUseSeriesColor;
        internal LineStyle m_ImgLineStyle;
        internal LineStyle m_RealLineStyle;
        internal ColorRD m_ImgLabelBackground;
        internal ColorRD m_ImgLabelForeground;
        internal ColorRD m_RealLabelBackground;
        internal ColorRD m_RealLabelForeground;

        internal ColorRD m_RealLabelBorderColor;
        internal ColorRD m_ImgLabelBorderColor;
        #endregion

        #region constructor

        /// <name>ConfigureSmith.ConfigureSmith(IChartNode owner)</name>
        /// <proto>public ConfigureSmith(IChartNode owner)</proto>
        /// <summary>
        /// Creates a ConfigureSmith with the given owner and by setting it properties to default.
        /// </summary>
        /// <param name="owner">Owner of created node.</param>
        public ConfigureSmith(IChartNode owner)
            : base(owner)
        {
            init();
        }

        private void init()
        {
            m_ImgLabelBackground = ColorRD.Black;
            m_RealLabelBackground = ColorRD.Black;
            m_ImgLabelForeground = ColorRD.Yellow;
            m_RealLabelForeground = ColorRD.Yellow;
            m_ImgLabelBorderColor = ColorRD.White;
            m_RealLabelBorderColor = ColorRD.White;
            // Both line styles are owned by this node and disposed with it.
            m_ImgLineStyle = new LineStyle(this) { Pattern = LinePattern.Dot };
            m_RealLineStyle = new LineStyle(this) { Pattern = LinePattern.Dot };
            m_bRealLabelUseSeriesColor = true;
            m_bImgLabelUseSeriesColor = true;
            m_bRealLabelVisible = true;
            m_bImgLabelVisible = true;
            m_bImgLineVisible = true;
            m_bRealLineVisible = true;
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
            // Styles are disposed only when disposing is true. The fields are nulled either way,
            // so the style properties return null afterwards.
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

        /// <name>ConfigureSmith.RealLabelVisible</name>
        /// <proto>public Boolean RealLabelVisible { get; set; }</proto>
        /// <summary>
        /// Determines whether the real value of the crosshair should be displayed.
        /// </summary>
        public Boolean RealLabelVisible
        {
            get { return m_bRealLabelVisible; }
            set { m_bRealLabelVisible = value; }
        }

        /// <name>ConfigureSmith.RealLineVisible</name>
        /// <proto>public Boolean RealLineVisible { get; set; }</proto>
        /// <summary>
        /// Determines whether the real guide of the crosshair should be displayed.
        /// </summary>
        public Boolean RealLineVisible
        {
            get { return m_bRealLineVisible; }
            set { m_bRealLineVisible = value; }
        }

        /// <name>ConfigureSmith.ImaginaryLabelVisible</name>
        /// <proto>public Boolean ImaginaryLabelVisible { get; set; }</proto>
        /// <summary>
        /// Determines whether the imaginary value of the crosshair should be displayed.
        /// </summary>
        public Boolean ImaginaryLabelVisible
        {
            get { return m_bImgLabelVisible; }
            set { m_bImgLabelVisible = value; }
        }

        /// <name>ConfigureSmith.ImaginaryLineVisible</name>
        /// <proto>public Boolean ImaginaryLineVisible { get; set; }</proto>
        /// <summary>
        /// Determines whether the imaginary guide of the crosshair should be displayed.
        /// </summary>
        public Boolean ImaginaryLineVisible
        {
            get { return m_bImgLineVisible; }
            set { m_bImgLineVisible = value; }
        }

        /// <name>ConfigureSmith.RealLabelUseSeriesColor</name>
        /// <proto>public Boolean RealLabelUseSeriesColor { get; set; }</proto>
        /// <summary>
        /// Towards to true uses series color for the real label of the crosshair.
        /// </summary>
        public Boolean RealLabelUseSeriesColor
        {
            get { return m_bRealLabelUseSeriesColor; }
            set { m_bRealLabelUseSeriesColor = value; }
        }

        /// <name>ConfigureSmith.ImaginaryLabelUseSeriesColor</name>
        /// <proto>public Boolean ImaginaryLabelUseSeriesColor { get; set; }</proto>
        /// <summary>
        /// Towards to true uses series color for the imaginary label of the crosshair.
        /// </summary>
        public Boolean ImaginaryLabelUseSeriesColor
        {
            get { return m_bImgLabelUseSeriesColor; }
            set { m_bImgLabelUseSeriesColor = value; }
        }

        /// <name>ConfigureSmith.ImaginaryLabelBackground</name>
        /// <proto>public Color ImaginaryLabelBackground { get; set; }</proto>
        /// <summary>
        /// Background color of the imaginary label of the crosshair.
        /// </summary>
        public Color ImaginaryLabelBackground
        {
            get { return ChartExtensions.ToColor(m_ImgLabelBackground); }
            set { m_ImgLabelBackground = ChartExtensions.ColorToRD(value); }
        }

        /// <name>ConfigureSmith.RealBorderColor</name>
        /// <proto>public Color RealBorderColor { get; set; }</proto>
        /// <summary>
        /// Sets the border color of the real label in the data cursor.
        /// </summary>
        public Color RealBorderColor
        {
            get { return ChartExtensions.ToColor(m_RealLabelBorderColor); }
            set { m_RealLabelBorderColor = ChartExtensions.ColorToRD(value); }
        }

        /// <name>ConfigureSmith.ImaginaryBorderColor</name>
        /// <proto>public Color ImaginaryBorderColor { get; set; }</proto>
        /// <summary>
        /// Sets the border color of the imaginary label of the data cursor.
        /// </summary>
        public Color ImaginaryBorderColor
        {
            get { return ChartExtensions.ToColor(m_ImgLabelBorderColor); }
            set { m_ImgLabelBorderColor = ChartExtensions.ColorToRD(value); }
        }

        /// <name>ConfigureSmith.ImaginaryLineStyle</name>
        /// <proto>public LineStyle ImaginaryLineStyle { get; set; }</proto>
        /// <summary>
        /// Line style of the imaginary guide of the crosshair.
        /// </summary>
        public LineStyle ImaginaryLineStyle
        {
            // Assigning a new style does not dispose the one it replaces. Dispose releases only
            // the style held at that time.
            get { return m_ImgLineStyle; }
            set { m_ImgLineStyle = value; }
        }

        /// <name>ConfigureSmith.RealLineStyle</name>
        /// <proto>public LineStyle RealLineStyle { get; set; }</proto>
        /// <summary>
        /// Line style of the real guide of the crosshair.
        /// </summary>
        public LineStyle RealLineStyle
        {
            get { return m_RealLineStyle; }
            set { m_RealLineStyle = value; }
        }

        /// <name>ConfigureSmith.ImaginaryLabelForeground</name>
        /// <proto>public Color ImaginaryLabelForeground { get; set; }</proto>
        /// <summary>
        /// Foreground color of the imaginary label of the crosshair.
        /// </summary>
        public Color ImaginaryLabelForeground
        {
            get { return ChartExtensions.ToColor(m_ImgLabelForeground); }
            set { m_ImgLabelForeground = ChartExtensions.ColorToRD(value); }
        }

        /// <name>ConfigureSmith.RealLabelBackground</name>
        /// <proto>public Color RealLabelBackground { get; set; }</proto>
        /// <summary>
        /// Background color of the real label of the crosshair.
        /// </summary>
        public Color RealLabelBackground
        {
            get { return ChartExtensions.ToColor(m_RealLabelBackground); }
            set { m_RealLabelBackground = ChartExtensions.ColorToRD(value); }
        }

        /// <name>ConfigureSmith.RealLabelForeground</name>
        /// <proto>public Color RealLabelForeground { get; set; }</proto>
        /// <summary>
        /// Foreground color of the real label of the crosshair.
        /// </summary>
        public Color RealLabelForeground
        {
            get { return ChartExtensions.ToColor(m_RealLabelForeground); }
            set { m_RealLabelForeground = ChartExtensions.ColorToRD(value); }
        }

        #endregion
    }
}

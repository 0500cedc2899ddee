using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;

using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;

#pragma warning disable 1591
namespace ElvaRo.WPF.BindableCharting.Titles
{
    /// <summary>
    /// Axis title. Shows title text for axis.
    /// </summary>
    [Serializable]
    [Description("Axis title. Shows title text for axis.")]
    public class AxisTitle : BorderedFilledTitle
    {
        /// <summary>
        /// Alignment value.
        /// </summary>
        internal double m_dAlignToValue;

        /// <summary>
        /// Distance from axis.
        /// </summary>
        internal int m_iDistanceFromAxis = 10;

        /// <summary>
        /// DistanceToAxis as it stood before the chart's automatic title placement changed it.
        /// </summary>
        internal int m_iDistanceFromAxisBackup = 10;

        /// <summary>
        /// Constructor.
        /// </summary>
        public AxisTitle()
        {
            InitColor();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner"></param>
        public AxisTitle(IChartNode owner): base(owner)
        {
            InitColor();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="profile"></param>
        internal AxisTitle(IChartNode owner, FontUsage profile): base(owner, profile)
        {
            InitColor();
        }

        private void InitColor()
        {
            // The colour UI field and its converted form are both set up before the Color property
            // gets its current value.
            ChartTools.SetColor(ref m_colorUI, DefaultColors.AxisTitle, ref m_color);
            // SetCurrentValue keeps any local value or binding that is set later from being
            // overwritten.
            SetCurrentValue(TitleBase.ColorProperty, m_colorUI);
        }

        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // The converted colour is not serialized and is rebuilt here from the UI colour.
            m_color = m_colorUI.ToColorRD();
        }

        /// <summary>
        /// Returns an empty string.
        /// </summary>
        public override string ToString()
        {
            // An empty string keeps text-based displays from showing the type name.
            return "";
        }

        /// <summary>
        /// Changed dep prop.
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        internal static void OnAlignToValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AxisTitle title = (AxisTitle)d;
            double newValue = (double)e.NewValue;
            // Equal values return early so that no redundant update is triggered.
            if (title.m_dAlignToValue == newValue)
                return;
            title.m_dAlignToValue = newValue;
            title.InvalidateChart(0, null);
        }

        /// <summary>
        /// changed dep prop.
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        internal static void OnDistanceToAxisChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AxisTitle title = (AxisTitle)d;
            int newValue = (int)e.NewValue;
            if (title.m_iDistanceFromAxis == newValue)
                return;
            title.m_iDistanceFromAxis = newValue;
            title.InvalidateChart(0, null);
        }

        /// <summary>
        /// Gets or sets alignment value. This is a dependency property.
        /// </summary>
        [Description("Gets or sets alignment value. This is a dependency property.")]
        public double AlignToValue
        {
            get { return (double)GetValue(AlignToValueProperty); }
            set { SetValue(AlignToValueProperty, value); }
        }

        /// <summary>
        /// Gets or sets title distance from axis line. Value is ignored, if AxisTitleAutoPlacement is enabled. This is a dependency property.
        /// </summary>
        [Description("Gets or sets title distance from axis line. Value is ignored, if AxisTitleAutoPlacement is enabled. This is a dependency property.")]
        public int DistanceToAxis
        {
            get { return (int)GetValue(DistanceToAxisProperty); }
            set { SetValue(DistanceToAxisProperty, value); }
        }

        protected override Freezable CreateInstanceCore()
        {
            return new AxisTitle();
        }

        /// <summary>
        /// Alignment dependency property.
        /// </summary>
        public static readonly DependencyProperty AlignToValueProperty = DependencyProperty.Register("AlignToValue", typeof(double), typeof(AxisTitle), new PropertyMetadata(0.0D, new PropertyChangedCallback(OnAlignToValueChanged)));

        /// <summary>
        /// Title distance from axis.
        /// </summary>
        public static readonly DependencyProperty DistanceToAxisProperty = DependencyProperty.Register("DistanceToAxis", typeof(int), typeof(AxisTitle), new PropertyMetadata(10, new PropertyChangedCallback(OnDistanceToAxisChanged)));
    }
}
#pragma warning restore 1591

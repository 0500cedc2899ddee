using ElvaRo.WinForms.Charting.TypeConverters;
using System.ComponentModel;
using System.Windows.Media.Media3D;
using System.Windows;
using System;

namespace ElvaRo.WinForms.Charting
{
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Sampling Rate Manager Options.")]
    public class SamplingRateOptions : ChartNode

    {
        internal bool m_enabled;
        internal int m_manualSamplingRate;
        internal int m_inerthness;
        internal int m_targetFPS;
        internal RangeInt m_samplingRateRange;

        public SamplingRateOptions(IChartNode owner) : base(owner)
        {
            Init();
        }

        public SamplingRateOptions() : base(null)
        {
            Init();
        }

        /// <summary>
        /// Field defaults: enabled, manual rate 512, target 25 FPS, range 128 to 512 and inertia
        /// 100. They match the property metadata defaults, and the getters return these fields.
        /// </summary>
        private void Init()
        {
            m_enabled = true;
            m_manualSamplingRate = 512;
            m_targetFPS = 25;
            m_samplingRateRange = new RangeInt(128, 512);
            m_inerthness = 100;
        }

        /// <summary>
        /// The range is owned and disposed here, then cleared so later calls do not use it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && m_samplingRateRange!=null)
            {
                m_samplingRateRange.Dispose();
            }
            m_samplingRateRange = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Subscribes this object to its range so that edits to the range's Min or Max trigger a
        /// redraw here.
        /// </summary>
        internal override bool ChangeParentChartNode(IChartNodeInt newClient)
        {
            bool ret = base.ChangeParentChartNode(newClient);
            if (m_samplingRateRange != null)
            {
                ret |= m_samplingRateRange.ChangeParentChartNode(this);
            }
            return ret;
        }

        public override string ToString()
        {
            return "";
        }

        internal static void OnEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var pt = (SamplingRateOptions)d;
            var value = (bool)e.NewValue;
            if (pt.m_enabled == value)
            {
                return;
            }
            pt.m_enabled = value;
            pt.InvalidateChart(0u, null);

        }

        internal static void OnManualSamplingRateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var pt = (SamplingRateOptions)d;
            var value = (int)e.NewValue;
            if (pt.m_manualSamplingRate == value)
            {
                return;
            }
            pt.m_manualSamplingRate = value;
            pt.InvalidateChart(0u, null);

        }

        internal static void OnTargetFPSChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var pt = (SamplingRateOptions)d;
            var value = (int)e.NewValue;
            if (pt.m_targetFPS == value)
            {
                return;
            }
            pt.m_targetFPS = value;
            pt.InvalidateChart(0u, null);

        }

        internal static void OnSamplingRateRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var pt = (SamplingRateOptions)d;
            var value = (RangeInt)e.NewValue;
            // With a range already set, a range with equal bounds is ignored. Otherwise the new
            // range is subscribed and stored.
            if (pt.SamplingRateRange != null)
            {
                if (value != null && pt.m_samplingRateRange.m_min == value.m_min && pt.m_samplingRateRange.m_max == value.m_max){
                    return;
                }
                if (value != null)
                {
                    value.ChangeParentChartNode(pt);
                }
                pt.m_samplingRateRange = value;
            }
            else
            {
                // Null is accepted and clears the range.
                if (value != null)
                {
                    value.ChangeParentChartNode(pt);
                }
                pt.m_samplingRateRange = value;
            }
            pt.InvalidateChart(0u, null);
        }

        internal static void OnInerthnessChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var pt = (SamplingRateOptions)d;
            var value = (int)e.NewValue;
            if (pt.m_inerthness == value)
            {
                return;
            }
            pt.m_inerthness = value;
            pt.InvalidateChart(0u, null);

        }

        [Description("Enable sampling rate")]
        [DefaultValue(typeof(bool), "0")]
        public bool Enabled
        {
            get
            {
                return m_enabled;
            }
            set
            {
                SetValue(EnabledProperty, value);
            }
        }

        [Description("Enable sampling rate")]
        [DefaultValue(typeof(int), "512")]
        public int ManualSamplingRate
        {
            get
            {
                return m_manualSamplingRate;
            }
            set
            {
                SetValue(ManualSamplingRateProperty, value);
            }
        }

        [Description("Target FPS the of Volume rendering visualisation")]
        [DefaultValue(typeof(int), "25")]
        public int TargetFPS
        {
            get
            {
                return m_targetFPS;
            }
            set
            {
                SetValue(TargetFPSProperty, value);
            }
        }
        [Description("Settings for minimal and maximal sampling rate of the volume model")]
        [DefaultValue(typeof(RangeInt), "128-512")]
        public RangeInt SamplingRateRange
        {
            get
            {
                return m_samplingRateRange;
            }
            set
            {
                SetValue(SamplingRateRangeProperty, value);
            }
        }

        [Description("Inerthness rate for the sampling rate ")]
        [DefaultValue(typeof(int), "100")]
        public int Inerthness
        {
            get
            {
                return m_inerthness;
            }
            set
            {
                SetValue(InerthnessProperty, value);
            }
        }

        public static readonly DependencyProperty EnabledProperty = DependencyProperty.Register("Enabled", typeof(bool), typeof(SamplingRateOptions), new PropertyMetadata(true, OnEnabledChanged));
        public static readonly DependencyProperty ManualSamplingRateProperty = DependencyProperty.Register("ManualSamplingRate", typeof(int), typeof(SamplingRateOptions), new PropertyMetadata(512, OnManualSamplingRateChanged));
        public static readonly DependencyProperty TargetFPSProperty = DependencyProperty.Register("TargetFPS", typeof(int), typeof(SamplingRateOptions), new PropertyMetadata(25, OnTargetFPSChanged));
        public static readonly DependencyProperty SamplingRateRangeProperty = DependencyProperty.Register("SamplingRateRange", typeof(RangeInt), typeof(SamplingRateOptions), new PropertyMetadata(new RangeInt(128,512), OnSamplingRateRangeChanged));
        public static readonly DependencyProperty InerthnessProperty = DependencyProperty.Register("Inerthness", typeof(int), typeof(SamplingRateOptions), new PropertyMetadata(100, OnInerthnessChanged));
    }
}

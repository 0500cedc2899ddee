/*
 * Holds the data gap settings: an Enabled flag and a gap Value, which defaults to NaN. Both are
 * dependency properties mirrored into fields, and each change callback skips unchanged values and
 * otherwise redraws the chart. Whether Value is NaN is cached in a field that is rebuilt after
 * deserialization.
 */
namespace ElvaRo.WPF.BindableCharting
{
    [System.Serializable()]
    [System.ComponentModel.Description("Data gap settings.")]
    public class DataBreakingOptions : ChartNode   
    {
        internal bool m_bEnabled; // Default value = false
        /// <summary>
        /// Must match the NaN default of ValueProperty so that the field and the property agree
        /// before any change.
        /// </summary>
        internal double m_dValue = double.NaN;
        [System.NonSerialized()]
        internal bool m_bValueIsNaN = true;

        [System.Runtime.Serialization.OnDeserialized()]
        private void RestoreValueIsNaN(System.Runtime.Serialization.StreamingContext context)
        {
            m_bValueIsNaN = double.IsNaN(m_dValue);
        }

        public DataBreakingOptions() : base() { }
        public DataBreakingOptions(ChartNode owner) : base(owner) { }

        public override string ToString()
        {
            return ""; // Return nothing..
        }

        internal static void EnabledChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            DataBreakingOptions x = (DataBreakingOptions)d;
            bool value = (bool)e.NewValue;
            if (x.m_bEnabled == value) return;
            x.m_bEnabled = value;
            x.InvalidateChart();
        }
        /// <summary>
        /// Because NaN == NaN is false, a NaN arriving here always passes the check and recomputes
        /// the flag.
        /// </summary>
        internal static void ValueChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            DataBreakingOptions x = (DataBreakingOptions)d;
            double value = (double)e.NewValue;
            if (x.m_dValue == value) return;
            x.m_dValue = value;
            x.m_bValueIsNaN = double.IsNaN(value);
            x.InvalidateChart();
        }

        static public readonly System.Windows.DependencyProperty EnabledProperty = System.Windows.DependencyProperty.Register("Enabled", typeof(bool), typeof(DataBreakingOptions), new System.Windows.PropertyMetadata(false, EnabledChanged));
        static public readonly System.Windows.DependencyProperty ValueProperty = System.Windows.DependencyProperty.Register("Value", typeof(double), typeof(DataBreakingOptions), new System.Windows.PropertyMetadata(double.NaN, ValueChanged));

        [System.ComponentModel.Description("Data gap defining value. This is a dependency property.")]
        public bool Enabled
        {
            // Returns the mirrored field rather than the dependency property, so it reflects only
            // values that reached EnabledChanged.
            get
            {
                return m_bEnabled;
            }
            set
            {
                this.SetValue(EnabledProperty, value);
            }
        }
        [System.ComponentModel.Description("Data gap defining value. This is a dependency property.")]
        public double Value
        {
            get
            {
                return (double)this.GetValue(ValueProperty);
            }
            set
            {
                this.SetValue(ValueProperty, value);
            }
        }
    }
}

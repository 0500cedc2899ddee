/*
 * Holds the data gap settings for a chart node: an Enabled flag and a Value that defaults to NaN.
 * Both are dependency properties mirrored into internal fields. Their callbacks update a field and
 * call InvalidateChart only on a real change. A non-serialized flag caches whether Value is NaN
 * and is rebuilt after deserialization.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// Data gap settings.
    /// </summary>
    [Serializable()]
    [Description("Data gap settings.")]
    public class DataBreakingOptions : ChartNode
    {
        public static readonly DependencyProperty EnabledProperty =
            DependencyProperty.Register("Enabled", typeof(bool), typeof(DataBreakingOptions), new PropertyMetadata(false, new PropertyChangedCallback(OnEnabledPropertyChanged)));

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(double), typeof(DataBreakingOptions), new PropertyMetadata(double.NaN, new PropertyChangedCallback(OnValuePropertyChanged)));

        /// <summary>
        /// Cached mirrors of the two properties, written by the callbacks; m_dValue starts at NaN
        /// to match the property default.
        /// </summary>
        internal bool m_bEnabled;
        internal double m_dValue = double.NaN;
        /// <summary>
        /// m_bValueIsNaN caches double.IsNaN(m_dValue). It is updated when Value changes and after
        /// deserialization.
        /// </summary>
        [NonSerialized()]
        internal bool m_bValueIsNaN = true;

        /// <summary>
        /// m_bValueIsNaN is not serialized, so after deserialization it would keep its default;
        /// recomputing it here keeps it matching m_dValue.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized()]
        private void RestoreValueIsNaN(System.Runtime.Serialization.StreamingContext context)
        {
            m_bValueIsNaN = double.IsNaN(m_dValue);
        }


        public DataBreakingOptions()
        { }

        public DataBreakingOptions(ChartNode owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Data gap defining value. This is a dependency property.
        /// </summary>
        [Description("Data gap defining value. This is a dependency property.")]
        [DefaultValue(typeof(bool), "false")]
        public bool Enabled
        {
            // The getter reads the cached field rather than the property store;
            // OnEnabledPropertyChanged keeps the two equal.
            get { return m_bEnabled; }
            set { SetValue(DataBreakingOptions.EnabledProperty, value); }
        }

        /// <summary>
        /// Data gap defining value. This is a dependency property.
        /// </summary>
        [Description("Data gap defining value. This is a dependency property.")]
        [DefaultValue(typeof(double), "NaN")]
        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(DataBreakingOptions.ValueProperty, value); }
        }

        internal static void OnEnabledPropertyChanged(DependencyObject dObj_, DependencyPropertyChangedEventArgs e_)
        {
            DataBreakingOptions str = (DataBreakingOptions)dObj_;
            bool enabled = (bool)e_.NewValue;

            // Skipping equal values avoids redrawing when the flag is set to what it already is.
            if (str.m_bEnabled == enabled)
                return;

            str.m_bEnabled = enabled;
            str.InvalidateChart(0u, null);
        }

        internal static void OnValuePropertyChanged(DependencyObject dObj_, DependencyPropertyChangedEventArgs e_)
        {
            DataBreakingOptions dbo = (DataBreakingOptions)dObj_;
            double dbValue = (double)e_.NewValue;

            // NaN never compares equal with ==, so a NaN value that reaches this callback always
            // passes the check and invalidates again.
            if (dbo.m_dValue == dbValue)
                return;

            dbo.m_dValue = dbValue;
            // The cached NaN flag is updated together with the value, so readers of m_bValueIsNaN
            // never see the previous state.
            dbo.m_bValueIsNaN = double.IsNaN(dbValue);
            dbo.InvalidateChart(0u, null);
        }

        public override string ToString()
        {
            return "";
        }
    }


}

/*
 * Holds data-gap settings as two dependency properties, an on/off switch and a defining value,
 * each mirrored into an internal field. Each property's change callback writes the new value into
 * its field only when it differs, updates the IsNaN flag as well for the value, and then calls
 * OnPropertyChanged. Internal code can read the fields directly instead of going through GetValue.
 * The node can be built on its own or with an owning ChartNode passed to the base constructor.
 */
using System.ComponentModel;
using System.Windows;
using System.Xml.Serialization;
using System;

namespace ElvaRo.WPF.ChartingMVVM
{

    /// <summary>
    /// Data gap settings.
    /// </summary>
    [System.Serializable]
    [Description("Data gap settings.")]
    public class DataBreakingOptions : ChartNode
    {

        /// <summary>
        /// Data gap defining value.
        /// </summary>
        [Description("Data gap defining value. This is a dependency property.")]
        public bool Enabled
        {
            get { return (bool)GetValue(EnabledProperty); }
            set { SetValue(EnabledProperty, value); }
        }

        /// <summary>
        /// Registered with a default of false. The callback leaves the field alone and skips
        /// OnPropertyChanged when the mirror already holds the new value.
        /// </summary>
        public static readonly DependencyProperty EnabledProperty = DependencyProperty.Register(nameof(Enabled), typeof(bool), typeof(DataBreakingOptions),
                                                                                                new PropertyMetadata(false, (s, e) =>
                                                                                                {
                                                                                                    var s1 = (DataBreakingOptions)s;
                                                                                                    var v = (bool)e.NewValue;
                                                                                                    if (s1.m_bEnabled == v)
                                                                                                        return;

                                                                                                    s1.m_bEnabled = v;
                                                                                                    s1.OnPropertyChanged();
                                                                                                }));

        /// <summary>
        /// Mirror of Enabled, kept in step by the callback above. It starts false, matching the
        /// registered default.
        /// </summary>
        internal bool m_bEnabled;

        /// <summary>
        /// Data gap defining value.
        /// </summary>
        [Description("Data gap defining value. This is a dependency property.")]
        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Registered with a default of NaN, so a new node has no gap value and IsNaN starts true.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(double), typeof(DataBreakingOptions),
                                                                                              new PropertyMetadata(double.NaN, (s, e) =>
                                                                                              {
                                                                                                  var s1 = (DataBreakingOptions)s;
                                                                                                  var v = (double)e.NewValue;
                                                                                                  // The check uses ==, and NaN equals nothing, so any
                                                                                                  // update where either side is NaN always gets past
                                                                                                  // it.
                                                                                                  if (s1.m_dValue == v)
                                                                                                      return;

                                                                                                  s1.m_dValue = v;
                                                                                                  // Cached so readers can test for an unset value
                                                                                                  // directly. For example, setting Value to 5.0 makes
                                                                                                  // IsNaN false, and setting it back to NaN makes it
                                                                                                  // true.
                                                                                                  s1.IsNaN = double.IsNaN(v);
                                                                                                  s1.OnPropertyChanged();
                                                                                              }));



        /// <summary>
        /// Starts at NaN to match the default registered above.
        /// </summary>
        internal double m_dValue = double.NaN;

        /// <summary>
        /// Excluded from serialization, unlike m_dValue.
        /// </summary>
        [field: NonSerialized]
        internal bool IsNaN = true;

        public DataBreakingOptions()
        {
        }

        public DataBreakingOptions(ChartNode owner) : base(owner)
        {

        }


        /// <summary>
        /// Returns an empty string instead of the type name.
        /// </summary>
        public override string ToString()
        {
            return "";
        }
    }

}

using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Threading;
using ElvaRo.WPF.BindableCharting.TypeConverters;

namespace ElvaRo.WPF.BindableCharting.Views.ViewXY
{
    /// <summary>
    /// Auto Y scale fit options class.
    /// </summary>
    [System.Serializable]
    [TypeConverter(typeof (GeneralTypeConverter))]
    [System.ComponentModel.Description("Auto Y scale fit options class.")]
    public class AutoYFit : ChartNode
    {
        #region Dependency Property Registrations and CLR Wrappers

        /// <summary>
        /// Strongly typed dependency property for enabled flag.
        /// </summary>
        public static readonly DependencyProperty EnabledProperty =
            DependencyProperty.Register("Enabled", typeof(bool), typeof(AutoYFit),
            new PropertyMetadata(false, EnabledChanged));

        /// <summary>
        /// Strongly typed dependency property for affected axes flag.
        /// </summary>
        public static readonly DependencyProperty TargetAllYAxesProperty =
            DependencyProperty.Register("TargetAllYAxes", typeof(bool), typeof(AutoYFit),
            new PropertyMetadata(true, TargetAllYAxesChanged));

        /// <summary>
        /// Strongly typed dependency property for autofit margin percents.
        /// </summary>
        public static readonly DependencyProperty MarginPercentsProperty =
            RegisterDependencyProperty<double, AutoYFit>("MarginPercents", 5.0, MarginPercentsChanged, CoerceMarginPercents, null);

        /// <summary>
        /// Strongly typed dependency property for autofit interval.
        /// </summary>
        public static readonly DependencyProperty UpdateIntervalProperty =
            DependencyProperty.Register("UpdateInterval", typeof(uint), typeof(AutoYFit),
            new PropertyMetadata((uint)100, UpdateIntervalChanged));

        /// <summary>
        /// Strongly typed dependency property for thorough search flag.
        /// </summary>
        public static readonly DependencyProperty ThoroughProperty =
            DependencyProperty.Register("Thorough", typeof(bool), typeof(AutoYFit),
            new PropertyMetadata(true, ThoroughChanged));

        /// <summary>
        /// Gets or sets if automatic Y fitting is enabled. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets if automatic Y fitting is enabled. This is a dependency property.")]
        public bool Enabled
        {
            get { return (bool)GetValue(EnabledProperty); }
            set { SetValue(EnabledProperty, value); }
        }

        /// <summary>
        /// Gets or sets if auto Y fit is done for all Y axes. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets if auto Y fit is done for all Y axes. This is a dependency property.")]
        public bool TargetAllYAxes
        {
            get { return (bool)GetValue(TargetAllYAxesProperty); }
            set { SetValue(TargetAllYAxesProperty, value); }
        }

        /// <summary>
        /// Gets or sets margin in percents of min...max range. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets margin in percents of min...max range. This is a dependency property.")]
        public double MarginPercents
        {
            get { return (double)GetValue(MarginPercentsProperty); }
            set { SetValue(MarginPercentsProperty, value); }
        }

        /// <summary>
        /// Gets or sets if auto Y scale update interval in milliseconds. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets if auto Y scale update interval in milliseconds. This is a dependency property.")]
        public uint UpdateInterval
        {
            get { return (uint)GetValue(UpdateIntervalProperty); }
            set { SetValue(UpdateIntervalProperty, value); }
        }

        /// <summary>
        /// Gets or sets if all series point in visible X range are searched. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets if all series point in visible X range are searched. This is a dependency property.")]
        public bool Thorough
        {
            get { return (bool)GetValue(ThoroughProperty); }
            set { SetValue(ThoroughProperty, value); }
        }
        #endregion

        /// <summary>
        /// These mirror fields hold the current dependency property values. Their initial values
        /// must match the registered defaults, because EnabledChanged compares against m_bEnabled
        /// to decide whether to act.
        /// </summary>
        internal bool m_bEnabled = false;
        internal bool m_bTargetAllYAxes = true;
        internal double m_dMarginPercent = 5;
        internal uint m_uiUpdateIntervalMs = 100;
        internal bool m_bThorough = true;
        [NonSerialized]
        internal DispatcherTimer m_timerAutoFit;

        /// <summary>
        /// Constructor.
        /// </summary>
        public AutoYFit()
        {
            Construct();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        [System.ComponentModel.Description("Constructor.")]
        public AutoYFit(IChartNode owner)
            : base(owner)
        {
            Construct();
        }

        private void Construct()
        {
            // This guard keeps a second Construct call from attaching a second Tick handler.
            if (m_timerAutoFit == null)
            {
                m_timerAutoFit = new DispatcherTimer();
                m_timerAutoFit.Tick += m_timerAutoFit_Tick;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The timer is stopped and unhooked only when disposing. The field is nulled either
            // way.
            if (disposing && m_timerAutoFit != null)
            {
                m_timerAutoFit.Stop();
                m_timerAutoFit.Tick -= m_timerAutoFit_Tick;
            }
            // The mirror is reset so the node reads as disabled after disposal.
            m_bEnabled = false;
            m_timerAutoFit = null;
            base.Dispose(disposing);
        }

        void m_timerAutoFit_Tick(object sender, System.EventArgs e)
        {
            // Each tick reports a change on this node itself. The timer does no fitting of its
            // own.
            ChildPropertyChanged(this, this, 8u, "");
        }

        [OnDeserialized()]
        protected void OnDeserialized(StreamingContext context)
        {
            // Binary deserialization runs no constructor and the timer field is not serialized, so
            // the timer and its Tick handler must be rebuilt here. Without this, a deserialized
            // instance fails on its first Enabled or UpdateInterval change.
            m_timerAutoFit = new DispatcherTimer();
            m_timerAutoFit.Tick += m_timerAutoFit_Tick;
            m_timerAutoFit.Interval = new System.TimeSpan(0, 0, 0, 0, (int)m_uiUpdateIntervalMs);
            if (m_bEnabled) m_timerAutoFit.Start();
        }

        /// <summary>
        /// Stringification method for type converter.
        /// </summary>
        /// <returns>An empty string.</returns>
        public override string ToString()
        {
            // The empty text keeps the type converter from showing a label for this node.
            return "";
        }
        
        #region DP Static Methods

        internal static void EnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var owner = (AutoYFit)d;
            bool enabled = (bool)e.NewValue;
            // When the mirror already holds the new value, the timer is not touched and the chart
            // is not invalidated again.
            if (owner.m_bEnabled == enabled) return;
            owner.m_bEnabled = enabled;
            // The interval is refreshed from the stored milliseconds before starting, so a value
            // of 250 gives a 250 ms tick.
            owner.m_timerAutoFit.Interval = new System.TimeSpan(0, 0, 0, 0, (int)owner.m_uiUpdateIntervalMs);
            if (owner.m_bEnabled) owner.m_timerAutoFit.Start();
            else owner.m_timerAutoFit.Stop();
            owner.InvalidateChart(0, null);
        }

        internal static void TargetAllYAxesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var owner = (AutoYFit)d;
            owner.m_bTargetAllYAxes = (bool)e.NewValue;
        }

        internal static void MarginPercentsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var owner = (AutoYFit)d;
            double marginPercents = (double)e.NewValue;
            owner.m_dMarginPercent = marginPercents;
        }

        internal static void UpdateIntervalChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var owner = (AutoYFit)d;
            owner.m_uiUpdateIntervalMs = (uint)e.NewValue;
            // The interval is applied at once, so a running timer also picks it up.
            owner.m_timerAutoFit.Interval = new System.TimeSpan(0, 0, 0, 0, (int)owner.m_uiUpdateIntervalMs);
        }

        internal static void ThoroughChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var owner = (AutoYFit)d;
            owner.m_bThorough = (bool)e.NewValue;
        }

        internal static object CoerceMarginPercents(DependencyObject d, object value)
        {
            double r = (double)value;
            // The margin is clamped to 0..50: 75 becomes 50 and -3 becomes 0. NaN fails both
            // comparisons and passes through unchanged.
            if (r < 0) r = 0;
            else if (r > 50) r = 50;
            return r;
        }

        #endregion

        /// <summary>
        /// Function that creates a new instance of AutoYFit.
        /// </summary>
        /// <returns>The new instance.</returns>
        protected override System.Windows.Freezable CreateInstanceCore()
        {
            // Freezable cloning needs a fresh instance of this exact type. The values are then
            // copied onto it.
            return new AutoYFit();
        }

        /// <summary>
        /// Helper function that copies the properties and other values from source Freezable.
        /// </summary>
        /// <param name="sourceFreezable">The object where to copy properties and other values from.</param>
        protected override void ClonePrivates(Freezable sourceFreezable)
        {
            base.ClonePrivates(sourceFreezable);
            var srcNode = sourceFreezable as AutoYFit;
            // The clone gets its own timer instead of sharing the source's, so stopping one never
            // stops the other.
            m_timerAutoFit = new DispatcherTimer();
            m_timerAutoFit.Interval = srcNode.m_timerAutoFit.Interval;
            // The handler is attached before IsEnabled is copied, so a clone of a running instance
            // starts ticking into its own handler.
            m_timerAutoFit.Tick += m_timerAutoFit_Tick;
            m_timerAutoFit.IsEnabled = srcNode.m_timerAutoFit.IsEnabled;
        }
    }
}

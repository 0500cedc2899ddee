namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Threading;
    using ElvaRo.WPF.ChartingMVVM.TypeConverters;

    /// <summary>
    /// Auto Y scale fit options.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Auto Y scale fit options class.")]
    public partial class AutoYFit : ChartNode
    {
        /// <summary>
        /// Backing copy of Enabled; EnabledPropertyChanged compares against it so the timer is
        /// started or stopped only on a real change.
        /// </summary>
        internal bool m_bEnabled = false;

        /// <summary>
        /// Backing copy of TargetAllYAxes, kept in step by its change callback; true by default.
        /// </summary>
        internal bool m_bTargetAllYAxes = true;

        /// <summary>
        /// Backing copy of MarginPercents, always already clamped to 0...50 by
        /// CorrectMarginPercentsValue before it is stored here. With a range of 0...200 and the
        /// default 5, the margin is 10 units.
        /// </summary>
        internal double m_dMarginPercent = 5;

        /// <summary>
        /// Backing copy of UpdateInterval in milliseconds. It is cast to int when building the
        /// timer interval, so values above int.MaxValue do not carry over unchanged.
        /// </summary>
        internal uint m_uiUpdateIntervalMs = 100;

        /// <summary>
        /// DispatcherTimer cannot be serialized, so it is skipped here and rebuilt in
        /// OnDeserialized; every change callback assumes it is non-null.
        /// </summary>
        [NonSerialized]
        internal DispatcherTimer _timer;

        /// <summary>
        /// Backing copy of Thorough; true means every point in the visible X range is searched.
        /// </summary>
        internal bool m_bThorough = true;

        /// <summary>
        /// Auto Y fit is enabled.
        /// </summary>
        public static readonly DependencyProperty EnabledProperty = DependencyProperty.Register(
            "Enabled",
            typeof(bool),
            typeof(AutoYFit),
            new PropertyMetadata(false, EnabledPropertyChanged));

        /// <summary>
        /// All Y axes are targeted to change with auto fit.
        /// </summary>
        public static readonly DependencyProperty TargetAllYAxesProperty = DependencyProperty.Register(
            "TargetAllYAxes",
            typeof(bool),
            typeof(AutoYFit),
            new PropertyMetadata(true, TargetAllYAxesPropertyChanged));

        /// <summary>
        /// Margins in percents of min...max range.
        /// </summary>
        public static readonly DependencyProperty MarginPercentsProperty = ChartNode.RegisterDependencyProperty<double, AutoYFit>(
            "MarginPercents",
            5,
            MarginPercentsPropertyChanged,
            CorrectMarginPercentsValue,
            null);

        /// <summary>
        /// Measurement update interval in milliseconds.
        /// </summary>
        public static readonly DependencyProperty UpdateIntervalProperty = DependencyProperty.Register(
            "UpdateInterval",
            typeof(uint),
            typeof(AutoYFit),
            new PropertyMetadata((uint)100, UpdateIntervalPropertyChanged));

        /// <summary>
        /// If all series point in visible X range are searched.
        /// </summary>
        public static readonly DependencyProperty ThoroughProperty = DependencyProperty.Register(
            "Thorough",
            typeof(bool),
            typeof(AutoYFit),
            new PropertyMetadata(true, ThoroughPropertyChanged));

        /// <summary>
        /// Constructor.
        /// </summary>
        public AutoYFit()
        {
            // The timer must exist before any property callback runs, because the callbacks touch
            // _timer without a null check.
            this.InitTimer();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner">Owner</param>
        [Description("Constructor.")]
        public AutoYFit(IChartNode owner)
            : base(owner)
        {
            // Same as the parameterless constructor: the timer is created up front so callbacks
            // can set its interval.
            this.InitTimer();
        }

        /// <summary>
        /// Gets or sets if automatic Y fitting is enabled.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets if automatic Y fitting is enabled. This is a dependency property.")]
        [DefaultValue(false)]
        public bool Enabled
        {
            get
            {
                return (bool)this.GetValue(EnabledProperty);
            }

            set
            {
                this.SetValue(EnabledProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets if auto Y fit is done for all Y axes.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets if auto Y fit is done for all Y axes. This is a dependency property.")]
        [DefaultValue(true)]
        public bool TargetAllYAxes
        {
            get
            {
                return (bool)this.GetValue(TargetAllYAxesProperty);
            }

            set
            {
                this.SetValue(TargetAllYAxesProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets margin in percents of min...max range.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets margin in percents of min...max range. This is a dependency property.")]
        [DefaultValue(5.0D)]
        public double MarginPercents
        {
            get
            {
                return (double)this.GetValue(MarginPercentsProperty);
            }

            set
            {
                this.SetValue(MarginPercentsProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets if auto Y scale update interval in milliseconds.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets if auto Y scale update interval in milliseconds. This is a dependency property.")]
        [DefaultValue(typeof(uint), "100")]
        public uint UpdateInterval
        {
            get
            {
                return (uint)this.GetValue(UpdateIntervalProperty);
            }

            set
            {
                this.SetValue(UpdateIntervalProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets if all series point in visible X range are searched.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets if all series point in visible X range are searched. This is a dependency property.")]
        [DefaultValue(true)]
        public bool Thorough
        {
            get
            {
                return (bool)this.GetValue(ThoroughProperty);
            }

            set
            {
                this.SetValue(ThoroughProperty, value);
            }
        }
    }
}

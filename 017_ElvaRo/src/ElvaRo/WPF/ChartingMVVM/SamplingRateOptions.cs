/*
 * Holds the settings for sampling-rate management as a chart node: an enabled flag, a manual rate,
 * a target frame rate, an inertia value named Inerthness and a minimum-to-maximum range of rates.
 * Each setting is a field and a dependency property; assigning the property runs a static callback
 * that copies a changed value into the field and raises OnNodeChanged. Enabled,
 * ManualSamplingRate, TargetFPS and Inerthness read the property, while SamplingRateRange reads
 * the field. The range is a child node: it gets this object as owner in SetOwner and in its
 * callback, and is disposed when replaced or when this object is disposed.
 */
using System;
using System.Windows;
using static StringTable;
using System.ComponentModel;


namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// Sampling Rate Manager Options
    /// </summary>
    [Serializable]
    [Description("Sampling Rate Manager Options.")]
    public class SamplingRateOptions : ChartNode
    {
    #region Internal Fields

        /// <summary>
        /// Set by the property callbacks; the Enabled getter reads the property, not this field.
        /// </summary>
        internal bool m_enabled;

        internal int m_manualSamplingRate;

        internal int m_inerthness;

        internal int m_targetFPS;

        /// <summary>
        /// Owned child range; replaced only through OnSamplingRateRangeChanged and set to null in
        /// Dispose.
        /// </summary>
        internal RangeInt m_samplingRateRange;
    #endregion
    #region Public Constructors

        /// <summary>
        /// Creats new instance of SamplingRateManager options with specified owner
        /// </summary>
        /// <param name="owner"></param>
        public SamplingRateOptions(IChartNode owner)
            : base(owner)
        {
            // Both constructors run Initialize, so every instance starts with the same values
            // whatever its owner.
            Initialize();
        }

        /// <summary>
        /// Creates new instance of SamplingRateManger options with default values
        /// </summary>
        public SamplingRateOptions()
            : base(null)
        {
            Initialize();
        }
    #endregion

    #region Private Methods

        /// <summary>
        /// Initialize
        /// </summary>
        private void Initialize()
        {
            // Only the fields are set here. Enabled, ManualSamplingRate, TargetFPS and Inerthness
            // read through GetValue and report their registered defaults (true, 512, 25, 100)
            // until assigned. The fields start with the same values.
            m_enabled = true;
            m_manualSamplingRate = 512;
            m_targetFPS = 25;
            // Each instance gets its own 128 to 512 range, separate from the property's registered
            // default; no owner is given to it here.
            m_samplingRateRange = new RangeInt(128,512);
            m_inerthness = 100;
        }

    #endregion

    #region Protected Members

        /// <summary>
        /// Dispose
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // The range is disposed only when disposing is true, but the field is cleared in both
            // cases.
            if (disposing)
            {
                if (m_samplingRateRange != null)
                    m_samplingRateRange.Dispose();
            }
            m_samplingRateRange = null;

            base.Dispose(disposing);
        }
    #endregion

    #region Internal Methods

        /// <summary>
        /// Sets reference for parent object
        /// </summary>
        /// <param name="Reference"></param>
        internal override bool SetOwner(IChartNodeInt Reference)
        {
            // The range follows this object into its new place in the tree; the result is true if
            // either SetOwner call returned true.
            bool hadOwner = base.SetOwner(Reference);

            if (m_samplingRateRange != null)
            {
                hadOwner = hadOwner | m_samplingRateRange.SetOwner(this);
            }

            return hadOwner;
        }
    #endregion

    #region Public Methods

        /// <summary>
        /// ToString
        /// </summary>
        public override string ToString()
        {
            // Gives an empty string whatever the settings are.
            return "";
        }
    #endregion

    #region Change callbacks
    /// <summary>
    /// Value change callback for Enabled 
    /// </summary>
    internal static void OnEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      SamplingRateOptions samplingRateOptions = (SamplingRateOptions) d;
      bool newValue = (bool) e.NewValue;
      // An unchanged value returns here, so repeating the current setting raises no change notice.
      if (samplingRateOptions.m_enabled == newValue)
            return;
      samplingRateOptions.m_enabled = newValue;
      samplingRateOptions.OnNodeChanged(0U, (object) null);
    }

    /// <summary>
    /// Value change callback for ManualSamplingRate 
    /// </summary>
    internal static void OnManualSamplingRateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      SamplingRateOptions samplingRateOptions = (SamplingRateOptions) d;
      int newValue = (int) e.NewValue;
      if (samplingRateOptions.m_manualSamplingRate == newValue)
            return;
      samplingRateOptions.m_manualSamplingRate = newValue;
      samplingRateOptions.OnNodeChanged(0U, (object) null);
    }

    /// <summary>
    /// Value change callback for TargetFPS
    /// </summary>
    internal static void OnTargetFPSChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      SamplingRateOptions samplingRateOptions = (SamplingRateOptions) d;
      int newValue = (int) e.NewValue;
      if (samplingRateOptions.m_targetFPS == newValue)
            return;
      samplingRateOptions.m_targetFPS = newValue;
      samplingRateOptions.OnNodeChanged(0U, (object) null);
    }

    /// <summary>
    /// Value chage callback for SamplingRateRange
    /// </summary>
    internal static void OnSamplingRateRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      SamplingRateOptions samplingRateOptions = (SamplingRateOptions) d;
      RangeInt newValue = (RangeInt) e.NewValue;
      // This reads the field through the property getter, so the branch depends on whether a range
      // is held now, not on the property value.
      if (samplingRateOptions.SamplingRateRange != null)
      {
        // Ranges are compared by bounds, not by reference. Example: with the initial 128 to 512
        // field, a new 128 to 512 range returns here; the field keeps its own instance and the
        // passed one gets no owner.
        if (newValue != null && samplingRateOptions.m_samplingRateRange.m_min == newValue.m_min && samplingRateOptions.m_samplingRateRange.m_max == newValue.m_max)
                    return;
                // The old range is disposed before the new one is stored, so any other reference
                // to it is left holding a disposed object.
                samplingRateOptions.m_samplingRateRange.Dispose();
                if (newValue != null)
                    newValue.SetOwner((IChartNodeInt) samplingRateOptions);
                // A null value is accepted and clears the range; the getter then returns null.
                samplingRateOptions.m_samplingRateRange = newValue;
      }
      else
      {
        // With no current range, nothing is compared or disposed; the new range, if any, is
        // adopted directly.
        if (newValue != null)
            newValue.SetOwner((IChartNodeInt) samplingRateOptions);
                samplingRateOptions.m_samplingRateRange = newValue;
      }
      // Reached on every branch that did not return early, including clearing the range to null.
      samplingRateOptions.OnNodeChanged(0U, (object) null);
    }

    /// <summary>
    /// Value change callback for Inerthness 
    /// </summary>
    internal static void OnInerthnessChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      SamplingRateOptions samplingRateOptions = (SamplingRateOptions) d;
      int newValue = (int) e.NewValue;
      if (samplingRateOptions.m_inerthness == newValue)
            return;
      samplingRateOptions.m_inerthness = newValue;
      samplingRateOptions.OnNodeChanged(0U, (object) null);
    }
    #endregion

    #region Public Properties
    #region Dependency properties
    /// <summary>
    /// The registered defaults match the values Initialize puts in the fields, so property and
    /// field agree before any assignment.
    /// </summary>
    public static readonly DependencyProperty EnabledProperty = DependencyProperty.Register(Lookup(24581), typeof (bool),   typeof (SamplingRateOptions), new PropertyMetadata((object) true, new PropertyChangedCallback(SamplingRateOptions.OnEnabledChanged)));
    public static readonly DependencyProperty ManualSamplingRateProperty = DependencyProperty.Register(Lookup(25226), typeof (int),   typeof (SamplingRateOptions), new PropertyMetadata((object) 512, new PropertyChangedCallback(SamplingRateOptions.OnManualSamplingRateChanged)));
    public static readonly DependencyProperty TargetFPSProperty = DependencyProperty.Register(Lookup(25245), typeof (int),   typeof (SamplingRateOptions), new PropertyMetadata((object) 25, new PropertyChangedCallback(SamplingRateOptions.OnTargetFPSChanged)));
    /// <summary>
    /// This default RangeInt is created once with the static fields and is the same object for
    /// every instance; the getter never returns it, since it reads m_samplingRateRange.
    /// </summary>
    public static readonly DependencyProperty SamplingRateRangeProperty = DependencyProperty.Register(Lookup(25239), typeof (RangeInt),   typeof (SamplingRateOptions), new PropertyMetadata((object) new RangeInt(128, 512), new PropertyChangedCallback(SamplingRateOptions.OnSamplingRateRangeChanged)));
    public static readonly DependencyProperty InerthnessProperty = DependencyProperty.Register(Lookup(25337), typeof (int),   typeof (SamplingRateOptions), new PropertyMetadata((object) 100, new PropertyChangedCallback(SamplingRateOptions.OnInerthnessChanged)));

    /// <summary>
    /// Return true if sampling rate is enabled and managed by program, not user
    /// </summary>
    [Description("Enable sampling rate")]
    public bool Enabled
    {
      get
            {
                return (bool)GetValue(EnabledProperty);
            }
            set
            {
                SetValue(EnabledProperty, value);
            }
        }

        /// <summary>
        /// Returns sampling rate if manual mode is used
        /// </summary>
        [Description("Enable sampling rate")]
        public int ManualSamplingRate
        {
            get
            {
                return (int)this.GetValue(ManualSamplingRateProperty);
            }
            set
            {
                SetValue(ManualSamplingRateProperty, value);
            }
        }

        /// <summary>
        /// Return target FPS
        /// </summary>
        [Description("Target FPS the of Volume rendering visualisation")]
        public int TargetFPS
        {
            get
            {
                return (int)this.GetValue(TargetFPSProperty);
            }
            set
            {
                SetValue(TargetFPSProperty, value);
            }
        }


        /// <summary>
        /// Return sampling rate range if enabled parameter is true
        /// </summary>
        [Description("Settings for minimal and maximal sampling rate of the volume model")]
        public RangeInt SamplingRateRange
        {
            // Reads the field, so the result follows the callback's rules, including the early
            // return when bounds match.
            get
            {
                return m_samplingRateRange;
            }
            set
            {
                SetValue(SamplingRateRangeProperty, value);
            }
        }

        /// <summary>
        /// Inerthness rate for the sampling rate
        /// </summary>
        [Description("Inerthness rate for the sampling rate ")]
        public int Inerthness
        {
            get
            {
                return (int)this.GetValue(InerthnessProperty);
            }
            set
            {
                SetValue(InerthnessProperty, value);
            }
        }
        #endregion

    #endregion
    #region FreezeAble req
    /// <summary>
    /// WPF calls this to get a blank instance when cloning; it starts with the Initialize values
    /// before property values are copied in.
    /// </summary>
    protected override Freezable CreateInstanceCore()
    {
      return (Freezable) new SamplingRateOptions();
    }
    #endregion
  }
}

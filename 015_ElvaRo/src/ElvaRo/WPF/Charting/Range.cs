using System;
using System.Windows;
using static StringTable;
using System.ComponentModel;

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// Generic Range
    /// </summary>
    /// <typeparam name="T"></typeparam>
    [Serializable]
    [Description("Generic Range.")]
    public class Range<T> : ChartNode
    {
        #region Internal Fields

        /// <summary>
        /// Read by the owner hand-over below and set by no file, so the ends always get this range as owner.
        /// </summary>
        internal bool SuppressOwnerAssignment;

        /// <summary>
        /// Minimim value
        /// </summary>
        internal T m_min;

        /// <summary>
        /// Maximum value
        /// </summary>
        internal T m_max;

        #region Private Methods

        /// <summary>
        /// Set current values as property values
        /// </summary>
        internal void UpdatePropertyValues()
        {
            // SetCurrentValue raises OnMinChanged and OnMaxChanged, which find the fields already
            // equal and return. No notification and no owner assignment happen here.
            SetCurrentValue(MinProperty,m_min);
            SetCurrentValue(MaxProperty,m_max);
        }


    #endregion
        #endregion

    #region Public Constructors

        /// <summary>
        /// Min and Max stay at default(T), and nothing is pushed to the properties. Derived classes
        /// set the fields and call UpdatePropertyValues themselves.
        /// </summary>
        public Range()
        : base(null)
        {
        }

        /// <summary>
        /// Creates new range
        /// </summary>
        /// <param name="owner">Owner of the range</param>
        /// <param name="min">Minimum value</param>
        /// <param name="max">Maximum value</param>
        public Range(IChartNode owner, T min , T max)
            : base(owner)
        {
            m_min = min;
            m_max = max;

            UpdatePropertyValues();
        }

        /// <summary>
        /// Creates new range
        /// </summary>
        /// <param name="min">Minimum value</param>
        /// <param name="max">Maximum value</param>
        public Range(T min, T max)
            : this(null, min, max)
        {
        }
    #endregion

    #region Public Methods
        public void SetValues(T min, T max)
        {
            m_min = min;
            m_max = max;

            UpdatePropertyValues();

            // Both bounds are stored before the one notification, so listeners never see a range
            // with only one bound updated.
            OnPropertyChanged(this, this, 0U, "");
        }

        /// <summary>
        /// Sets reference for parent object
        /// </summary>
        /// <param name="Reference"></param>
        internal override bool SetNewParent(IChartNodeInt Reference)
        {
            // The non-short-circuit | lets both child SetOwner calls run even when an earlier call
            // already returned true.
            bool hadOwner = base.SetNewParent(Reference);

            if (m_max is ChartNode)
            {
              if (!SuppressOwnerAssignment)
                    hadOwner = hadOwner | (m_max as ChartNode).SetNewParent(this);
            }


            if (m_min is ChartNode)
            {
              if (!SuppressOwnerAssignment)
                    hadOwner = hadOwner | (m_min as ChartNode).SetNewParent(this);
            }

            return hadOwner;
        }

        protected override void Dispose(bool disposing)
        {
          if (disposing)
          {
            var minr = m_max as IDisposable;
            var maxr = m_min as IDisposable;
            if (maxr != null)
            {
              maxr.Dispose();
            }
            if (minr != null)
            {
              minr.Dispose();
            }
            // Cleared so the disposed bounds are no longer referenced by this range.
            m_max = default(T);
            m_min = default(T);
          }
    
          base.Dispose(disposing);
        }
    #endregion

    #region Overriden methods

        /// <summary>
        /// Returns string represenation of current object
        /// </summary>
        public override string ToString()
        {
            return "";
        }
    #endregion

    #region Change callbacks
    /// <summary>
    /// Valaue change callback for min
    /// </summary>
    internal static void OnMinChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      Range<T> intRange = (Range<T>) d;
      T newValue = (T) e.NewValue;
      // Equals is skipped when the stored bound is null. Value-type bounds are boxed and never
      // null here.
      if ((object) intRange.m_min != null && intRange.m_min.Equals((object) newValue))
            return;
      // An incoming chart node is given this range as owner before it is stored, unless
      // SuppressOwnerAssignment is set.
      if ((object) newValue is IChartNode && !intRange.SuppressOwnerAssignment)
            ((object) newValue as ChartNode).SetNewParent((IChartNodeInt) intRange);
      intRange.m_min = newValue;
      intRange.SetProperty(0U, null);
    }

    /// <summary>
    /// Valaue change callback for max
    /// </summary>
    internal static void OnMaxChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      Range<T> intRange = (Range<T>) d;
      T newValue = (T) e.NewValue;
      if ((object) intRange.m_max != null && intRange.m_max.Equals((object) newValue))
            return;
      if ((object) newValue is IChartNode && !intRange.SuppressOwnerAssignment)
            ((object) newValue as ChartNode).SetNewParent((IChartNodeInt) intRange);
      intRange.m_max = newValue;
      intRange.SetProperty(0U, null);
    }
    #endregion

    #region Public Properties
    #region Dependency properties
    /// <summary>
    /// Each closed Range&lt;T&gt; has its own static fields, so each registers its own Min and Max
    /// under its own owner type, with default(T) as the default.
    /// </summary>
    public static readonly DependencyProperty MinProperty = DependencyProperty.Register(global::tawgm.rbqwg(24577), typeof (T),   typeof (Range<T>), new PropertyMetadata((object) default (T), new PropertyChangedCallback(Range<T>.OnMinChanged)));
    public static readonly DependencyProperty MaxProperty = DependencyProperty.Register(global::tawgm.rbqwg(24599), typeof (T),   typeof (Range<T>), new PropertyMetadata((object) default (T), new PropertyChangedCallback(Range<T>.OnMaxChanged)));

    /// <summary>
    /// Min value
    /// </summary>
    [Description("Min value")]
    public T Min
    {
      get
            {
                return (T)this.GetValue(MinProperty);
            }
            set
            {
                SetValue(MinProperty, value);
            }
        }

        /// <summary>
        /// Max value
        /// </summary>
        [Description("Max value")]
        public T Max
        {
            get
            {
                return (T)this.GetValue(MaxProperty);
            }
            set
            {
                SetValue(MaxProperty, value);
            }
        }
        #endregion
        #endregion
        protected override Freezable CreateInstanceCore()
        {
            return new Range<T>();
        }

    }
}

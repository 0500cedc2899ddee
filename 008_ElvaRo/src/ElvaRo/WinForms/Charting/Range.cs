using ElvaRo.WinForms.Charting.TypeConverters;
using System.ComponentModel;
using System.Windows.Media.Media3D;
using System.Windows;
using System;

namespace ElvaRo.WinForms.Charting
{
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Generic Range.")]
    public class Range<T> : ChartNode
    {
        internal T m_min;
        internal T m_max;
        public Range() : base(null)
        {

        }

        /// <summary>
        /// Unlike the owner-less constructor, this one does not sync the dependency properties, so
        /// they keep their defaults until set.
        /// </summary>
        public Range(IChartNode owner, T min, T max) : base(owner)
        {
            m_min = min;
            m_max = max;
        }

        public Range(T min, T max) : base(null)
        {
            m_min = min;
            m_max = max;
            SyncDependencyProperties();
        }

        public void SetValues(T min, T max)
        {
            m_min = min;
            m_max = max;
            ExecPropertyChanged(this, this, 0u, "");
        }
        
        /// <summary>
        /// Registers the range as a client of both ends when they are chart nodes, so changes
        /// inside Min or Max reach the range. The result is true if any registration returned true.
        /// </summary>
        internal override bool ChangeParentChartNode(IChartNodeInt client_)
        {
            var ret = base.ChangeParentChartNode(client_);
            if (m_max is ChartNode)
            {
                ret |= (m_max as ChartNode).ChangeParentChartNode(this);
            }
            if (m_min is ChartNode)
            {
                ret |= (m_min as ChartNode).ChangeParentChartNode(this);
            }
            return ret;
        }
        /// <summary>
        /// The range owns its ends: disposable Min and Max are disposed with it, then cleared.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            { 
                var dm = m_max as IDisposable;
                var dd = m_min as IDisposable;
                if (dd != null)
                {
                    dd.Dispose();
                }
                if (dm != null)
                { 
                    dm.Dispose();
                }
                m_max = default(T);
                m_min = default(T);
            }
            base.Dispose(disposing);
        }

        public override string ToString()
        {
            return "";
        }

        internal static void OnMinPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var pt = (Range<T>)d;
            var value = (T)e.NewValue;
            // A null current value skips the equality check, so any new value, even null, is
            // applied.
            if (pt.m_min != null && pt.m_min.Equals(value))
            {
                return;
            }
            // A new chart-node end is subscribed before it is stored; the previous end stays
            // subscribed.
            if (value is IChartNode)
            {
                (value as ChartNode).ChangeParentChartNode(pt);
            }
            pt.m_min = value;
            pt.InvalidateChart(0u, null);

        }
        internal static void OnMaxPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var pt = (Range<T>)d;
            var value = (T)e.NewValue;
            if (pt.m_max != null && pt.m_max.Equals(value))
            {
                return;
            }
            if (value is IChartNode)
            {
                (value as ChartNode).ChangeParentChartNode(pt);
            }
            pt.m_max = value;
            pt.InvalidateChart(0u, null);
        }

        /// <summary>
        /// Pushes the fields into the properties without replacing bindings; the change callbacks
        /// then see equal values and return early.
        /// </summary>
        internal void SyncDependencyProperties()
        {
            SetCurrentValue(MinProperty, m_min);
            SetCurrentValue(MaxProperty, m_max);
        }

        [Description("Min value")]
        [DefaultValue(typeof(object), "0")]
        public T Min
        {
            get
            {
                return m_min;
            }
            set
            {
                SetValue(MinProperty, value);
            }
        }
        [Description("Max value")]
        [DefaultValue(typeof(object), "0")]
        public T Max
        {
            get
            {
                return m_max;
            }
            set
            {
                SetValue(MaxProperty, value);
            }
        }
        /// <summary>
        /// Each closed generic type registers its own Min and Max properties, defaulting to
        /// default(T).
        /// </summary>
        public static readonly DependencyProperty MinProperty = DependencyProperty.Register("Min", typeof(T), typeof(Range<T>), new PropertyMetadata(default(T), OnMinPropertyChanged));
        public static readonly DependencyProperty MaxProperty = DependencyProperty.Register("Max", typeof(T), typeof(Range<T>), new PropertyMetadata(default(T), OnMaxPropertyChanged));

    }
}

/*
 * Models a minimum and maximum pair as a chart node. Range<T> keeps the bounds in m_min and m_max,
 * which the Min and Max getters return. Setters go through dependency properties whose static
 * callbacks store the new value, hand a node bound this range through SetSubNodeOwners and call
 * InvalidateChart. RangeInt, RangeRGB and RangeXYZ register their own Min and Max properties with
 * typed defaults, hide the base Min and Max, and reuse the base callbacks, which cast to Range<T>
 * and so write the same fields. Dispose and SetSubNodeOwners pass on to bounds that are nodes.
 */
using System;
using System.Windows;
using System.Windows.Media.Media3D;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace ElvaRo.WPF.ChartingMVVM
{
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    public class RangeInt : Range<int> {

        public RangeInt ( ) { }
        public RangeInt ( IChartNode owner, int min, int max ) : base ( owner, min, max ) { }
        /// <summary>
        /// Goes through the owner constructor, so the bounds sit in the fields while no dependency
        /// property is synced.
        /// </summary>
        public RangeInt ( int min, int max ) : base ( null, min, max ) { }
        [Description ( "Max value" )]
        [DefaultValue ( typeof ( int ), "1, 1, 1" )]
        public int Max {
            // Reads the field, not MaxProperty; a value set below reaches the field through the
            // inherited OnMaxPropertyChanged callback.
            get {
                return m_max;
            }
            set {
                SetValue ( MaxProperty, value );
            }
        }
        [Description ( "Min value" )]
        [DefaultValue ( typeof ( int ), "0, 0, 0" )]
        public int Min {
            get {
                return m_min;
            }
            set {
                SetValue ( MinProperty, value );
            }
        }

        /// <summary>
        /// Registered on RangeInt, apart from the Range&lt;int&gt; pair, so its defaults of 1 and 0
        /// apply only to RangeInt instances.
        /// </summary>
        public static readonly DependencyProperty MaxProperty = DependencyProperty.Register ( "Max", typeof ( int ), typeof ( RangeInt ), new PropertyMetadata ( 1, OnMaxPropertyChanged ) );
        public static readonly DependencyProperty MinProperty = DependencyProperty.Register ( "Min", typeof ( int ), typeof ( RangeInt ), new PropertyMetadata ( 0, OnMinPropertyChanged ) );
    }

    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    public class RangeRGB : Range<PointRGB> {

        public RangeRGB()
        {

        }

        public RangeRGB ( IChartNode owner, PointRGB min, PointRGB max ) : base ( owner, min, max ) { }

        public RangeRGB ( PointRGB min, PointRGB max ) : base ( null, min, max ) { }
        
        [Description ( "Max value" )]
        [DefaultValue ( typeof ( PointRGB ), "1, 1, 1" )]
        public PointRGB Max {
            get {
                return m_max;
            }
            set {
                SetValue ( MaxProperty, value );
            }
        }
        [Description ( "Min value" )]
        [DefaultValue ( typeof ( PointRGB ), "0, 0, 0" )]
        public PointRGB Min {
            get {
                return m_min;
            }
            set {
                SetValue ( MinProperty, value );
            }
        }


        /// <summary>
        /// A metadata default does not raise the change callback, so this PointRGB is what GetValue
        /// reports but never reaches m_max; the same holds for the minimum and for RangeXYZ.
        /// </summary>
        public static readonly DependencyProperty MaxProperty = DependencyProperty.Register ( "Max", typeof ( PointRGB ), typeof ( RangeRGB ), new PropertyMetadata ( new PointRGB(1,1,1), OnMaxPropertyChanged ) );
        public static readonly DependencyProperty MinProperty = DependencyProperty.Register ( "Min", typeof ( PointRGB ), typeof ( RangeRGB ), new PropertyMetadata( new PointRGB ( 0,0,0 ), OnMinPropertyChanged ) );
    }

    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    public class RangeXYZ : Range<PointDoubleXYZ> {

        public RangeXYZ()
        {

        }


        public RangeXYZ ( IChartNode owner, PointDoubleXYZ min, PointDoubleXYZ max ) : base ( owner, min, max ) { }

        public RangeXYZ ( PointDoubleXYZ min, PointDoubleXYZ max ) : base ( null, min, max ) { }


        [Description ( "Max value" )]
        [DefaultValue ( typeof ( PointDoubleXYZ ), "1, 1, 1" )]
        public PointDoubleXYZ Max {
            get {
                return m_max;
            }
            set {
                SetValue ( MaxProperty, value );
            }
        }
        [Description ( "Min value" )]
        [DefaultValue ( typeof ( PointDoubleXYZ ), "0, 0, 0" )]
        public PointDoubleXYZ Min {
            get {
                return m_min;
            }
            set {
                SetValue ( MinProperty, value );
            }
        }


        public static readonly DependencyProperty MaxProperty = DependencyProperty.Register ( "Max", typeof ( PointDoubleXYZ ), typeof ( RangeXYZ ), new PropertyMetadata ( new PointDoubleXYZ(1,1,1), OnMaxPropertyChanged ) );
        public static readonly DependencyProperty MinProperty = DependencyProperty.Register ( "Min", typeof ( PointDoubleXYZ ), typeof ( RangeXYZ ), new PropertyMetadata( new PointDoubleXYZ( 0, 0, 0 ), OnMinPropertyChanged ) );
    }

    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Generic Range.")]
    public class Range<T> : ChartNode
    {
        /// <summary>
        /// Min and Max read these fields directly, and Dispose disposes whichever of them
        /// implements IDisposable.
        /// </summary>
        internal T m_min;
        internal T m_max;
        public Range() : base(null)
        {

        }

        /// <summary>
        /// Stores the bounds without syncing the dependency properties and without handing node
        /// bounds this range as owner.
        /// </summary>
        public Range(IChartNode owner, T min, T max) : base(owner)
        {
            m_min = min;
            m_max = max;
        }

        /// <summary>
        /// Unlike the owner constructor, pushes the bounds into MinProperty and MaxProperty; the
        /// callbacks find the fields equal and return.
        /// </summary>
        public Range(T min, T max) : base(null)
        {
            m_min = min;
            m_max = max;
            SyncDependencyProperties();
        }

        public void SetValues(T min, T max)
        {
            // Writes only the fields and notifies once, so the dependency properties keep their
            // old values and node bounds are not passed to SetSubNodeOwners.
            m_min = min;
            m_max = max;
            ChildPropertyChanged(this, this, 0u, "");
        }
        
        internal override bool SetSubNodeOwners(IChartNodeInt client_)
        {
            // The |= operator still makes every call after an earlier true, and the result is true
            // if any of them returned true; bounds that are not ChartNode, such as int, are
            // skipped.
            var ret = base.SetSubNodeOwners(client_);
            if (m_max is ChartNode)
            {
                ret |= (m_max as ChartNode).SetSubNodeOwners(this);
            }
            if (m_min is ChartNode)
            {
                ret |= (m_min as ChartNode).SetSubNodeOwners(this);
            }
            return ret;
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            { 
                // Each bound that implements IDisposable is disposed, the minimum first, and both
                // fields are then reset to default(T).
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
            // For a value type the null test always passes after boxing and Equals decides, so Min
            // going from 0 to 0 returns without InvalidateChart. A null current bound always takes
            // the new value.
            if (pt.m_min != null && pt.m_min.Equals(value))
            {
                return;
            }
            // A node bound is handed this range through SetSubNodeOwners before it is stored.
            if (value is IChartNode)
            {
                (value as ChartNode).SetSubNodeOwners(pt);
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
                (value as ChartNode).SetSubNodeOwners(pt);
            }
            pt.m_max = value;
            pt.InvalidateChart(0u, null);
        }

        /// <summary>
        /// SetCurrentValue leaves any binding on the two properties in place while writing the
        /// field values into them.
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
        /// A static field of a generic class exists once per closed type, so Range&lt;int&gt; and
        /// Range&lt;PointRGB&gt; each register their own pair; default(T) is null for reference
        /// types.
        /// </summary>
        public static readonly DependencyProperty MinProperty = DependencyProperty.Register("Min", typeof(T), typeof(Range<T>), new PropertyMetadata(default(T), OnMinPropertyChanged));
        public static readonly DependencyProperty MaxProperty = DependencyProperty.Register("Max", typeof(T), typeof(Range<T>), new PropertyMetadata(default(T), OnMaxPropertyChanged));

        protected override Freezable CreateInstanceCore()
        {
            // Freezable cloning creates an empty Range<T> with a null owner and default bounds.
            return new Range<T>();
        }
    }
}

/*
 * Holds one Y-axis segment's relative height as a chart node. The Height dependency property is
 * mirrored into the m_dHeight field, and its change callback redraws the chart only when the new
 * value differs from that field. CreateInstanceCore supplies the blank instance that Freezable
 * cloning fills in.
 */
#pragma warning disable 1591

#region referenced namespaces
using System;
using System.Windows;
using ElvaRo.WPF.BindableCharting.TypeConverters;
using System.ComponentModel;
#endregion referenced namespaces

namespace ElvaRo.WPF.BindableCharting.Views.ViewXY
{
    /// <summary>
    /// Y-axis segment.
    /// </summary>
    [TypeConverter(typeof(GeneralTypeConverter)), System.Serializable()]
    [Description("Y-axis segment.")]
    public class YAxisSegment : ChartNode
    {
        #region Fields

        /// <summary>
        /// The pixel-layout fields are excluded from serialization, and nothing in this class
        /// assigns them.
        /// </summary>
        [System.NonSerialized]
        internal int m_iTop = 0;
        /// <summary>
        /// Caches Height for quick access; it starts at 1.0, the same as the property's default
        /// metadata.
        /// </summary>
        internal double m_dHeight = 1.0;
        [System.NonSerialized]
        internal int m_iPixelHeight = 0;
        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new segment
        /// </summary>
        public YAxisSegment()
            : base()
        {
            Construct();
        }

        /// <summary>
        /// Creates a new segment
        /// </summary>
        public YAxisSegment(IChartNode owner)
            : base(owner)
        {
            Construct();
        }

        void Construct()
        {
            // SetCurrentValue sets the effective value without replacing its value source, so
            // later bindings or styles still take effect.
            SetCurrentValue(HeightProperty, m_dHeight);
        }

        #endregion

        #region Event Handlers

        internal static void HeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            YAxisSegment owner = (YAxisSegment)d;
            double dHeight = (double)e.NewValue;

            // If the new value equals the cached one (for example, 1.0 again), this returns before
            // invalidating, so no redraw happens.
            if (owner.m_dHeight == dHeight)
                return;

            owner.m_dHeight = dHeight;
            // The field is updated before invalidating, so the redraw reads the new height.
            owner.InvalidateChart();
        }

        #endregion
        #region Dependency Property implementations

        /// <summary>Gets or sets the segment relative space of this segment.</summary>
        public static readonly DependencyProperty HeightProperty = DependencyProperty.Register( "Height", typeof(double), typeof(YAxisSegment), new PropertyMetadata(1.0, new PropertyChangedCallback(HeightChanged)));

        /// <summary>
        /// Gets or sets segment relative space.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets segment relative space. This is a dependency property.")]
        public double Height
        {
            get { return (double)GetValue(HeightProperty); }
            set { SetValue(HeightProperty, value); }
        }

        #endregion
        #region Overrides

        /// <summary>
        /// Freezable cloning calls this to get a new empty instance, then copies the property
        /// values into it.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            var clone = new YAxisSegment();
            return clone;
        }
        #endregion
    }
}

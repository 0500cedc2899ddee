using System;
using System.Windows;
using System.ComponentModel;
using ElvaRo.WPF.BindableCharting.TypeConverters;

namespace ElvaRo.WPF.BindableCharting


{
    /// <summary>
    /// XY boundaries. X min...X max and Y min... Y max.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("XY boundaries. X min...X max and Y min... Y max.")]
    public class BoundsDoubleXY : ChartNode
    {

        /// <summary>
        /// These mirror the four dependency properties. The change callbacks keep them current and
        /// compare against them to skip repeat values.
        /// </summary>
        internal double m_dXMin;
        internal double m_dXMax;
        internal double m_dYMin;
        internal double m_dYMax;


        /// <summary>
        /// Class constructor.
        /// </summary>
        public BoundsDoubleXY()
        {
        }

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="owner">IChartNode</param>
        /// <param name="xMin">double</param>
        /// <param name="xMax">double</param>
        /// <param name="yMin">double</param>
        /// <param name="yMax">double</param>
        public BoundsDoubleXY(IChartNode owner, double xMin, double xMax, double yMin, double yMax) : base(owner)
        {
            // Fields come first, so the SetCurrentValue calls that follow reach callbacks that
            // return early and do not call amxoy.
            m_dXMin = xMin;
            m_dXMax = xMax;
            m_dYMin = yMin;
            m_dYMax = yMax;
            UpdateDependencyProperties();
        }

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="xMin">double</param>
        /// <param name="xMax">double</param>
        /// <param name="yMin">double</param>
        /// <param name="yMax">double</param>
        public BoundsDoubleXY(double xMin, double xMax, double yMin, double yMax)
        {
            // Ownerless variant. Fields and properties are set exactly as in the constructor
            // above.
            m_dXMin = xMin;
            m_dXMax = xMax;
            m_dYMin = yMin;
            m_dYMax = yMax;
            UpdateDependencyProperties();
        }

        /// <summary>
        /// Method releases all unmanaged resources of object instance.
        /// </summary>
        /// <param name="disposing">Bool value if object instance is disposing</param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Method to set boundary values.
        /// </summary>
        /// <param name="xMin">double</param>
        /// <param name="xMax">double</param>
        /// <param name="yMin">double</param>
        /// <param name="yMax">double</param>
        public void SetValues(double xMin, double xMax, double yMin, double yMax)
        {
            // Same order as the constructors. Values are stored as given, and a min above its max
            // is not reordered.
            m_dXMin = xMin;
            m_dXMax = xMax;
            m_dYMin = yMin;
            m_dYMax = yMax;
            UpdateDependencyProperties();
            // A single angla call replaces the four amxoy calls the callbacks skipped.
            ChildPropertyChanged(this, this, 0, "");
        }

        /// <summary>
        /// Override of ToString method to return empty string.
        /// </summary>
        /// <returns>String</returns>
        public override string ToString()
        {
            return "";
        }
        /// <summary>
        /// Defaults to 0 like the other three, so a parameterless instance is the zero range 0..0
        /// on both axes.
        /// </summary>
        public static readonly DependencyProperty XMinProperty = DependencyProperty.Register(StringTable.Get(12292), typeof(double), typeof(BoundsDoubleXY), new PropertyMetadata(0.0, OnXMinChanged));

        internal static void OnXMinChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var bounds = (BoundsDoubleXY)d;
            var value = (double)e.NewValue;
            // Skips values equal to the field, including those written back by
            // UpdateDependencyProperties.
            if (bounds.m_dXMin == value) { return; }
            bounds.m_dXMin = value;
            bounds.InvalidateChart();
        }

        /// <summary>
        /// Gets or sets X minimum value. This is a dependency property.
        /// </summary>
        [Description("Gets or sets X minimum value. This is a dependency property.")]
        [DefaultValue(typeof(double), "0")]
        public double XMin
        {
            get { return (double)(GetValue(XMinProperty)); }
            set { SetValue(XMinProperty, value); }
        }
        public static readonly DependencyProperty XMaxProperty = DependencyProperty.Register(StringTable.Get(12289), typeof(double), typeof(BoundsDoubleXY), new PropertyMetadata(0.0, OnXMaxChanged));

        internal static void OnXMaxChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var bounds = (BoundsDoubleXY)d;
            var value = (double)e.NewValue;
            if (bounds.m_dXMax == value) { return; }
            bounds.m_dXMax = value;
            bounds.InvalidateChart();
        }

        /// <summary>
        /// Gets or sets X maximum value. This is a dependency property.
        /// </summary>
        [Description("Gets or sets X maximum value. This is a dependency property.")]
        [DefaultValue(typeof(double), "0")]
        public double XMax
        {
            get { return (double)(GetValue(XMaxProperty)); }
            set { SetValue(XMaxProperty, value); }
        }
        public static readonly DependencyProperty YMinProperty = DependencyProperty.Register(StringTable.Get(12302), typeof(double), typeof(BoundsDoubleXY), new PropertyMetadata(0.0, OnYMinChanged));

        internal static void OnYMinChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var bounds = (BoundsDoubleXY)d;
            var value = (double)e.NewValue;
            if (bounds.m_dYMin == value) { return; }
            bounds.m_dYMin = value;
            bounds.InvalidateChart();
        }

        /// <summary>
        /// Gets or sets Y minimum value. This is a dependency property.
        /// </summary>
        [Description("Gets or sets Y minimum value. This is a dependency property.")]
        [DefaultValue(typeof(double), "0")]
        public double YMin
        {
            get { return (double)(GetValue(YMinProperty)); }
            set { SetValue(YMinProperty, value); }
        }
        public static readonly DependencyProperty YMaxProperty = DependencyProperty.Register(StringTable.Get(12299), typeof(double), typeof(BoundsDoubleXY), new PropertyMetadata(0.0, OnYMaxChanged));

        internal static void OnYMaxChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var bounds = (BoundsDoubleXY)d;
            var value = (double)e.NewValue;
            if (bounds.m_dYMax == value) { return; }
            bounds.m_dYMax = value;
            bounds.InvalidateChart();
        }

        /// <summary>
        /// Gets or sets Y maximum value. This is a dependency property.
        /// </summary>
        [Description("Gets or sets Y maximum value. This is a dependency property.")]
        [DefaultValue(typeof(double), "0")]
        public double YMax
        {
            get { return (double)(GetValue(YMaxProperty)); }
            set { SetValue(YMaxProperty, value); }
        }
        /// <summary>
        /// Copies the four fields into the dependency properties without calling amxoy, because
        /// each callback finds its field already equal.
        /// </summary>
        /// <summary> The name the annotations call this push by (as PointDoubleXY.UpdateDPValues). </summary>
        internal void UpdateDPValues()
        {
            UpdateDependencyProperties();
        }

        internal void UpdateDependencyProperties()
        {
            SetCurrentValue(XMinProperty, m_dXMin);
            SetCurrentValue(XMaxProperty, m_dXMax);
            SetCurrentValue(YMinProperty, m_dYMin);
            SetCurrentValue(YMaxProperty, m_dYMax);
        }

        /// <summary>
        /// Creates new instance core. Support for dependency property handling.
        /// </summary>
        /// <returns>BoundsDoubleXY</returns>
        protected override Freezable CreateInstanceCore()
        {
            // The copy starts with no owner.
            return new BoundsDoubleXY();
        }
    }
}

/*
 * Polar bounds, made of an angle range and a radius range, held as WPF dependency properties and
 * mirrored in internal fields. Angles are stored twice: in degrees, as given by the caller and as
 * shown in the properties, and converted with MathRoutines.DegreesAsRadians into m_dAngleMin and
 * m_dAngleMax. The constructors and SetValues write all fields first and then push them into the
 * properties through UpdateDependencyProperties. The property callbacks therefore find matching
 * fields and return without redrawing, so SetValues reports the change itself through
 * ChildPropertyChanged. Assigning a property directly goes through its callback instead. The
 * callback updates the fields, converts angles where needed and calls InvalidateChart.
 */
using System;
using System.Windows;
using System.ComponentModel;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;

namespace ElvaRo.WPF.ChartingMVVM
{
    
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Polar boundaries. Angle min...angle max and radius min... radius max.")]
    public class BoundsDoublePolar : ChartNode
    {

        /// <summary>
        /// Each angle has a degree field with the UI suffix and a converted field without it. The
        /// radius fields hold one value each and need no conversion.
        /// </summary>
        internal double m_dAngleMinUI;
        internal double m_dAngleMin;
        internal double m_dAngleMaxUI;
        internal double m_dAngleMax;
        internal double m_dRadiusMin;
        internal double m_dRadiusMax;
        /// <summary>
        /// Leaves every field at 0, which matches the 0.0 defaults of all four properties.
        /// </summary>
        public BoundsDoublePolar()
        {
        }

        /// <summary>
        /// The arguments come in the order angle min, angle max, radius min, radius max. SetValues
        /// takes a different order.
        /// </summary>
        public BoundsDoublePolar(IChartNode owner, double angleMin, double angleMax, double radiusMin, double radiusMax): base(owner)
        {
            m_dAngleMin = MathRoutines.DegreesAsRadians(angleMin);
            m_dAngleMinUI = angleMin;
            m_dAngleMaxUI = angleMax;
            m_dAngleMax = MathRoutines.DegreesAsRadians(angleMax);
            m_dRadiusMin = radiusMin;
            m_dRadiusMax = radiusMax;
            UpdateDependencyProperties();
        }

        public BoundsDoublePolar(double angleMin, double angleMax, double radiusMin, double radiusMax) {
            m_dAngleMin = MathRoutines.DegreesAsRadians(angleMin);
            m_dAngleMax = MathRoutines.DegreesAsRadians(angleMax);
            m_dAngleMinUI = angleMin;
            m_dAngleMaxUI = angleMax;
            m_dRadiusMin = radiusMin;
            m_dRadiusMax = radiusMax;
            UpdateDependencyProperties();
        }
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        /// <summary>
        /// The parameters interleave angle and radius, unlike the constructors. SetValues(0, 10,
        /// 180, 50) gives angles 0 to 180 and radii 10 to 50, whereas the constructor with the same
        /// four numbers gives angles 0 to 10 and radii 180 to 50.
        /// </summary>
        public void SetValues(double aMin, double rMin, double aMax, double rMax)
        {
            m_dAngleMinUI = aMin;
            m_dAngleMaxUI = aMax;
            m_dAngleMin = MathRoutines.DegreesAsRadians(aMin);
            m_dRadiusMin = rMin;
            m_dAngleMax = MathRoutines.DegreesAsRadians(aMax);
            m_dRadiusMax = rMax;
            UpdateDependencyProperties();
            // UpdateDependencyProperties raised no redraw, because each callback found its field
            // already equal, so the change is announced here.
            ChildPropertyChanged(this, this, 0, "");
        }
    
        public override string ToString()
        {
            return "";
        }
        public static readonly DependencyProperty AngleMinProperty = DependencyProperty.Register(tastd.anfys(13211), typeof(double), typeof(BoundsDoublePolar), new PropertyMetadata(0.0, OnAngleMinChanged));

        internal static void OnAngleMinChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var bounds = (BoundsDoublePolar)d;
            var value = (double)e.NewValue;
            // Compares against the degree field, not the converted one, since e.NewValue is in
            // degrees. An unchanged value therefore skips both the conversion and InvalidateChart.
            if (bounds.m_dAngleMinUI == value) { return; }
            bounds.m_dAngleMinUI = value;
            bounds.m_dAngleMin = MathRoutines.DegreesAsRadians(bounds.m_dAngleMinUI);
            bounds.InvalidateChart();
        }
        [Description("Gets or sets angle minimum value. This is a dependency property.")]
        [DefaultValue(typeof(double), "0")]
        public double AngleMin
        {
            get { return (double)(GetValue(AngleMinProperty)); }
            set { SetValue(AngleMinProperty, value); }
        }
        public static readonly DependencyProperty AngleMaxProperty = DependencyProperty.Register(tastd.anfys(12519), typeof(double), typeof(BoundsDoublePolar), new PropertyMetadata(0.0, OnAngleMaxChanged));
 
        internal static void OnAngleMaxChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var bounds = (BoundsDoublePolar)d;
            var value = (double)e.NewValue;
            if (bounds.m_dAngleMaxUI == value) { return; }
            bounds.m_dAngleMaxUI = value;
            bounds.m_dAngleMax = MathRoutines.DegreesAsRadians(bounds.m_dAngleMaxUI);
            bounds.InvalidateChart();
        }

        [Description("Gets or sets angle maximum value. This is a dependency property.")]
        [DefaultValue(typeof(double), "0")]
        public double AngleMax
        {
            get { return (double)(GetValue(AngleMaxProperty)); }
            set { SetValue(AngleMaxProperty, value); }
        }
        public static readonly DependencyProperty RadiusMinProperty = DependencyProperty.Register(tastd.anfys(12520), typeof(double), typeof(BoundsDoublePolar), new PropertyMetadata(0.0, OnRadiusMinChanged));

        internal static void OnRadiusMinChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var bounds = (BoundsDoublePolar)d;
            var value = (double)e.NewValue;
            // Radius values are stored as given, with no conversion and no clamping.
            if (bounds.m_dRadiusMin == value) { return; }
            bounds.m_dRadiusMin = value;
            bounds.InvalidateChart();
        }

        [Description("Gets or sets radius minimum value. This is a dependency property.")]
        [DefaultValue(typeof(double), "0")]
        public double RadiusMin
        {
            get { return (double)(GetValue(RadiusMinProperty)); }
            set { SetValue(RadiusMinProperty, value); }
        }
        public static readonly DependencyProperty RadiusMaxProperty = DependencyProperty.Register(tastd.anfys(12306), typeof(double), typeof(BoundsDoublePolar), new PropertyMetadata(0.0, OnRadiusMaxChanged));

        internal static void OnRadiusMaxChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var bounds = (BoundsDoublePolar)d;
            var value = (double)e.NewValue;
            if (bounds.m_dRadiusMax == value) { return; }
            bounds.m_dRadiusMax = value;
            bounds.InvalidateChart();
        }
        /// <summary>
        /// This must run after the fields are set, so that each callback sees an equal value and
        /// returns early. SetCurrentValue leaves any existing binding on the property in place.
        /// </summary>
        private void UpdateDependencyProperties()
        {
            SetCurrentValue(AngleMinProperty, m_dAngleMinUI);
            SetCurrentValue(AngleMaxProperty, m_dAngleMaxUI);
            SetCurrentValue(RadiusMinProperty, m_dRadiusMin);
            SetCurrentValue(RadiusMaxProperty, m_dRadiusMax);
        }
        [Description("Gets or sets radius maximum value. This is a dependency property.")]
        [DefaultValue(typeof(double), "0")]
        public double RadiusMax
        {
            get { return (double)(GetValue(RadiusMaxProperty)); }
            set { SetValue(RadiusMaxProperty, value); }
        }

        /// <summary>
        /// Creates new instance core. Support for dependency property handling.
        /// </summary>
        /// <returns>BoundsDoublePolar</returns>
        protected override Freezable CreateInstanceCore()
        {
            // Returns an ownerless instance with all fields at 0, which Freezable cloning then
            // fills in.
            return new BoundsDoublePolar();
        }

        /// <summary>
        /// After the base class copies its part, the converted radian angles are taken from the
        /// source. They have no dependency property of their own to carry them.
        /// </summary>
        protected override void ClonePrivates(Freezable sourceFreezable)
        {
            base.ClonePrivates(sourceFreezable);
            var source = sourceFreezable as BoundsDoublePolar;
            m_dAngleMax = source.m_dAngleMax;
            m_dAngleMin = source.m_dAngleMin;
        }
    }
}

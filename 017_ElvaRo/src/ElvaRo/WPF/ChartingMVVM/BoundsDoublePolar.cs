using System;
using System.ComponentModel;
using System.Windows;

namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// Polar boundaries. Angle min...angle max and radius min... radius max.
    /// </summary>
    [Serializable]
    [Description("Polar boundaries. Angle min...angle max and radius min... radius max.")]
    public class BoundsDoublePolar : ChartNode
    {
        #region Variables

        //UI
        internal double m_dAngleMinUI;
        /// <summary>
        /// The angles are held twice: the degree values exactly as bound (the UI fields) and a copy
        /// derived from them with MathRoutines.DegreesAsRadians. Both copies must change together.
        /// </summary>
        internal double m_dAngleMin;
        internal double m_dAngleMaxUI;
        internal double m_dAngleMax;
        internal double m_dRadiusMin;
        internal double m_dRadiusMax;

        /// <summary>
        /// Gets or sets angle minimum value. This is a dependency property.
        /// </summary>
        [Description("Gets or sets angle minimum value. This is a dependency property.")]
        public double AngleMin
        {
            get => (double)GetValue(AngleMinProperty);
            set => SetValue(AngleMinProperty, value);
        }

        /// <summary>
        /// Gets or sets angle maximum value. This is a dependency property.
        /// </summary>
        [Description("Gets or sets angle maximum value. This is a dependency property.")]
        public double AngleMax
        {
            get => (double)GetValue(AngleMaxProperty);
            set => SetValue(AngleMaxProperty, value);
        }

        /// <summary>
        /// Gets or sets radius minimum value. This is a dependency property.
        /// </summary>
        [Description("Gets or sets radius minimum value. This is a dependency property.")]
        public double RadiusMin
        {
            get => (double)GetValue(RadiusMinProperty);
            set => SetValue(RadiusMinProperty, value);
        }

        /// <summary>
        /// Gets or sets radius maximum value. This is a dependency property.
        /// </summary>
        [Description("Gets or sets radius maximum value. This is a dependency property.")]
        public double RadiusMax
        {
            get => (double)GetValue(RadiusMaxProperty);
            set => SetValue(RadiusMaxProperty, value);
        }

        #endregion

        //***Attaching these properties to UI:***
        //UI
        public static readonly DependencyProperty AngleMinProperty = DependencyProperty.Register("AngleMin", typeof(double), typeof(BoundsDoublePolar),
            new PropertyMetadata(0.0, OnAngleMinChanged));

        internal static void OnAngleMinChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var @this = (BoundsDoublePolar)d;
            var newVal = (double)e.NewValue;
            // The guard compares the degree value, so the derived copy is recomputed only when the
            // bound degree value really changes.
            if (@this.m_dAngleMinUI == newVal) return;
            @this.m_dAngleMinUI = newVal;
            // The derived field must be refreshed here from the stored degree value. Without this
            // step, code that reads m_dAngleMin would keep the old angle after a UI edit.
            @this.m_dAngleMin = MathRoutines.DegreesAsRadians(@this.m_dAngleMinUI);
            @this.NotifyChanged(0u, null);
        }

        public static readonly DependencyProperty AngleMaxProperty = DependencyProperty.Register("AngleMax", typeof(double), typeof(BoundsDoublePolar),
            new PropertyMetadata(0.0, OnAngleMaxChanged));

        internal static void OnAngleMaxChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var @this = (BoundsDoublePolar)d;
            var newVal = (double)e.NewValue;
            if (@this.m_dAngleMaxUI == newVal) return;
            @this.m_dAngleMaxUI = newVal;
            @this.m_dAngleMax = MathRoutines.DegreesAsRadians(@this.m_dAngleMaxUI);
            @this.NotifyChanged(0u, null);
        }

        public static readonly DependencyProperty RadiusMinProperty = DependencyProperty.Register("RadiusMin", typeof(double), typeof(BoundsDoublePolar),
            new PropertyMetadata(0.0, OnRadiusMinChanged));

        internal static void OnRadiusMinChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var @this = (BoundsDoublePolar)d;
            var newVal = (double)e.NewValue;
            // Radius values have no derived copy; the field is the same value as the property.
            if (@this.m_dRadiusMin == newVal) return;
            @this.m_dRadiusMin = newVal;
            @this.NotifyChanged(0u, null);
        }

        public static readonly DependencyProperty RadiusMaxProperty = DependencyProperty.Register("RadiusMax", typeof(double), typeof(BoundsDoublePolar),
            new PropertyMetadata(0.0, OnRadiusMaxChanged));

        internal static void OnRadiusMaxChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var @this = (BoundsDoublePolar)d;
            var newVal = (double)e.NewValue;
            if (@this.m_dRadiusMax == newVal) return;
            @this.m_dRadiusMax = newVal;
            @this.NotifyChanged(0u, null);
        }

        #region ChartNode-related
        /// <summary>
        /// Initializes a new instance of the BoundsDoublePolar class.
        /// </summary>
        public BoundsDoublePolar() : base()
        {
        }

        /// <summary>
        /// Creates an instance of ChartNode object and sets boundary properties.
        /// </summary>
        /// <param name="owner">The reference to the object, which implements IChartNode interface.</param>
        /// <param name="angleMin">Angle min.</param>
        /// <param name="angleMax">Angle max.</param>
        /// <param name="radiusMin">Radius min.</param>
        /// <param name="radiusMax">Radius max.</param>
        public BoundsDoublePolar(IChartNode owner, double angleMin, double angleMax, double radiusMin, double radiusMax) : base(owner)
        {
            // The constructors set both the degree and derived angle fields before pushing. This
            // keeps the pair consistent and keeps the callbacks from notifying.
            m_dAngleMin = MathRoutines.DegreesAsRadians(angleMin);
            m_dAngleMinUI = angleMin;
            m_dAngleMaxUI = angleMax;
            m_dAngleMax = MathRoutines.DegreesAsRadians(angleMax);
            m_dRadiusMin = radiusMin;
            m_dRadiusMax = radiusMax;
            UpdateDependencyProperties();
        }

        /// <summary>
        /// Creates an instance of ChartNode object and sets boundary properties.
        /// </summary>
        /// <param name="angleMin">Angle min.</param>
        /// <param name="angleMax">Angle max.</param>
        /// <param name="radiusMin">Radius min.</param>
        /// <param name="radiusMax">Radius max.</param>
        public BoundsDoublePolar(double angleMin, double angleMax, double radiusMin, double radiusMax)
        {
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
        /// Only the degree values are pushed to the properties. The derived angle fields are never
        /// exposed as properties.
        /// </summary>
        private void UpdateDependencyProperties()
        {
            SetCurrentValue(AngleMinProperty, m_dAngleMinUI);
            SetCurrentValue(AngleMaxProperty, m_dAngleMaxUI);
            SetCurrentValue(RadiusMinProperty, m_dRadiusMin);
            SetCurrentValue(RadiusMaxProperty, m_dRadiusMax);
        }
        #endregion

        /// <summary>
        /// Sets boundary values.
        /// </summary>
        /// <param name="aMin">Angle X min limit.</param>
        /// <param name="rMin">Radius X min limit.</param>
        /// <param name="aMax">Angle X max limit.</param>
        /// <param name="rMax">Radius X max limit.</param>
        public void SetValues(double aMin, double rMin, double aMax, double rMax)
        {
            // The parameter order here is angle min, radius min, angle max, radius max. This
            // differs from the constructors, which take angle min, angle max, radius min, radius
            // max.
            m_dAngleMinUI = aMin;
            m_dAngleMaxUI = aMax;
            m_dAngleMin = MathRoutines.DegreesAsRadians(aMin);
            m_dRadiusMin = rMin;
            m_dAngleMax = MathRoutines.DegreesAsRadians(aMax);
            m_dRadiusMax = rMax;
            UpdateDependencyProperties();
            // A single owner notification is raised after all four values and both derived angles
            // are stored.
            NotifyOwner(this, this, 0u, "");
        }

        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Creates an instance of BoundsDoublePolar.
        /// </summary>
        /// <returns></returns>
        protected override Freezable CreateInstanceCore()
        {
            return new BoundsDoublePolar();
        }

        /// <summary>
        /// Only the derived angle fields are copied here. The source must be a BoundsDoublePolar,
        /// because any other type leaves src null before the field reads.
        /// </summary>
        protected override void ClonePrivates(Freezable sourceFreezable)
        {
            base.ClonePrivates(sourceFreezable);
            var src = sourceFreezable as BoundsDoublePolar;
            m_dAngleMax = src.m_dAngleMax;
            m_dAngleMin = src.m_dAngleMin;
        }
    }

}

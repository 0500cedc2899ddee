using System;
using System.ComponentModel;
using System.Windows;

namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// XY boundaries. X min...X max and Y min... Y max.
    /// </summary>
    [Serializable]
    [Description("XY boundaries. X min...X max and Y min... Y max.")]
    public class BoundsDoubleXY : ChartNode
    {
        #region Variables

        //UI
        internal double m_dXMin;
        internal double m_dXMax;
        internal double m_dYMin;
        internal double m_dYMax;

        /// <summary>
        /// Gets or sets X minimum value. This is a dependency property.
        /// </summary>
        [Description("Gets or sets X minimum value. This is a dependency property.")]
        public double XMin
        {
            get => (double)GetValue(XMinProperty);
            set => SetValue(XMinProperty, value);
        }

        /// <summary>
        /// Gets or sets X maximum value. This is a dependency property.
        /// </summary>
        [Description("Gets or sets X maximum value. This is a dependency property.")]
        public double XMax
        {
            get => (double)GetValue(XMaxProperty);
            set => SetValue(XMaxProperty, value);
        }

        /// <summary>
        /// Gets or sets Y minimum value. This is a dependency property.
        /// </summary>
        [Description("Gets or sets Y minimum value. This is a dependency property.")]
        public double YMin
        {
            get => (double)GetValue(YMinProperty);
            set => SetValue(YMinProperty, value);
        }

        /// <summary>
        /// Gets or sets Y maximum value. This is a dependency property.
        /// </summary>
        [Description("Gets or sets Y maximum value. This is a dependency property.")]
        public double YMax
        {
            get => (double)GetValue(YMaxProperty);
            set => SetValue(YMaxProperty, value);
        }
        #endregion

        //***Attaching these properties to UI:***
        //UI
        public static readonly DependencyProperty XMinProperty = DependencyProperty.Register("XMin", typeof(double), typeof(BoundsDoubleXY),
            new PropertyMetadata(0.0, OnXMinChanged));

        /// <summary>
        /// Each change callback copies the new value into its backing field and then raises one
        /// change notification for that property alone.
        /// </summary>
        internal static void OnXMinChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var @this = (BoundsDoubleXY)d;
            var newVal = (double)e.NewValue;
            // SetValues and the constructors write the field before pushing it into the property.
            // When the callback then fires, this check returns early, so those paths raise no
            // notification for each property.
            if (@this.m_dXMin == newVal) return;
            @this.m_dXMin = newVal;
            // This path is reached only when a single property changes, for example through a
            // binding or the setter.
            @this.NotifyChanged(0u, null);
        }

        public static readonly DependencyProperty XMaxProperty = DependencyProperty.Register("XMax", typeof(double), typeof(BoundsDoubleXY),
            new PropertyMetadata(0.0, OnXMaxChanged));

        internal static void OnXMaxChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var @this = (BoundsDoubleXY)d;
            var newVal = (double)e.NewValue;
            if (@this.m_dXMax == newVal) return;
            @this.m_dXMax = newVal;
            @this.NotifyChanged(0u, null);
        }

        public static readonly DependencyProperty YMinProperty = DependencyProperty.Register("YMin", typeof(double), typeof(BoundsDoubleXY),
            new PropertyMetadata(0.0, OnYMinChanged));

        internal static void OnYMinChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var @this = (BoundsDoubleXY)d;
            var newVal = (double)e.NewValue;
            if (@this.m_dYMin == newVal) return;
            @this.m_dYMin = newVal;
            @this.NotifyChanged(0u, null);
        }

        public static readonly DependencyProperty YMaxProperty = DependencyProperty.Register("YMax", typeof(double), typeof(BoundsDoubleXY),
            new PropertyMetadata(0.0, OnYMaxChanged));

        internal static void OnYMaxChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var @this = (BoundsDoubleXY)d;
            var newVal = (double)e.NewValue;
            if (@this.m_dYMax == newVal) return;
            @this.m_dYMax = newVal;
            @this.NotifyChanged(0u, null);
        }

        #region ChartNode-related
        /// <summary>
        /// Initializes a new instance of the BoundsDoubleXY class.
        /// </summary>
        public BoundsDoubleXY() : base()
        {
        }

        /// <summary>
        /// Creates an instance of ChartNode object and sets specified boundary properties.
        /// </summary>
        /// <param name="owner">The reference to the object, which implements IChartNode interface.</param>
        /// <param name="xMin">X min.</param>
        /// <param name="xMax">X max.</param>
        /// <param name="yMin">Y min.</param>
        /// <param name="yMax">Y max.</param>
        public BoundsDoubleXY(IChartNode owner, double xMin, double xMax, double yMin, double yMax) : base(owner)
        {
            m_dXMin = xMin;
            m_dXMax = xMax;
            m_dYMin = yMin;
            m_dYMax = yMax;
            // The fields are filled first, so the callbacks find equal values and raise no
            // notification during construction.
            UpdateDependencyProperties();
        }

        /// <summary>
        /// Creates an instance of ChartNode object and sets specified boundary properties.
        /// </summary>
        /// <param name="xMin">X min.</param>
        /// <param name="xMax">X max.</param>
        /// <param name="yMin">Y min.</param>
        /// <param name="yMax">Y max.</param>
        public BoundsDoubleXY(double xMin, double xMax, double yMin, double yMax)
        {
            m_dXMin = xMin;
            m_dXMax = xMax;
            m_dYMin = yMin;
            m_dYMax = yMax;
            UpdateDependencyProperties();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// SetCurrentValue changes the effective value without replacing a binding or other local
        /// value set on the property. Bound bounds keep their bindings after SetValues.
        /// </summary>
        internal void UpdateDependencyProperties()
        {
            // This needs the fields to be current already. Otherwise the equality guard in the
            // callbacks would not hold, and each property would notify on its own.
            SetCurrentValue(XMinProperty, m_dXMin);
            SetCurrentValue(XMaxProperty, m_dXMax);
            SetCurrentValue(YMinProperty, m_dYMin);
            SetCurrentValue(YMaxProperty, m_dYMax);
        }
        #endregion

        /// <summary>
        /// Sets boundary values.
        /// </summary>
        /// <param name="xMin">X min limit.</param>
        /// <param name="xMax">X max limit.</param>
        /// <param name="yMin">Y min limit.</param>
        /// <param name="yMax">Y max limit.</param>
        public void SetValues(double xMin, double xMax, double yMin, double yMax)
        {
            m_dXMin = xMin;
            m_dXMax = xMax;
            m_dYMin = yMin;
            m_dYMax = yMax;
            UpdateDependencyProperties();
            // One owner notification covers all four values, because the property callbacks
            // returned early on values already stored.
            NotifyOwner(this, this, 0u, "");
        }

        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Creates an instance of BoundsDoubleXY.
        /// </summary>
        /// <returns></returns>
        protected override Freezable CreateInstanceCore()
        {
            // Freezable calls this to create the empty instance that Clone fills.
            return new BoundsDoubleXY();
        }
    }
}

using ElvaRo.WPF.BindableCharting.TypeConverters;
using ElvaRo.RenderingDefinitions;
using System;
using System.ComponentModel;
using System.Xaml;
using System.Windows;

namespace ElvaRo.WPF.BindableCharting
{
    /// <summary>
    /// UnitCircle chart point.
    /// </summary>
    [Serializable, TypeConverter(typeof(GeneralTypeConverter)), Description("UnitCircle coordinate point.")]
    public class PointUnitCircle : PointRound, IPointUnitCircle
    {
        #region Constructor

        /// <summary>Creates new XY point.</summary>
        public PointUnitCircle() { }
        /// <summary>Creates new XY point.</summary>
        public PointUnitCircle(IChartNode owner = null) : this(0, 0, owner) { }
        /// <summary>Creates new XY point.</summary>
        public PointUnitCircle(double X, double Y, IChartNode owner = null) : base(X, Y, owner) { }
        /// <summary>
        /// Narrows to the double constructor with no owner; the float coordinates widen to double
        /// exactly.
        /// </summary>
        internal PointUnitCircle(PointFloat pf) : this(pf.X, pf.Y) { }
        #endregion Constructor

        /// <summary>Disposes resources of this object.</summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

        }

        #region Values

        /// <summary>Sets XY coordinates to this point. Copies also the values to <see cref="X"/> and <see cref="Y"/> dependency properties.</summary>
        public override void SetValues(double X, double Y)
        {
            // Fields are written before the dependency properties are synced, so the change
            // callbacks see equal values and return early without a second chart invalidation.
            m_Y = Y;
            m_X = X;

            UpdateDPValues(); //To set dependency properties
            // One explicit notification replaces the two per-coordinate invalidations the
            // callbacks would otherwise raise.
            ChildPropertyChanged(this, this, 0, null); //To invalidate chart area etc.
        }

        /// <summary>Sets XY coordinates to this point. Copies also the values to <see cref="X"/> and <see cref="Y"/> dependency properties.</summary>
        public void SetValues(PointUnitCircle src)
        {
            // Copies the backing fields, not the X and Y properties, so the source's current field
            // values are taken.
            m_Y = src.m_Y;
            m_X = src.m_X;

            UpdateDPValues(); //To set dependency properties
            ChildPropertyChanged(this, this, 0, null); //To invalidate chart area etc.
        }

        /// <summary>
        /// Same as SetValues but raises no change notification; the callbacks also skip
        /// invalidation because the fields already match.
        /// </summary>
        internal void QuietSetValues(PointUnitCircle src)
        {
            m_Y = src.m_Y;
            m_X = src.m_X;

            UpdateDPValues(); //To set dependency properties
        }

        #endregion

        #region ToString

        /// <summary>Gets the value of this point as separated XY values, for example: "123;234".</summary>
        public override string ToString()
        {
            // Uses the current culture, so the decimal separator can vary by locale while the ";"
            // separator stays fixed.
            return m_X.ToString() + ";" + m_Y.ToString();
        }
        public string ToString(string format)
        {
            return m_X.ToString(format) + ";" + m_Y.ToString(format);
        }

        #endregion

        /// <summary>
        /// Narrowing to float can lose precision; for example 0.1 becomes the nearest float, about
        /// 0.100000001.
        /// </summary>
        internal ElvaRo.RenderingDefinitions.PointFloat ToPF()
        {
            // Reads the dependency properties rather than the fields; they stay equal while every
            // write goes through the paths shown here.
            return new ElvaRo.RenderingDefinitions.PointFloat((float)X, (float)Y);
        }

        #region Dependency Properties

        /// <summary>Dependency property for property X</summary>
        public readonly static DependencyProperty XProperty = DependencyProperty.Register(nameof(X), typeof(double), typeof(PointUnitCircle),
            new PropertyMetadata((double)0, new PropertyChangedCallback(XChanged)));
        /// <summary>Dependency property for property Y</summary>
        public readonly static DependencyProperty YProperty = DependencyProperty.Register(nameof(Y), typeof(double), typeof(PointUnitCircle),
            new PropertyMetadata((double)0, new PropertyChangedCallback(YChanged)));

        internal static void XChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PointUnitCircle p = (PointUnitCircle)d;
            double newV = (double)e.NewValue;
            // Exact equality stops the loop when UpdateDPValues pushes a value the field already
            // holds, so only external writes invalidate the chart.
            if (p.m_X == newV)
                return;

            p.m_X = newV;
            p.InvalidateChart();
        }
        internal static void YChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PointUnitCircle p = (PointUnitCircle)d;
            double newV = (double)e.NewValue;
            if (p.m_Y == newV)
                return;

            p.m_Y = newV;
            p.InvalidateChart();
        }

        /// <summary>
        /// SetCurrentValue keeps existing bindings, where SetValue would replace a one-way binding
        /// with a local value.
        /// </summary>
        internal override void UpdateDPValues()
        {
            // Called from the base constructor before this class's constructor body runs; it
            // relies only on the static properties and base fields.
            SetCurrentValue(XProperty, m_X);
            SetCurrentValue(YProperty, m_Y);
        }

        /// <summary>Gets or sets Y value. This is a dependency property.</summary>
        [Description("Gets or sets Y value. This is a dependency property.")]
        public double Y
        {
            get { return (double)GetValue(YProperty); }
            set { SetValue(YProperty, value); }
        }
        /// <summary>Gets or sets X value. This is a dependency property.</summary>
        [Description("Gets or sets X value. This is a dependency property.")]
        public double X
        {
            get { return (double)GetValue(XProperty); }
            set { SetValue(XProperty, value); }
        }
        #endregion

        #region Freezable

        /// <summary>Implements Freezable.CreateInstanceCore.</summary>
        protected override Freezable CreateInstanceCore()
        {
            // Freezable cloning builds the copy through this parameterless constructor, so the
            // fields start at zero until the property values are copied in.
            return new PointUnitCircle();
        }

        #endregion Freezable
    }
}

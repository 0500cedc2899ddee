/*
 * Holds a point with integer coordinates as a bindable chart node. Each coordinate is kept in an
 * int field and in an int dependency property. Changes made through a property reach its field
 * through XChanged or YChanged, which request a redraw. Code that writes the fields calls
 * UpdateDPValues to copy them into the properties, and the handlers' equality check returns early
 * on that copy, so it does not trigger another redraw.
 */
namespace ElvaRo.WPF.BindableCharting
{
    /// <summary>
    /// XY point with integer precision
    /// </summary>
    [
        System.ComponentModel.TypeConverter(typeof(TypeConverters.GeneralTypeConverter)),
        System.Serializable,
        System.ComponentModel.Description("XY point, integer.")
    ]
    public class PointIntXY : ChartNode
    {
        #region DependencyProperties

        #region X
        /// <summary>Gets or sets X value. This is a dependency property.</summary>
        [
            System.ComponentModel.Description("Gets or sets X value. This is a dependency property.")
        ]
        public int X
        {
            // The unboxing cast to int works because the property is registered as int with an int
            // 0 default. A default of 0.0 would not match the property type.
            [System.Diagnostics.DebuggerStepThrough]
            get { return (int)GetValue(XProperty); }
            // SetValue replaces any one-way binding on X, and it raises XChanged only when the
            // value actually changes.
            [System.Diagnostics.DebuggerStepThrough]
            set { SetValue(XProperty, value); }
        }

        /// <summary>Identifies the X dependency property.</summary>
        public static readonly System.Windows.DependencyProperty XProperty = System.Windows.DependencyProperty.Register(
            "X",
            typeof(int),
            typeof(PointIntXY),
            new System.Windows.PropertyMetadata(0, new System.Windows.PropertyChangedCallback(XChanged)));
        #endregion

        #region Y
        /// <summary>Gets or sets Y value. This is a dependency property.</summary>
        [
            System.ComponentModel.Description("Gets or sets Y value. This is a dependency property.")
        ]
        public int Y
        {
            // Y uses the same int storage as X.
            [System.Diagnostics.DebuggerStepThrough]
            get { return (int)GetValue(YProperty); }
            [System.Diagnostics.DebuggerStepThrough]
            set { SetValue(YProperty, value); }
        }

        /// <summary>Identifies the Y dependency property.</summary>
        public static readonly System.Windows.DependencyProperty YProperty = System.Windows.DependencyProperty.Register(
            "Y",
            typeof(int),
            typeof(PointIntXY),
            new System.Windows.PropertyMetadata(0, new System.Windows.PropertyChangedCallback(YChanged)));
        #endregion

        #endregion

        /// <summary>
        /// Create new intance.
        /// </summary>
        /// <param name="owner">Parent</param>
        /// <param name="x">X -value</param>
        /// <param name="y">Y-value</param>
        public PointIntXY(IChartNode owner, int x, int y) : base(owner)
        {
            // The fields are written before UpdateDPValues, so the handlers it triggers match and
            // return without a redraw.
            m_iX = x;
            m_iY = y;
            UpdateDPValues();
        }

        /// <summary>
        /// Create new intance
        /// </summary>
        public PointIntXY() : base()
        {
            // Zero fields already match the int 0 defaults, so the properties need no update.
            m_iX = 0;
            m_iY = 0;
        }

        /// <summary>
        /// Create new intance
        /// </summary>
        /// <param name="x">X -value</param>
        /// <param name="y">Y-value</param>
        public PointIntXY(int x, int y) : base()
        {
            // Same steps as the owner constructor, through base() with no owner argument.
            m_iX = x;
            m_iY = y;
            UpdateDPValues();
        }

        #region Freezable members
        /// <summary>
        /// Freezable uses this zero-valued instance as the starting point when it makes a copy.
        /// </summary>
        protected override System.Windows.Freezable CreateInstanceCore()
        {
            return new PointIntXY();
        }
        #endregion

        #region IDisposable Members
        /// <summary>
        /// Releases all resources used by this <see cref="PointIntXY">PointXYInt</see>.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        #endregion


        #region Set Values
        /// <summary>
        /// Set all values quickly
        /// </summary>
        public void SetValues(int x, int y)
        {
            // Both fields are written before the properties, so only the ChildPropertyChanged call
            // below reports the change. Example: SetValues(3, 4) gives no InvalidateChart calls
            // and one change report.
            m_iX = x;
            m_iY = y;
            UpdateDPValues();
            ChildPropertyChanged(this, this, 0, "");
        }
        #endregion

        #region ToString
        /// <inheritdoc />
        public override string ToString()
        {
            return "";
        }
        #endregion

        #region Dependency property changed handlers
        internal static void XChanged(
            System.Windows.DependencyObject d,
            System.Windows.DependencyPropertyChangedEventArgs e)
        {
            PointIntXY p = (PointIntXY)d;
            // Integer comparison is exact, so a value pushed by UpdateDPValues always equals m_iX
            // and the handler returns.
            int newValue = (int)e.NewValue;
            if (p.m_iX == newValue)
                return;
            p.m_iX = newValue;
            // Reached only when the new value comes from outside the field, such as a binding or
            // the X setter.
            p.InvalidateChart(0);
        }

        /// <summary>
        /// Same pattern as XChanged, for Y and m_iY.
        /// </summary>
        internal static void YChanged(
            System.Windows.DependencyObject d,
            System.Windows.DependencyPropertyChangedEventArgs e)
        {
            PointIntXY p = (PointIntXY)d;
            int newValue = (int)e.NewValue;
            if (p.m_iY == newValue)
                return;
            p.m_iY = newValue;
            p.InvalidateChart(0);
        }
        #endregion

        #region Internals
        /// <summary>
        /// SetCurrentValue updates the effective values while leaving any binding on X or Y in
        /// place.
        /// </summary>
        internal void UpdateDPValues()
        {
            this.SetCurrentValue(XProperty, m_iX);
            this.SetCurrentValue(YProperty, m_iY);
        }

        /// <summary>
        /// Any code that writes these must then call UpdateDPValues, or the properties keep their
        /// old values.
        /// </summary>
        internal int m_iX;
        internal int m_iY;
        #endregion
    }
}

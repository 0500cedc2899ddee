/*
 * Holds a three-coordinate point of doubles as a chart node that WPF can bind to. Each coordinate
 * is stored twice: in a plain field (m_dX, m_dY, m_dZ) that internal code reads, and in a
 * dependency property that bindings and styles use. A change made through a property reaches its
 * field through XChanged, YChanged or ZChanged, and that handler then asks the chart to redraw. A
 * change made in code goes the other way: the fields are written first, and UpdateDPValues then
 * copies them into the properties. Each handler returns early when its field already matches, so
 * that copy does not cause a second redraw.
 */
namespace ElvaRo.WPF.BindableCharting
{
    /// <summary>
    /// XYZ point
    /// </summary>
    [
        System.ComponentModel.TypeConverter(typeof(TypeConverters.GeneralTypeConverter)),
        System.Serializable,
        System.ComponentModel.Description("XYZ point.")
    ]
    public class PointDoubleXYZ : ChartNode
    {
        #region DependencyProperties

        #region X
        /// <summary>Gets or sets X value. This is a dependency property.</summary>
        [
            System.ComponentModel.Description("Gets or sets X value. This is a dependency property.")
        ]
        public double X
        {
            // The getter reads the dependency property, not m_dX. The two stay equal because
            // XChanged copies every new effective value into the field.
            [System.Diagnostics.DebuggerStepThrough]
            get { return (double)GetValue(XProperty); }
            // SetValue goes through the property system, so XChanged runs only when the effective
            // value actually changes. SetValue also replaces any one-way binding on X, which the
            // SetCurrentValue calls in UpdateDPValues do not.
            [System.Diagnostics.DebuggerStepThrough]
            set { SetValue(XProperty, value); }
        }

        /// <summary>Identifies the X dependency property.</summary>
        public static readonly System.Windows.DependencyProperty XProperty = System.Windows.DependencyProperty.Register(
            "X",
            typeof(double),
            typeof(PointDoubleXYZ),
            new System.Windows.PropertyMetadata(0.0, new System.Windows.PropertyChangedCallback(XChanged)));
        #endregion

        #region Y
        /// <summary>Gets or sets Y value. This is a dependency property.</summary>
        [
            System.ComponentModel.Description("Gets or sets Y value. This is a dependency property.")
        ]
        public double Y
        {
            // Like X, the getter reads the property, and YChanged keeps m_dY equal to it.
            [System.Diagnostics.DebuggerStepThrough]
            get { return (double)GetValue(YProperty); }
            [System.Diagnostics.DebuggerStepThrough]
            set { SetValue(YProperty, value); }
        }

        /// <summary>Identifies the Y dependency property.</summary>
        public static readonly System.Windows.DependencyProperty YProperty = System.Windows.DependencyProperty.Register(
            "Y",
            typeof(double),
            typeof(PointDoubleXYZ),
            new System.Windows.PropertyMetadata(0.0, new System.Windows.PropertyChangedCallback(YChanged)));
        #endregion

        #region Z
        /// <summary>Gets or sets Z value. This is a dependency property.</summary>
        [
            System.ComponentModel.Description("Gets or sets Z value. This is a dependency property.")
        ]
        public double Z
        {
            // Like X, the getter reads the property, and ZChanged keeps m_dZ equal to it.
            [System.Diagnostics.DebuggerStepThrough]
            get { return (double)GetValue(ZProperty); }
            [System.Diagnostics.DebuggerStepThrough]
            set { SetValue(ZProperty, value); }
        }

        /// <summary>Identifies the Z dependency property.</summary>
        public static readonly System.Windows.DependencyProperty ZProperty = System.Windows.DependencyProperty.Register(
            "Z",
            typeof(double),
            typeof(PointDoubleXYZ),
            new System.Windows.PropertyMetadata(0.0, new System.Windows.PropertyChangedCallback(ZChanged)));
        #endregion
        #endregion

        /// <summary>
        /// Create new intance.
        /// </summary>
        /// <param name="x">X -value</param>
        /// <param name="y">Y-value</param>
        /// <param name="z">Z-value</param>
        public PointDoubleXYZ(double x, double y, double z) : this(null, x, y, z)
        {
        }

        /// <summary>
        /// Create new intance.
        /// </summary>
        /// <param name="owner">Parent</param>
        /// <param name="x">X -value</param>
        /// <param name="y">Y-value</param>
        /// <param name="z">Z-value</param>
        public PointDoubleXYZ(IChartNode owner, double x, double y, double z) : base(owner)
        {
            // The fields are written before the properties so that UpdateDPValues has the final
            // values to copy.
            m_dX = x;
            m_dY = y;
            m_dZ = z;
            // Each SetCurrentValue here raises the matching handler, which finds the field already
            // equal and returns. Construction therefore never requests a redraw.
            UpdateDPValues();
        }

        /// <summary>
        /// Create new intance
        /// </summary>
        public PointDoubleXYZ() : base()
        {
            // UpdateDPValues is not needed here, because zero fields already match the 0.0 default
            // of every property.
            m_dX = 0.0;
            m_dY = 0.0;
            m_dZ = 0.0;
        }

        #region Freezable members
        /// <summary>
        /// Freezable calls this to get a blank instance when it makes a copy. The instance comes
        /// from the parameterless constructor, so it starts at zero coordinates.
        /// </summary>
        protected override System.Windows.Freezable CreateInstanceCore()
        {
            return new PointDoubleXYZ();
        }
        #endregion

        #region IDisposable Members
        /// <summary>Releases all resources used by this PointXYZDouble.</summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        #endregion

        #region Set Values
        /// <summary>
        /// Set all values quickly in one go
        /// </summary>
        public void SetValues(double x, double y, double z)
        {
            // All three fields are written before any property is touched. The handlers then see
            // matching fields and return, so the only notification is the one that follows.
            // Example: SetValues(1, 2, 3) causes no InvalidateChart calls and exactly one
            // ChildPropertyChanged call.
            m_dX = x;
            m_dY = y;
            m_dZ = z;
            UpdateDPValues();
            // This is the single change report that SetValues produces, because the handlers
            // skipped their redraws.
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
        /// <summary>
        /// Runs when the effective value of X changes, whether the change comes from a binding,
        /// SetValue or SetCurrentValue.
        /// </summary>
        internal static void XChanged(
            System.Windows.DependencyObject d,
            System.Windows.DependencyPropertyChangedEventArgs e)
        {
            PointDoubleXYZ p = (PointDoubleXYZ)d;
            double newValue = (double)e.NewValue;

            // An equal field means the field was written before the property, which is what
            // UpdateDPValues does. Returning here avoids a second redraw. Example: SetValues(5, 0,
            // 0) sets m_dX to 5, then SetCurrentValue raises XChanged with 5; the values match, so
            // the handler stops.
            if (p.m_dX == newValue)
                return;

            p.m_dX = newValue;

            // Only a value that the field did not already hold reaches this line, such as one
            // coming from a binding.
            p.InvalidateChart(0);
        }

        /// <summary>
        /// Same pattern as XChanged, for Y and m_dY.
        /// </summary>
        internal static void YChanged(
            System.Windows.DependencyObject d,
            System.Windows.DependencyPropertyChangedEventArgs e)
        {
            PointDoubleXYZ p = (PointDoubleXYZ)d;
            double newValue = (double)e.NewValue;

            if (p.m_dY == newValue)
                return;

            p.m_dY = newValue;

            p.InvalidateChart(0);
        }

        /// <summary>
        /// Same pattern as XChanged, for Z and m_dZ.
        /// </summary>
        internal static void ZChanged(
            System.Windows.DependencyObject d,
            System.Windows.DependencyPropertyChangedEventArgs e)
        {
            PointDoubleXYZ p = (PointDoubleXYZ)d;
            double newValue = (double)e.NewValue;
            if (p.m_dZ == newValue)
                return;
            p.m_dZ = newValue;
            p.InvalidateChart(0);
        }
        #endregion

        #region Internals
        /// <summary>
        /// SetCurrentValue changes the effective value without replacing a binding or a local value
        /// that is already set on X, Y or Z.
        /// </summary>
        internal void UpdateDPValues()
        {
            this.SetCurrentValue(XProperty, m_dX);
            this.SetCurrentValue(YProperty, m_dY);
            this.SetCurrentValue(ZProperty, m_dZ);
        }

        /// <summary>
        /// Working copies of the coordinates. Any code that writes them must then call
        /// UpdateDPValues, or the properties keep their old values.
        /// </summary>
        internal double m_dX;
        internal double m_dY;
        internal double m_dZ;
        #endregion
    }
}

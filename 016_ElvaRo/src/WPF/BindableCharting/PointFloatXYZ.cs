/*
 * Holds a three-coordinate point as a bindable chart node. Its fields are floats, but its
 * dependency properties are doubles. Property changes reach the fields through the changed
 * handlers, narrowed to float, and each handler then requests a redraw. Code-side writes go into
 * the fields first and are widened back to double by UpdateDPValues. Because a widened float
 * compares equal to the field it came from, that push does not trigger a redraw.
 */
namespace ElvaRo.WPF.BindableCharting
{
    /// <summary>
    /// 3D point
    /// </summary>
    [
        System.ComponentModel.TypeConverter(typeof(TypeConverters.GeneralTypeConverter)),
        System.Serializable,
        System.ComponentModel.Description("3D point.")
    ]
    public class PointFloatXYZ : ChartNode
    {
        #region DependencyProperties

        #region X
        /// <summary>Gets or sets X value. This is a dependency property.</summary>
        [
            System.ComponentModel.Description("Gets or sets X value. This is a dependency property.")
        ]
        public double X
        {
            // The getter returns a double. After SetValues or a constructor it holds the widened
            // float, so 0.1f reads back as about 0.10000000149. A value set through the property
            // itself keeps full double precision, while m_fX holds only its float rounding.
            [System.Diagnostics.DebuggerStepThrough]
            get { return (double)GetValue(XProperty); }
            // A double written here is narrowed to float in the field by XChanged, but the
            // property keeps the exact double.
            [System.Diagnostics.DebuggerStepThrough]
            set { SetValue(XProperty, value); }
        }

        /// <summary>Identifies the X dependency property.</summary>
        public static readonly System.Windows.DependencyProperty XProperty = System.Windows.DependencyProperty.Register(
            "X",
            typeof(double),
            typeof(PointFloatXYZ),
            new System.Windows.PropertyMetadata(0.0, new System.Windows.PropertyChangedCallback(XChanged)));
        #endregion

        #region Y
        /// <summary>Gets or sets Y value. This is a dependency property.</summary>
        [
            System.ComponentModel.Description("Gets or sets Y value. This is a dependency property.")
        ]
        public double Y
        {
            // Y has the same double-property and float-field split as X.
            [System.Diagnostics.DebuggerStepThrough]
            get { return (double)GetValue(YProperty); }
            [System.Diagnostics.DebuggerStepThrough]
            set { SetValue(YProperty, value); }
        }

        /// <summary>Identifies the Y dependency property.</summary>
        public static readonly System.Windows.DependencyProperty YProperty = System.Windows.DependencyProperty.Register(
            "Y",
            typeof(double),
            typeof(PointFloatXYZ),
            new System.Windows.PropertyMetadata(0.0, new System.Windows.PropertyChangedCallback(YChanged)));
        #endregion

        #region Z
        /// <summary>Gets or sets Z value. This is a dependency property.</summary>
        [
            System.ComponentModel.Description("Gets or sets Z value. This is a dependency property.")
        ]
        public double Z
        {
            // Z has the same double-property and float-field split as X.
            [System.Diagnostics.DebuggerStepThrough]
            get { return (double)GetValue(ZProperty); }
            [System.Diagnostics.DebuggerStepThrough]
            set { SetValue(ZProperty, value); }
        }

        /// <summary>Identifies the Z dependency property.</summary>
        public static readonly System.Windows.DependencyProperty ZProperty = System.Windows.DependencyProperty.Register(
            "Z",
            typeof(double),
            typeof(PointFloatXYZ),
            new System.Windows.PropertyMetadata(0.0, new System.Windows.PropertyChangedCallback(ZChanged)));
        #endregion
        #endregion

        /// <summary>
        /// Create new intance.
        /// </summary>
        /// <param name="owner">Parent</param>
        /// <param name="x">X -value</param>
        /// <param name="y">Y-value</param>
        /// <param name="z">Z-value</param>
        public PointFloatXYZ(IChartNode owner, float x, float y, float z) : base(owner)
        {
            // The float arguments go into the fields first. UpdateDPValues then widens them into
            // the double properties.
            m_fX = x;
            m_fY = y;
            m_fZ = z;
            UpdateDPValues();
        }

        /// <summary>Create new intance</summary>
        /// <param name="x">X -value</param>
        /// <param name="y">Y-value</param>
        /// <param name="z">Z-value</param>
        public PointFloatXYZ(float x, float y, float z)
            : base(null)
        {
            // Same steps as the owner constructor, with the owner passed explicitly as null.
            m_fX = x;
            m_fY = y;
            m_fZ = z;
            UpdateDPValues();
        }

        /// <summary>
        /// Create new intance
        /// </summary>
        public PointFloatXYZ() : base()
        {
            // Zero fields widen to 0.0, which is each property's default, so no update is needed.
            m_fX = 0.0f;
            m_fY = 0.0f;
            m_fZ = 0.0f;
        }

        #region Freezable members
        /// <summary>
        /// Freezable uses this zero-valued instance as the starting point when it makes a copy.
        /// </summary>
        protected override System.Windows.Freezable CreateInstanceCore()
        {
            return new PointFloatXYZ();
        }
        #endregion

        #region IDisposable Members
        /// <summary>Releases all resources used by this <see cref="PointFloatXYZ">PointXYZFloat</see>.</summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        #endregion


        #region Set Values
        /// <summary>
        /// Set all values quickly in one go
        /// </summary>
        public void SetValues(float x, float y, float z)
        {
            // The fields change first, so the handlers triggered by UpdateDPValues find matching
            // values and skip their redraws.
            m_fX = x;
            m_fY = y;
            m_fZ = z;
            UpdateDPValues();
            // This is the single change report for the whole update.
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
            PointFloatXYZ p = (PointFloatXYZ)d;
		    double newValue = (double)e.NewValue;
		    // The float field widens to double for the comparison. A value pushed by
		    // UpdateDPValues is that same widened float, so it matches and the handler returns. A
		    // new double such as 0.1 does not equal the widened 0.1f, so execution continues to
		    // the next line.
		    if(p.m_fX == newValue)
			    return;
		    // Narrowing keeps only float precision in the field. A double beyond the float range
		    // becomes infinity.
		    p.m_fX = (float)newValue;
		    // Reached only when the incoming double differs from the field's widened value.
		    p.InvalidateChart(0);		    
        }

        /// <summary>
        /// Same narrowing pattern as XChanged, for Y and m_fY.
        /// </summary>
        internal static void YChanged(
            System.Windows.DependencyObject d,
            System.Windows.DependencyPropertyChangedEventArgs e)
        {
	        PointFloatXYZ p = (PointFloatXYZ)d;
	        double newValue = (double)e.NewValue;
	        if(p.m_fY == newValue) 
		        return;
	        p.m_fY = (float)newValue;
	        p.InvalidateChart(0);		    
        }

        /// <summary>
        /// Same narrowing pattern as XChanged, for Z and m_fZ.
        /// </summary>
        internal static void ZChanged(
            System.Windows.DependencyObject d,
            System.Windows.DependencyPropertyChangedEventArgs e)
        {
            PointFloatXYZ p = (PointFloatXYZ)d;
            double newValue = (double)e.NewValue;
            if (p.m_fZ == newValue)
                return;
            p.m_fZ = (float)newValue;
            p.InvalidateChart(0);
        }
        #endregion

        #region Internals
        internal void UpdateDPValues()
        {
            // The explicit double casts are required. The properties are registered as double, and
            // the property system rejects a boxed float.
            this.SetCurrentValue(XProperty, (double)m_fX);
            this.SetCurrentValue(YProperty, (double)m_fY);
            this.SetCurrentValue(ZProperty, (double)m_fZ);
        }

        /// <summary>
        /// These hold float precision only. Any code that writes them must then call
        /// UpdateDPValues, or the double properties keep their old values.
        /// </summary>
        internal float m_fX;
        internal float m_fY;
        internal float m_fZ;
        #endregion
    }
}

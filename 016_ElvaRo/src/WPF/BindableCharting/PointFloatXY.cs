/*
 * Holds a two-coordinate point of floats as a bindable chart node. Each coordinate is kept in a
 * float field and in a float dependency property. Changes made through a property reach its field
 * through XChanged or YChanged, which request a redraw. Code that writes the fields calls
 * UpdateDPValues to copy them into the properties, and the handlers' equality check then returns
 * early, so no extra redraw happens.
 */
namespace ElvaRo.WPF.BindableCharting
{
    /// <summary>
    /// XY point
    /// </summary>
    [
        System.ComponentModel.TypeConverter(typeof(TypeConverters.GeneralTypeConverter)),
        System.Serializable,
        System.ComponentModel.Description("XY point.")
    ]
    public class PointFloatXY : ChartNode
    {      
        #region DependencyProperties

        #region X
        /// <summary>Gets or sets X value. This is a dependency property.</summary>
        [
            System.ComponentModel.Description("Gets or sets X value. This is a dependency property.")
        ]
        public float X
        {
            // The unboxing cast to float works because the property is registered with
            // typeof(float) and a 0.0f default. A double default there would not match the
            // property type.
            [System.Diagnostics.DebuggerStepThrough]
            get { return (float)GetValue(XProperty); }
            // SetValue replaces any one-way binding on X, and it raises XChanged only when the
            // value actually differs.
            [System.Diagnostics.DebuggerStepThrough]
            set { SetValue(XProperty, value); }
        }

        /// <summary>Identifies the X dependency property.</summary>
        public static readonly System.Windows.DependencyProperty XProperty = System.Windows.DependencyProperty.Register(
            "X",
            typeof(float),
            typeof(PointFloatXY),
            new System.Windows.PropertyMetadata(0.0f, new System.Windows.PropertyChangedCallback(XChanged)));
        #endregion

        #region Y
        /// <summary>Gets or sets Y value. This is a dependency property.</summary>
        [
            System.ComponentModel.Description("Gets or sets Y value. This is a dependency property.")
        ]
        public float Y
        {
            // Y follows the same float storage as X.
            [System.Diagnostics.DebuggerStepThrough]
            get { return (float)GetValue(YProperty); }
            [System.Diagnostics.DebuggerStepThrough]
            set { SetValue(YProperty, value); }
        }

        /// <summary>Identifies the Y dependency property.</summary>
        public static readonly System.Windows.DependencyProperty YProperty = System.Windows.DependencyProperty.Register(
            "Y",
            typeof(float),
            typeof(PointFloatXY),
            new System.Windows.PropertyMetadata(0.0f, new System.Windows.PropertyChangedCallback(YChanged)));
        #endregion

        #endregion

        /// <summary>
        /// Create new intance.
        /// </summary>
        /// <param name="owner">Parent</param>
        /// <param name="x">X -value</param>
        /// <param name="y">Y-value</param>
        public PointFloatXY(IChartNode owner, float x, float y) : base(owner)
        {
            // The fields are set first so that UpdateDPValues copies the final values. The
            // handlers it triggers then match the fields and return without redrawing.
            m_fX = x;
            m_fY = y;
            UpdateDPValues();
        }

        /// <summary>
        /// Create new intance
        /// </summary>
        public PointFloatXY() : base()
        {
            // Zero fields match the 0.0f defaults, so the properties need no update here.
            m_fX = 0.0f;
            m_fY = 0.0f;
        }

        /// <summary>
        /// Create new intance
        /// </summary>
        /// <param name="x">X -value</param>
        /// <param name="y">Y-value</param>
        public PointFloatXY(float x, float y) : base()
        {
            // Same steps as the owner constructor, but through base() with no owner argument.
            m_fX = x;
            m_fY = y;
            UpdateDPValues();
        }

        #region Freezable members
        /// <summary>
        /// Freezable uses this blank, zero-valued instance as the starting point when it makes a
        /// copy.
        /// </summary>
        protected override System.Windows.Freezable CreateInstanceCore()
        {
            return new PointFloatXY();
        }
        #endregion

        #region IDisposable Members
        /// <summary>
        /// Releases all resources used by this <see cref="PointFloatXY">PointXYFloat</see>.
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
        public void SetValues(float x, float y)
        {
            // Both fields change before the properties do, so the handlers skip their redraws. The
            // single ChildPropertyChanged call below is the only notification.
            m_fX = x;
            m_fY = y;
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
            PointFloatXY p = (PointFloatXY)d;
            float newValue = (float)e.NewValue;
            // Both sides are float, so a value pushed from m_fX by UpdateDPValues always compares
            // equal and the handler stops here.
            if (p.m_fX == newValue)
                return;
            p.m_fX = newValue;
            // Reached only for values coming from outside the fields, such as a binding or the X
            // setter.
            p.InvalidateChart(0);
        }

        /// <summary>
        /// Same pattern as XChanged, for Y and m_fY.
        /// </summary>
        internal static void YChanged(
            System.Windows.DependencyObject d,
            System.Windows.DependencyPropertyChangedEventArgs e)
        {
            PointFloatXY p = (PointFloatXY)d;
            float newValue = (float)e.NewValue;
            if (p.m_fY == newValue)
                return;
            p.m_fY = newValue;
            p.InvalidateChart(0);
        }
        #endregion

        #region Internals
        /// <summary>
        /// The float fields are boxed as float, which matches the type the properties were
        /// registered with.
        /// </summary>
        internal void UpdateDPValues()
        {
            this.SetCurrentValue(XProperty, m_fX);
            this.SetCurrentValue(YProperty, m_fY);
        }

        /// <summary>
        /// These must be changed only together with UpdateDPValues, or the properties keep their
        /// old values.
        /// </summary>
        internal float m_fX;
        internal float m_fY;
        #endregion
    }
}

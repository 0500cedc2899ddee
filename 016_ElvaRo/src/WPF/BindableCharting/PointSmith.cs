namespace ElvaRo.WPF.BindableCharting
{

    /// <summary>
    /// Smith point, has real and imaginary parts where point is considered RealValue + i*ImgValue
    /// </summary>
    [
        System.ComponentModel.TypeConverter(typeof(TypeConverters.GeneralTypeConverter)),
        System.Serializable,
        System.ComponentModel.Description("Smith point.")
    ]
    public class PointSmith : PointRound, IPointSmith
    {
        internal bool m_bNormalized = false; // Is this a normalized point?
        internal bool m_bDefaultState = false; // This is a special state for points that are in default state, because most parts of library really expect double values as previously
        #region DependencyProperties
        #region RealValue
        /// <summary>Gets or sets  RealValue components. This is a dependency property.</summary>
        [
            System.ComponentModel.Description("Gets or sets  RealValue components. This is a dependency property.")
        ]
        public double RealValue
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return (double)GetValue(RealValueProperty); }
            [System.Diagnostics.DebuggerStepThrough]
            set { SetValue(RealValueProperty, value); }
        }

        /// <summary>Identifies the RealValue dependency property.</summary>
        public static readonly System.Windows.DependencyProperty RealValueProperty = System.Windows.DependencyProperty.Register(
            "RealValue",
            typeof(double),
            typeof(PointSmith),
            new System.Windows.PropertyMetadata(0.0, new System.Windows.PropertyChangedCallback(RealValueChanged)));
        #endregion

        #region ImgValue
        /// <summary>Gets or sets imaginary compoent. This is a dependency property.</summary>
        [
            System.ComponentModel.Description("Gets or sets imaginary compoent. This is a dependency property.")
        ]
        public double ImgValue
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return (double)GetValue(ImgValueProperty); }
            [System.Diagnostics.DebuggerStepThrough]
            set { SetValue(ImgValueProperty, value); }
        }

        /// <summary>Identifies the ImgValue dependency property.</summary>
        public static readonly System.Windows.DependencyProperty ImgValueProperty = System.Windows.DependencyProperty.Register(
            "ImgValue",
            typeof(double),
            typeof(PointSmith),
            new System.Windows.PropertyMetadata(0.0, new System.Windows.PropertyChangedCallback(ImgValueChanged)));
        #endregion
        #endregion

        #region Construction & destruction
        /// <summary>
        /// Only this constructor leaves m_bDefaultState true. The value constructors,
        /// SetValuesQuiet, m_Real and m_Img all clear it.
        /// </summary>
        public PointSmith()
        {
            m_bDefaultState = true;
        }


        /// <summary>
        /// Constructor with 0 + 0*i values
        /// </summary>
        public PointSmith(IChartNode Owner = null) : this(0, 0, false, Owner)
        {
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="src">Source point</param>
        public PointSmith(IPointSmith src)
            : this(src.RealValue, src.ImgValue, false, null)
        {

        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="src">Source point</param>
        public PointSmith(PointSmith src)
            : this(src.m_X, src.m_Y, src.m_bNormalized, src.m_owner as IChartNode)
        {
        }

        /// <summary>
        /// Constructor with realValue + ImgValue*i complex value expression
        /// </summary>
        /// <param name="Real">Real value</param>
        /// <param name="Img">Imaginary value</param>
        /// <param name="Owner">Parent chart node</param>
        public PointSmith(double Real, double Img, IChartNode Owner = null) : this(Real, Img, false, Owner)
        {
        }


        /// <summary>
        /// Some kind of really special (and needed for smith chart) constructor with normalized
        /// value flag and realValue + ImgValue*i complex value expression
        /// </summary>
        /// <param name="Real">Real value</param>
        /// <param name="Img">Imaginary value</param>
        /// <param name="Normalized">Normalized state flag</param>
        /// <param name="Owner">Parent chart node</param>
        /// 
        internal PointSmith(double Real, double Img, bool Normalized, IChartNode Owner = null) : base(Real, Img, Owner)
        {
            // Every value constructor ends here. The PointSmith copy constructor passes the
            // source's normalized flag and owner on. The IPointSmith copy constructor always
            // starts unnormalized and without an owner.
            m_bNormalized = Normalized;
            m_bDefaultState = false;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #endregion

        #region Freezable members
        /// <summary>
        /// Uses the parameterless constructor, so a blank clone starts in the default state.
        /// </summary>
        protected override System.Windows.Freezable CreateInstanceCore()
        {
            return new PointSmith();
        }
        #endregion

        /// <inheritdoc />        
        public override void SetValues(double RealValue, double ImgValue)
        {
            // Same update as SetValuesQuiet, followed by one ChildPropertyChanged notification.
            SetValuesQuiet(RealValue, ImgValue);
            ChildPropertyChanged(this, this, 0, "");
        }

        /// <inheritdoc />        
        internal void SetValuesQuiet(double RealValue, double ImgValue)
        {
            // Fields are set before UpdateDPValues, so the RealValue and ImgValue callbacks return
            // early and skip InvalidateChart. No ChildPropertyChanged is raised here.
            m_bDefaultState = false;
            m_Y = ImgValue;
            m_X = RealValue;
            UpdateDPValues();
        }

        #region ToString
        /// <inheritdoc />
        public override string ToString()
        {
            // Real part, then imaginary part, separated by ';' and formatted with the current
            // culture. For example, 1.5 and -2 give "1.5;-2", or "1,5;-2" where comma is the
            // decimal separator.
            return m_X.ToString() + ";" + m_Y.ToString();
        }
        #endregion
        #region ToString with format

        /// <inheritdoc />
        public string ToString(string Format)
        {
            // The same format applies to both parts. For example, "F2" with 1.5 and -2 gives
            // "1.50;-2.00".
            return m_X.ToString(Format) + ";" + m_Y.ToString(Format);
        }
        #endregion

        /// <summary>
        /// Gets and sets imaginary part of the value
        /// </summary>
        internal double m_Img
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return m_Y; }
            [System.Diagnostics.DebuggerStepThrough]
            set
            {
                // Writing either part through this accessor counts as leaving the default state.
                m_Y = value;
                m_bDefaultState = false;
            }
        }

        /// <summary>
        /// Gets and sets real part of the value
        /// </summary>
        internal double m_Real
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return m_X; }
            [System.Diagnostics.DebuggerStepThrough]
            set
            {
                m_X = value;
                m_bDefaultState = false;
            }
        }

        /// <summary>
        /// Normalizes this point, do nothing if this is already normalized
        /// </summary>
        /// <param name="RefValue">Normalization reference value</param>        
        internal void Normalize(double RefValue)
        {
            // The flag makes repeated calls harmless. With RefValue 50, 50 + 25i becomes 1 + 0.5i.
            // Double division by zero does not throw, so a RefValue of 0 yields infinity or NaN.
            if (!m_bNormalized)
            {
                m_X /= RefValue;
                m_Y /= RefValue;
                m_bNormalized = true;
            }
        }

        /// <summary>
        /// Returns a normalized version of this point
        /// </summary>
        /// <param name="RefValue">Normalization reference value</param>
        /// <returns>Normalized point</returns>
        internal PointSmith Normalized(double RefValue)
        {
            // The copy keeps the source's normalized flag, so an already normalized point comes
            // back unchanged. The original is never modified.
            PointSmith res = new PointSmith(this);
            res.Normalize(RefValue);
            return res;
        }

        /// <summary>
        /// Performs unnormalizing for this point, does nothing if this is not normalized.
        /// </summary>
        /// <param name="RefValue">Unormalizing reference value</param>
        internal void UnNormalize(double RefValue)
        {
            // Inverse of Normalize. With RefValue 50, 1 + 0.5i becomes 50 + 25i again.
            if (m_bNormalized)
            {
                m_X *= RefValue;
                m_Y *= RefValue;
                m_bNormalized = false;
            }
        }

        #region Dependency property changed handlers
        internal static void RealValueChanged(
            System.Windows.DependencyObject d,
            System.Windows.DependencyPropertyChangedEventArgs e)
        {
            PointSmith p = (PointSmith)d;
            double newValue = (double)e.NewValue;

            // Skips the redraw when m_X already holds the value, as after SetValuesQuiet. NaN
            // never equals itself, so it always redraws.
            if (p.m_X == newValue)
                return;

            p.m_X = newValue;

            p.InvalidateChart(0);
        }

        internal static void ImgValueChanged(
            System.Windows.DependencyObject d,
            System.Windows.DependencyPropertyChangedEventArgs e)
        {
            PointSmith p = (PointSmith)d;
            double newValue = (double)e.NewValue;
            if (p.m_Y == newValue)
                return;
            p.m_Y = newValue;
            p.InvalidateChart(0);
        }
        #endregion

        #region Internals
        /// <summary>
        /// Publishes m_X and m_Y as RealValue and ImgValue. SetCurrentValue keeps any binding on
        /// those properties in place.
        /// </summary>
        internal override void UpdateDPValues()
        {
            this.SetCurrentValue(RealValueProperty, m_X);
            this.SetCurrentValue(ImgValueProperty, m_Y);
        }
        #endregion
    }
}

using System;
using System.Windows;
using static StringTable;
using System.ComponentModel;

namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// Smith point
    /// </summary>
    [Serializable]
    [Description("Smith point.")]
    public class PointSmith : PointRound, IPointSmith
    {
    #region Private Fields

        /// <summary>
        /// Flag to represent if chart is normalized
        /// </summary>
        internal bool m_bNormalized;

        /// <summary>
        /// Flag to represent if point is default position
        /// </summary>
        internal bool m_bDefaultState;
    #endregion

    #region Public Methods

        /// <summary>
        /// Default constructor to create pont for Smith chart, should use bigger radius than usual, while points are constrained inside bubble boundaries
        /// </summary>
        public PointSmith()
        {
            // Only the parameterless constructor starts in the default state, and Freezable clones
            // use it too. Every other constructor clears the flag.
            m_bDefaultState = true;
        }

        /// <summary>
        /// Creates new Smith point
        /// </summary>
        /// <param name="Owner">Parent element reference</param>
        public PointSmith(IChartNode Owner = null)
            : this(0.0, 0.0, false, Owner)
        {
        }

        /// <summary>
        /// Creates new instance of PointRealImg by coping passed object content.
        /// </summary>
        /// <param name="src">Smith point to coppy from</param>
        public PointSmith(IPointSmith  src)
            : this(src.RealValue, src.ImgValue)
        {
        }

        /// <summary>
        /// Copy consructor
        /// </summary>
        /// <param name="src">Source Smith point to copy</param>
        public PointSmith(PointSmith src)
        : this(src.m_X , src.m_Y, src.m_bNormalized, (object)src.OwnerNode as IChartNode)
        {
        }

        /// <summary>
        /// Constructor with values
        /// </summary>
        /// <param name="Real">Real value</param>
        /// <param name="Img">Imaginary value</param>
        /// <param name="Owner">Parent element reference</param>
        public PointSmith(double Real, double Img, IChartNode Owner = null)
         : this(Real, Img, false, Owner)
        {
        }

        /// <summary>
        /// Owner constructor
        /// </summary>
        internal PointSmith( double Real, double Img, bool Normalized, IChartNode Owner = null)
       : base(Real, Img, Owner)
        {
            // The copy constructor passes the source flag here, so a copy of a normalized point is
            // not divided again by Normalize.
            m_bNormalized = Normalized;
            m_bDefaultState = false;
        }

        protected override void Dispose(bool disposing)
        {
          base.Dispose(disposing);
        }

        /// <summary>
        /// Set values for SmithPoint
        /// </summary>
        /// <param name="RealValue">Real value</param>
        /// <param name="ImgValue">Imaginary value </param>
        public override void SetValues(double RealValue, double ImgValue)
        {
            // SetValuesInternal updates the fields and the properties without notifying. This
            // overload adds the single change notification to the parent.
            SetValuesInternal(RealValue, ImgValue);
            NotifyChange(this, this, 0u, "");
        }
       /// <summary>
       /// Set values for SmithPoint
       /// </summary>
       /// <param name="RealValue">Real value</param>
       /// <param name="ImgValue">Imaginary value </param>
        internal void SetValuesInternal(double RealValue, double ImgValue)
        {
            m_bDefaultState = false;
            m_Y = ImgValue;
            m_X = RealValue;

            // The fields are written first, so the RealValue and ImgValue callbacks raised from
            // here find equal values and return without a second notification.
            UpdatePropertyValues();
        }

        /// <summary>
        /// Returns string represenation of current object
        /// </summary>
        public override string ToString()
        {
            // double.ToString() uses the current culture, so the decimal separator follows the
            // thread's culture.
            return this.m_X.ToString() + Lookup(32291) + this.m_Y.ToString();
        }

        /// <summary>
        /// Returns formatted string represenation of current object
        /// </summary>
        public string ToString(string Format)
        {
            return this.m_X.ToString(Format) + Lookup(32344) + this.m_Y.ToString(Format);
        }
    #endregion

    #region Internal Properties

        /// <summary>
        /// Imaginary component
        /// </summary>
        internal double ImgComponent
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return m_Y;
            }
            [System.Diagnostics.DebuggerStepThrough]
            set 
            {
                // Writes the field only. ImgValue keeps its old value and no change is raised
                // until UpdatePropertyValues or a notifying call runs.
                m_Y = value;
                m_bDefaultState = false;
            }
        }

        /// <summary>
        /// Real component
        /// </summary>
        internal double RealComponent
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return m_X;
            }
            [System.Diagnostics.DebuggerStepThrough]
            set 
            {
                // As with ImgComponent, this writes the field only, with no property update or
                // notification.
                m_X = value;
                m_bDefaultState = false;
            }
        }
    #endregion

    #region Internal Methods

        /// <summary>
        /// Normalize current object based on normalizaton factor which is radius of chart
        /// </summary>
        internal void Normalize(double Normalize_Factor)
        {
          
            // The flag stops a second call from dividing again. With factor 200, (100, 50) becomes
            // (0.5, 0.25). A factor of 0 yields infinities or NaN. The RealValue and ImgValue
            // properties are not updated here.
            if (!m_bNormalized)
            {
                m_X = m_X / Normalize_Factor;
                m_Y = m_Y / Normalize_Factor;

                m_bNormalized = true;
            }

        }

        /// <summary>
        /// Normalize current object
        /// </summary>
        /// <param name="Normalize_Factor">Factor to normalize object </param>
        /// <returns>Normalized instance object</returns>
        internal PointSmith GetNormalized(double Normalize_Factor)
        {
            // Works on a copy, so this point and its normalized flag stay unchanged. The copy
            // keeps the same owner.
            var point = new PointSmith(this);

            point.Normalize(Normalize_Factor);

            return point;
        }

        /// <summary>
        /// Denormalize current object based on normalizaton factor which is radius of chart
        /// </summary>
        /// <param name="factor">radius of polar chart</param>
        internal void Denormalize(double factor)
        {
            // Reverses Normalize only while the flag is set. With factor 200, (0.5, 0.25) becomes
            // (100, 50) again.
            if (m_bNormalized)
            {
                this.m_X *= factor;
                this.m_Y *= factor;

                m_bNormalized = false;
            }
        }

    #endregion
    /// <summary>
    /// Change callback for RealValue
    /// </summary>
    internal static void OnRealValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      PointSmith smithPoint = (PointSmith)d;
      double real = (double)e.NewValue;
      // Equal values return early, which stops UpdatePropertyValues from causing a second
      // notification. NaN never compares equal, so a NaN value always notifies.
      if (!(smithPoint.m_X != real))
            return;
      smithPoint.m_X = real;
            smithPoint.OnNodeChanged(0U, (object)null);
    }

    /// <summary>
    /// Change callback for ImgValue
    /// </summary>
    internal static void OnImgValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      PointSmith smithPoint = (PointSmith)d;
      double num = (double)e.NewValue;
      if (!(smithPoint.m_Y != num))
            return;
      smithPoint.m_Y = num;
            smithPoint.OnNodeChanged(0U, (object)null);
    }

    /// <summary>
    /// Set current values as property values (must be overriden in derived clasess)
    /// </summary>
    internal override void UpdatePropertyValues()
        {


            // SetCurrentValue changes the effective value without replacing a binding or local
            // value set on the property.
            SetCurrentValue(RealValueProperty, this.m_X);
            SetCurrentValue(ImgValueProperty, this.m_Y);

           
        }


    #region Dependency Properties

    /// <summary>
    /// The registered names come from the string table. The 0.0 defaults match the fields of a new
    /// point.
    /// </summary>
    public static readonly DependencyProperty RealValueProperty = DependencyProperty.Register(Lookup(32398), typeof(double),   typeof(PointSmith), new PropertyMetadata((object) 0.0, new PropertyChangedCallback(PointSmith.OnRealValueChanged)));
    public static readonly DependencyProperty ImgValueProperty  = DependencyProperty.Register(Lookup(32506), typeof (double), typeof (PointSmith), new PropertyMetadata((object) 0.0, new PropertyChangedCallback(PointSmith.OnImgValueChanged)));

    /// <summary>
    /// Imaginary component
    /// </summary>
    [Description("Gets or sets imaginary compoent. This is a dependency property.")]
    public double ImgValue
    {
      get
            {
                return (double)GetValue(ImgValueProperty);
            }
            set
            {
                SetValue(ImgValueProperty, value);
            }
        }

        /// <summary>
        /// Real component
        /// </summary>
        [Description("Gets or sets  RealValue components. This is a dependency property.")]
      public double RealValue
      {
          get
            {
                return (double)GetValue(RealValueProperty);
            }
            set
            {
                
                SetValue(RealValueProperty, value);
            }
        }
    #endregion
        /// <summary>
        /// A clone starts with m_bDefaultState true, and the property callbacks that copy the
        /// values do not clear it.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new PointSmith();
        }
    }
}

using System;

using static StringTable;
using System.ComponentModel;
using System.Windows;

namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// UnitCircle coordinate point
    /// </summary>
    [Serializable]
    [Description("UnitCircle coordinate point.")]
    public class PointUnitCircle : PointRound, IPointUnitCircle
    {


        #region Public Methods

        /// <summary>
        /// Constructor to create pont for unit circlechart
        /// </summary>
        public PointUnitCircle()
        {
        }
        /// <summary>
        /// Constructor to create pont for unit circlechart
        /// </summary>
        /// <param name="owner">Parent element reference</param>
        public PointUnitCircle(IChartNode owner = null)
            : this(0,0, owner)
        {
        }

    /// <summary>
    /// Constructor to create pont for unit circlechart
    /// </summary>
    /// <param name="X">X value</param>
    /// <param name="Y">Y value</param>
    /// <param name="owner">Parent element reference</param>
    public PointUnitCircle(double X,double Y, IChartNode owner = null)
    : base(X,Y,owner)
        {
        }

    /// <summary>
    /// Created new unitcircle from PointFloat
    /// </summary>
    /// <param name="point">Point to create unit circle from</param>
    internal PointUnitCircle(PointFloat point)
        :this(point.X,point.Y)
        {
        }



    protected override void Dispose(bool disposing)
        {
          base.Dispose(disposing);
        }

    /// <summary>
    /// Set values for XY pair
    /// </summary>
    /// <param name="X">X value</param>
    /// <param name="Y">Y value</param>
    public override void SetValues(double X, double Y)
    {
      // Fields come before UpdatePropertyValues, so the X and Y callbacks see equal values and
      // return. That leaves NotifyChange as the only notification.
      this.m_Y = Y;
      this.m_X = X;
      this.UpdatePropertyValues();
      this.NotifyChange((IChartNode) this, (IChartNode) this, 0U, (object) null);
    }

        /// <summary>
        /// Set values for XY pair
        /// </summary>
        public void SetValues(PointUnitCircle src)
        {
      // Copies only the coordinates of src. Its owner is not taken over.
      this.m_Y = src.m_Y;
      this.m_X = src.m_X;
            UpdatePropertyValues();
      this.NotifyChange((IChartNode) this, (IChartNode) this, 0U, (object) null);
    }

        /// <summary>
        /// Copies data from another point object
        /// </summary>
        /// <param name="src"></param>
        internal void CopyFrom(PointUnitCircle src)
        {
      // Same copy as SetValues(PointUnitCircle), but without notifying the parent.
      this.m_Y = src.m_Y;
      this.m_X = src.m_X;
            UpdatePropertyValues();
        }

        /// <summary>
        /// Returns string represenation of current object
        /// </summary>
        public override string ToString()
        {
            return m_X.ToString() + Lookup(32499) + m_Y.ToString();
        }

        /// <summary>
        /// Returns formatted string represenation of current object
        /// </summary>
    public string ToString(string format)
    {
      return this.m_X.ToString(format) + Lookup(32501) + this.m_Y.ToString(format);
    }
    #endregion

    #region Internal Methods

        /// <summary>
        /// Retunrs point value as device dependent (FLoat) version
        /// </summary>
        /// <returns>PointFloat version of current object</returns>
    internal ElvaRo.RenderingDefinitions.PointFloat ToPointFloat()
    {
      // Reads the X and Y properties, not the fields. The float cast keeps about 7 significant
      // digits, so 0.123456789 becomes 0.12345679.
      return new ElvaRo.RenderingDefinitions.PointFloat((float) this.X, (float) this.Y);
    }
    #endregion

    #region Change callbacks
    /// <summary>
    /// Change callback for X
    /// </summary>
    internal static void OnXChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      PointUnitCircle pointUnitCircle = (PointUnitCircle) d;
      double num = (double) e.NewValue;
      // Equal values return early, so the echo from UpdatePropertyValues raises no second
      // notification. NaN never compares equal and always notifies.
      if (!(pointUnitCircle.m_X != num))
            return;
      pointUnitCircle.m_X = num;
      pointUnitCircle.OnNodeChanged(0U, (object) null);
    }

    /// <summary>
    /// Change callback for Y
    /// </summary>
    internal static void OnYChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      PointUnitCircle pointUnitCircle = (PointUnitCircle) d;
      double num = (double) e.NewValue;
      if (!(pointUnitCircle.m_Y != num))
            return;
      pointUnitCircle.m_Y = num;
      pointUnitCircle.OnNodeChanged(0U, (object) null);
    }

    /// <summary>
    /// Set current values as property values (must be overriden in derived clasess)
    /// </summary>
    internal override void UpdatePropertyValues()
      {
      // SetCurrentValue leaves any binding on X or Y in place.
      SetCurrentValue(XProperty,m_X);
      SetCurrentValue(YProperty,m_Y);
      }
      #endregion

    #region Public properties

    #region Dependency Properties
    public static readonly DependencyProperty XProperty = DependencyProperty.Register(Lookup(32458), typeof(double),   typeof(PointUnitCircle), new PropertyMetadata((object) 0.0, new PropertyChangedCallback(PointUnitCircle.OnXChanged)));
    public static readonly DependencyProperty YProperty = DependencyProperty.Register(Lookup(32479), typeof(double),   typeof(PointUnitCircle), new PropertyMetadata((object) 0.0, new PropertyChangedCallback(PointUnitCircle.OnYChanged)));

    /// <summary>
    /// Y value
    /// </summary>
    [Description("Gets or sets Y value. This is a dependency property.")]
    public double Y
    {
      get
            {
                return (double)GetValue(YProperty);
            }
            set 
            {
                SetValue(YProperty,value);
            }   
        }

      /// <summary>
      /// X  value
      /// </summary>
      [Description("Gets or sets X value. This is a dependency property.")]
      public double X
      {
          get
            {
                return (double)GetValue(XProperty);
            }
            set 
            {
                SetValue(XProperty,value);
            }   
        }
        #endregion

        #endregion
        /// <summary>
        /// Clones start at (0, 0). The Freezable copy then sets X and Y through the callbacks
        /// above.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new PointUnitCircle();
        }
    }
}

using System;
using System.ComponentModel;
using System.Windows;
using System.Resources;
using ElvaRo.WPF.Charting.TypeConverters;

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// 3D point.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("3D point.")]
    public class PointFloatXYZ : ChartNode
    {
        #region Public properties

        /// <summary>
        /// Gets or sets X value.
        /// This is a dependency property.
        /// </summary>
        [DefaultValue(0.0)]
        [Description("Gets or sets X value. This is a dependency property.")]
        public double X
        {
            // The public X is double, but the stored m_fX is float.
            get 
            { 
                return (double)GetValue(XProperty); 
            }
            set 
            {
                SetValue(XProperty, value); 
            }
        }

        /// <summary>
        /// Dependency property for <see cref="X"/> property.
        /// </summary>
        public static readonly DependencyProperty XProperty =
            DependencyProperty.Register(
                "X"
                , typeof(double)
                , typeof(PointFloatXYZ)
                , new PropertyMetadata(0.0, new PropertyChangedCallback(onXChanged))
                );

        /// <summary>
        /// Invoked when <see cref="X"/> property is changed.
        /// </summary>
        static void onXChanged(DependencyObject sender, DependencyPropertyChangedEventArgs pArgs)
        {
            PointFloatXYZ point = (PointFloatXYZ)sender;

            double newValue = (double)pArgs.NewValue;
            // The float field is widened to double for this test. A value pushed back from the
            // field always compares equal. A value finer than float precision, such as 0.1, never
            // equals its stored float, so setting it again still notifies.
            if (point.m_fX == newValue)
                return;

            // The value is narrowed to float here, so the field can differ from the property.
            // Setting X = 0.1 stores about 0.100000001 in m_fX while X keeps 0.1.
            point.m_fX = (float)newValue;
            point.SetProperty(0);
        }

        /// <summary>
        /// Float storage for X. Reading through the property may give a more precise value than
        /// this field.
        /// </summary>
        internal float m_fX;

        /// <summary>
        /// Gets or sets Y value.
        /// This is a dependency property.
        /// </summary>
        [DefaultValue(0.0)]
        [Description("Gets or sets Y value. This is a dependency property.")]
        public double Y
        {
            get 
            { 
                return (double)GetValue(YProperty); 
            }
            set 
            { 
                SetValue(YProperty, value); 
            }
        }

        /// <summary>
        /// Dependency property for <see cref="Y"/> property.
        /// </summary>
        public static readonly DependencyProperty YProperty =
            DependencyProperty.Register(
                "Y"
                , typeof(double)
                , typeof(PointFloatXYZ)
                , new PropertyMetadata(0.0, new PropertyChangedCallback(onYChanged))
                );

        /// <summary>
        /// Invoked when <see cref="Y"/> property is changed.
        /// </summary>
        static void onYChanged(DependencyObject sender, DependencyPropertyChangedEventArgs pArgs)
        {
            PointFloatXYZ point = (PointFloatXYZ)sender;

            double newValue = (double)pArgs.NewValue;
            if (point.m_fY == newValue)
                return;

            point.m_fY = (float)newValue;
            point.SetProperty(0);
        }

        internal float m_fY;

        /// <summary>
        /// Gets or sets Z value.
        /// This is a dependency property.
        /// </summary>
        [DefaultValue(0.0)]
        [Description("Gets or sets Z value. This is a dependency property.")]
        public double Z
        {
            get 
            { 
                return (double)GetValue(ZProperty); 
            }
            set 
            {
                SetValue(ZProperty, value); 
            }
        }

        /// <summary>
        /// Dependency property for <see cref="Z"/> property.
        /// </summary>
        public static readonly DependencyProperty ZProperty =
            DependencyProperty.Register(
                "Z"
                , typeof(double)
                , typeof(PointFloatXYZ)
                , new PropertyMetadata(0.0, new PropertyChangedCallback(onZChanged))
                );

        /// <summary>
        /// Invoked when <see cref="Z"/> property is changed.
        /// </summary>
        static void onZChanged(DependencyObject sender, DependencyPropertyChangedEventArgs pArgs)
        {
            PointFloatXYZ point = (PointFloatXYZ)sender;

            double newValue = (double)pArgs.NewValue;
            if (point.m_fZ == newValue)
                return;

            point.m_fZ = (float)newValue;
            point.SetProperty(0);
        }

        internal float m_fZ;
        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner">Owner object</param>
        /// <param name="x">X value</param>
        /// <param name="y">Y value</param>
        /// <param name="z">Z value</param>
        public PointFloatXYZ(IChartNode owner, float x, float y, float z)
            : base(owner)
        {
            // Fields are set first so the callbacks find equal values and raise no change during
            // construction.
            m_fX = x;
            m_fY = y;
            m_fZ = z;

            updatePropertyValues();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="x">X value</param>
        /// <param name="y">Y value</param>
        /// <param name="z">Z value</param>
        public PointFloatXYZ(float x, float y, float z)
            : base(null)
        {
            // This is the same as the owner overload, but with a null owner.
            m_fX = x;
            m_fY = y;
            m_fZ = z;

            updatePropertyValues();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public PointFloatXYZ()
        {
            // Zero fields match the 0.0 defaults, so no property push is needed.
            m_fX = 0;
            m_fY = 0;
            m_fZ = 0;
        }

        ///<summary>
        ///Clean up any resources being used.
        ///</summary>
        ///<param name="disposing">
        ///Whether to dispose managed resources or not
        ///</param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Sets point values.
        /// </summary>
        /// <param name="x">X value</param>
        /// <param name="y">Y value</param>
        /// <param name="z">Z value</param>
        public void SetValues(float x, float y, float z)
        {
            // All three fields are set before any property is pushed.
            m_fX = x;
            m_fY = y;
            m_fZ = z;

            updatePropertyValues();

            // One notification covers the whole update.
            OnPropertyChanged(this, this, 0, "");
        }

        /// <summary>
        /// Gets a string representing the properties' values of this class.
        /// </summary>
        public override string ToString()
        {
            string strRetVal = "";
            return strRetVal;
        }
        #endregion

        #region Internal methods

        /// <summary>
        /// Updates dependency property values from the stored values.
        /// </summary>
        internal void updatePropertyValues()
        {
            // Widening float to double is exact, so each callback finds its field equal and stays
            // silent.
            SetCurrentValue(XProperty, (double)m_fX);
            SetCurrentValue(YProperty, (double)m_fY);
            SetCurrentValue(ZProperty, (double)m_fZ);
        }
        #endregion

        #region Freezable implementation

        /// <summary>
        /// Creates an instance.
        /// </summary>
        /// <returns>Freezable used</returns>
        protected override Freezable CreateInstanceCore()
        {
            // This must return PointFloatXYZ so that Freezable copies keep the type.
            return new PointFloatXYZ();
        }
        #endregion
    }
}

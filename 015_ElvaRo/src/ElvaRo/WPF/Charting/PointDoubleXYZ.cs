using System;
using System.ComponentModel;
using System.Windows;
using System.Resources;
using ElvaRo.WPF.Charting.TypeConverters;

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// XYZ point.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("XYZ point.")]
    public class PointDoubleXYZ : ChartNode
    {
        #region Public properties

        /// <summary>
        /// Gets or sets X value.
        /// This is a dependency property.
        /// </summary>
        [DefaultValue(0)]
        [Description("Gets or sets X value. This is a dependency property.")]
        public double X
        {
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
                , typeof(PointDoubleXYZ)
                , new PropertyMetadata(0.0, new PropertyChangedCallback(onXChanged))
                );

        /// <summary>
        /// Invoked when <see cref="X"/> property is changed.
        /// </summary>
        static void onXChanged(DependencyObject sender, DependencyPropertyChangedEventArgs pArgs)
        {
            // The callback is registered only on PointDoubleXYZ, so the sender is always a
            // PointDoubleXYZ.
            PointDoubleXYZ point = (PointDoubleXYZ)sender;

            double newValue = (double)pArgs.NewValue;
            // If the value equals the stored field, it was pushed from that field by
            // updatePropertyValues. Returning here stops SetValues and the constructors from
            // raising one notification per axis.
            if (point.m_dX == newValue)
                return;

            // The field is written before onChanged, so handlers that read m_dX see the new value.
            point.m_dX = newValue;
            point.SetProperty(0);
        }

        /// <summary>
        /// This is the backing copy of X that internal code reads without calling GetValue. The
        /// callback and updatePropertyValues keep it equal to the property.
        /// </summary>
        internal double m_dX;

        /// <summary>
        /// Gets or sets Y value.
        /// This is a dependency property.
        /// </summary>
        [DefaultValue(0)]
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
                , typeof(PointDoubleXYZ)
                , new PropertyMetadata(0.0, new PropertyChangedCallback(onYChanged))
                );

        /// <summary>
        /// Invoked when <see cref="Y"/> property is changed.
        /// </summary>
        static void onYChanged(DependencyObject sender, DependencyPropertyChangedEventArgs pArgs)
        {
            PointDoubleXYZ point = (PointDoubleXYZ)sender;

            double newValue = (double)pArgs.NewValue;
            if (point.m_dY == newValue)
                return;

            point.m_dY = newValue;
            point.SetProperty(0);
        }

        internal double m_dY;

        /// <summary>
        /// Gets or sets Z value.
        /// This is a dependency property.
        /// </summary>
        [DefaultValue(0)]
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
                , typeof(PointDoubleXYZ)
                , new PropertyMetadata(0.0, new PropertyChangedCallback(onZChanged))
                );

        /// <summary>
        /// Invoked when <see cref="Z"/> property is changed.
        /// </summary>
        static void onZChanged(DependencyObject sender, DependencyPropertyChangedEventArgs pArgs)
        {
            PointDoubleXYZ point = (PointDoubleXYZ)sender;

            double newValue = (double)pArgs.NewValue;
            if (point.m_dZ == newValue)
                return;

            point.m_dZ = newValue;
            point.SetProperty(0);
        }

        internal double m_dZ;
        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="x">X value</param>
        /// <param name="y">Y value</param>
        /// <param name="z">Z value</param>
        public PointDoubleXYZ(double x, double y, double z)
            : this((IChartNode)null, x, y, z)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner">Owner object</param>
        /// <param name="x">X value</param>
        /// <param name="y">Y value</param>
        /// <param name="z">Z value</param>
        public PointDoubleXYZ(IChartNode owner, double x, double y, double z)
            : base(owner)
        {
            // Fields are set before the properties are pushed. The callbacks then find equal
            // values and return, so construction raises no change notification.
            m_dX = x;
            m_dY = y;
            m_dZ = z;

            updatePropertyValues();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public PointDoubleXYZ()
        {
            // Zero fields already match the 0.0 metadata defaults, so no property push is needed.
            m_dX = 0;
            m_dY = 0;
            m_dZ = 0;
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
        public void SetValues(double x, double y, double z)
        {
            // All three fields are written before any property is pushed, so no callback sees a
            // half-updated point.
            m_dX = x;
            m_dY = y;
            m_dZ = z;

            updatePropertyValues();

            // This is the single notification for the whole update. The property callbacks stayed
            // silent because the fields already held the new values.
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
            // SetCurrentValue changes the value without replacing a binding, so bound X, Y and Z
            // keep their bindings.
            SetCurrentValue(XProperty, m_dX);
            SetCurrentValue(YProperty, m_dY);
            SetCurrentValue(ZProperty, m_dZ);
        }
        #endregion

        #region Freezable implementation

        /// <summary>
        /// Creates an instance.
        /// </summary>
        /// <returns>Freezable used</returns>
        protected override Freezable CreateInstanceCore()
        {
            // This must return this concrete type so that Freezable copies stay PointDoubleXYZ.
            return new PointDoubleXYZ();
        }
        #endregion
    }
}

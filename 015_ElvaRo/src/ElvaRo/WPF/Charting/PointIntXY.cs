using System;
using System.ComponentModel;
using System.Windows;
using System.Resources;
using ElvaRo.WPF.Charting.TypeConverters;

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// XY point, integer.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("XY point, integer.")]
    public class PointIntXY : ChartNode
    {
        #region Public properties

        /// <summary>
        /// Gets or sets X value.
        /// This is a dependency property.
        /// </summary>
        [DefaultValue(0)]
        [Description("Gets or sets X value. This is a dependency property.")]
        public int X
        {
            get 
            { 
                return (int)GetValue(XProperty); 
            }
            set 
            {
                // onXChanged copies the value to m_iX and notifies the owner.
                SetValue(XProperty, value); 
            }
        }

        /// <summary>
        /// Dependency property for <see cref="X"/> property.
        /// </summary>
        public static readonly DependencyProperty XProperty =
            DependencyProperty.Register(
                "X"
                , typeof(int)
                , typeof(PointIntXY)
                , new PropertyMetadata(0, new PropertyChangedCallback(onXChanged))
                );

        /// <summary>
        /// Invoked when <see cref="X"/> property is changed.
        /// </summary>
        static void onXChanged(DependencyObject sender, DependencyPropertyChangedEventArgs pArgs)
        {
            PointIntXY point = (PointIntXY)sender;

            int newValue = (int)pArgs.NewValue;
            // Integers compare exactly, so a value pushed back from m_iX always returns here
            // without notifying.
            if (point.m_iX == newValue)
                return;

            point.m_iX = newValue;
            point.SetProperty(0);
        }

        /// <summary>
        /// This mirrors X for internal readers and is kept equal to the property.
        /// </summary>
        internal int m_iX;

        /// <summary>
        /// Gets or sets Y value.
        /// This is a dependency property.
        /// </summary>
        [DefaultValue(0)]
        [Description("Gets or sets Y value. This is a dependency property.")]
        public int Y
        {
            get 
            { 
                return (int)GetValue(YProperty); 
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
                , typeof(int)
                , typeof(PointIntXY)
                , new PropertyMetadata(0, new PropertyChangedCallback(onYChanged))
                );

        /// <summary>
        /// Invoked when <see cref="Y"/> property is changed.
        /// </summary>
        static void onYChanged(DependencyObject sender, DependencyPropertyChangedEventArgs pArgs)
        {
            PointIntXY point = (PointIntXY)sender;

            int newValue = (int)pArgs.NewValue;
            if (point.m_iY == newValue)
                return;

            point.m_iY = newValue;
            point.SetProperty(0);
        }

        internal int m_iY;
        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner">Owner object</param>
        /// <param name="x">X value</param>
        /// <param name="y">Y value</param>
        public PointIntXY(IChartNode owner, int x, int y)
            : base(owner)
        {
            // Fields first, then properties, so the callbacks raise no change during construction.
            m_iX = x;
            m_iY = y;

            updatePropertyValues();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public PointIntXY()
        {
            // Zero matches the metadata default of 0, so the properties need no push.
            m_iX = 0;
            m_iY = 0;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="x">X value</param>
        /// <param name="y">Y value</param>
        public PointIntXY(int x, int y)
        {
            // This is the same as the owner overload, but without passing an owner.
            m_iX = x;
            m_iY = y;

            updatePropertyValues();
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
        public void SetValues(int x, int y)
        {
            // Both fields are written before either property is pushed.
            m_iX = x;
            m_iY = y;

            updatePropertyValues();

            // A single change event covers both coordinates.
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
            // SetCurrentValue keeps any binding on X or Y.
            SetCurrentValue(XProperty, m_iX);
            SetCurrentValue(YProperty, m_iY);
        }
        #endregion

        #region Freezable implementation

        /// <summary>
        /// Creates an instance.
        /// </summary>
        /// <returns>Freezable used</returns>
        protected override Freezable CreateInstanceCore()
        {
            // This must create a PointIntXY so that Freezable copies keep the type.
            return new PointIntXY();
        }
        #endregion
    }
}

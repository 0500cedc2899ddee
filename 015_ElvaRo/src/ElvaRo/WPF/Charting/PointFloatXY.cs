using System;
using System.ComponentModel;
using System.Windows;
using System.Resources;
using ElvaRo.WPF.Charting.TypeConverters;

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// XY point.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("XY point.")]
    public class PointFloatXY : ChartNode
    {
        #region Public properties

        /// <summary>
        /// Gets or sets X value.
        /// This is a dependency property.
        /// </summary>
        [DefaultValue(0)]
        [Description("Gets or sets X value. This is a dependency property.")]
        public float X
        {
            get 
            { 
                return (float)GetValue(XProperty); 
            }
            set 
            {
                // Setting goes through the dependency property. onXChanged then copies the value
                // to m_fX and notifies.
                SetValue(XProperty, value); 
            }
        }

        /// <summary>
        /// Dependency property for <see cref="X"/> property.
        /// </summary>
        public static readonly DependencyProperty XProperty =
            DependencyProperty.Register(
                "X"
                , typeof(float)
                , typeof(PointFloatXY)
                , new PropertyMetadata(0.0f, new PropertyChangedCallback(onXChanged))
                );

        /// <summary>
        /// Invoked when <see cref="X"/> property is changed.
        /// </summary>
        static void onXChanged(DependencyObject sender, DependencyPropertyChangedEventArgs pArgs)
        {
            PointFloatXY point = (PointFloatXY)sender;

            float newValue = (float)pArgs.NewValue;
            // An equal field means the value came from updatePropertyValues. Skipping avoids a
            // second notification on top of the one SetValues raises.
            if (point.m_fX == newValue)
                return;

            point.m_fX = newValue;
            point.SetProperty(0);
        }

        /// <summary>
        /// This mirrors X for internal readers and must stay equal to the property.
        /// </summary>
        internal float m_fX;

        /// <summary>
        /// Gets or sets Y value.
        /// This is a dependency property.
        /// </summary>
        [DefaultValue(0)]
        [Description("Gets or sets Y value. This is a dependency property.")]
        public float Y
        {
            get 
            { 
                return (float)GetValue(YProperty); 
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
                , typeof(float)
                , typeof(PointFloatXY)
                , new PropertyMetadata(0.0f, new PropertyChangedCallback(onYChanged))
                );

        /// <summary>
        /// Invoked when <see cref="Y"/> property is changed.
        /// </summary>
        static void onYChanged(DependencyObject sender, DependencyPropertyChangedEventArgs pArgs)
        {
            PointFloatXY point = (PointFloatXY)sender;

            float newValue = (float)pArgs.NewValue;
            if (point.m_fY == newValue)
                return;

            point.m_fY = newValue;
            point.SetProperty(0);
        }

        internal float m_fY;
        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner">Owner object</param>
        /// <param name="x">X value</param>
        /// <param name="y">Y value</param>
        public PointFloatXY(IChartNode owner, float x, float y)
            : base(owner)
        {
            // Fields come first so the callbacks triggered by updatePropertyValues return early
            // and raise no change.
            m_fX = x;
            m_fY = y;

            updatePropertyValues();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public PointFloatXY()
        {
            // Zero fields equal the 0.0f defaults, so the properties need no push.
            m_fX = 0;
            m_fY = 0;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="x">X value</param>
        /// <param name="y">Y value</param>
        public PointFloatXY(float x, float y)
        {
            // This is the same as the owner overload, but without passing an owner.
            m_fX = x;
            m_fY = y;

            updatePropertyValues();
        }

        ///<summary>
        ///            Clean up any resources being used.
        ///</summary>
        ///<param name="disposing">
        ///            Whether to dispose managed resources or not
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
        public void SetValues(float x, float y)
        {
            // Both fields are written before either property is pushed.
            m_fX = x;
            m_fY = y;

            updatePropertyValues();

            // One change event covers both axes.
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
            // SetCurrentValue leaves any binding on X or Y in place.
            SetCurrentValue(XProperty, m_fX);
            SetCurrentValue(YProperty, m_fY);
        }
        #endregion

        #region Freezable implementation

        /// <summary>
        /// Creates an instance.
        /// </summary>
        /// <returns>Freezable used</returns>
        protected override Freezable CreateInstanceCore()
        {
            // This must create a PointFloatXY so that Freezable copies keep the type.
            return new PointFloatXY();
        }
        #endregion
    }
}

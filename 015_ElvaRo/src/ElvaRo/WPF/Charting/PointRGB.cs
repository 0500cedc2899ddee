using System;
using System.ComponentModel;
using System.Windows;
using System.Resources;
using ElvaRo.WPF.Charting.TypeConverters;

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// RGB point.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("RGB point.")]
    public class PointRGB : ChartNode
    {
        #region Public properties

        /// <summary>
        /// Gets or sets R value.
        /// This is a dependency property.
        /// </summary>
        [DefaultValue(0.0)]
        [Description("Gets or sets R value. This is a dependency property.")]
        public double R
        {
            get 
            { 
                return (double)GetValue(RProperty); 
            }
            set 
            {
                // onRChanged copies the value to m_dR and notifies the owner.
                SetValue(RProperty, value); 
            }
        }

        /// <summary>
        /// Dependency property for <see cref="R"/> property.
        /// </summary>
        public static readonly DependencyProperty RProperty =
            DependencyProperty.Register(
                "R"
                , typeof(double)
                , typeof(PointRGB)
                , new PropertyMetadata(0.0, new PropertyChangedCallback(onRChanged))
                );

        /// <summary>
        /// Invoked when <see cref="R"/> property is changed.
        /// </summary>
        static void onRChanged(DependencyObject sender, DependencyPropertyChangedEventArgs pArgs)
        {
            PointRGB point = (PointRGB)sender;

            double newValue = (double)pArgs.NewValue;
            // An equal field means the value came from updatePropertyValues. Returning keeps
            // SetValues and the constructors from notifying once per channel.
            if (point.m_dR == newValue)
                return;

            // Any double is accepted. No clamping to a colour range is done here.
            point.m_dR = newValue;
            point.SetProperty(0);
        }

        /// <summary>
        /// This mirrors R for internal readers and must stay equal to the property.
        /// </summary>
        internal double m_dR;

        /// <summary>
        /// Gets or sets G value.
        /// This is a dependency property.
        /// </summary>
        [DefaultValue(0.0)]
        [Description("Gets or sets G value. This is a dependency property.")]
        public double G
        {
            get 
            { 
                return (double)GetValue(GProperty); 
            }
            set 
            { 
                SetValue(GProperty, value); 
            }
        }

        /// <summary>
        /// Dependency property for <see cref="G"/> property.
        /// </summary>
        public static readonly DependencyProperty GProperty =
            DependencyProperty.Register(
                "G"
                , typeof(double)
                , typeof(PointRGB)
                , new PropertyMetadata(0.0, new PropertyChangedCallback(onGChanged))
                );

        /// <summary>
        /// Invoked when <see cref="G"/> property is changed.
        /// </summary>
        static void onGChanged(DependencyObject sender, DependencyPropertyChangedEventArgs pArgs)
        {
            PointRGB point = (PointRGB)sender;

            double newValue = (double)pArgs.NewValue;
            if (point.m_dG == newValue)
                return;

            point.m_dG = newValue;
            point.SetProperty(0);
        }

        internal double m_dG;

        /// <summary>
        /// Gets or sets B value.
        /// This is a dependency property.
        /// </summary>
        [DefaultValue(0.0)]
        [Description("Gets or sets B value. This is a dependency property.")]
        public double B
        {
            get 
            { 
                return (double)GetValue(BProperty); 
            }
            set 
            {
                SetValue(BProperty, value); 
            }
        }

        /// <summary>
        /// Dependency property for <see cref="B"/> property.
        /// </summary>
        public static readonly DependencyProperty BProperty =
            DependencyProperty.Register(
                "B"
                , typeof(double)
                , typeof(PointRGB)
                , new PropertyMetadata(0.0, new PropertyChangedCallback(onBChanged))
                );

        /// <summary>
        /// Invoked when <see cref="B"/> property is changed.
        /// </summary>
        static void onBChanged(DependencyObject sender, DependencyPropertyChangedEventArgs pArgs)
        {
            PointRGB point = (PointRGB)sender;

            double newValue = (double)pArgs.NewValue;
            if (point.m_dB == newValue)
                return;

            point.m_dB = newValue;
            point.SetProperty(0);
        }

        internal double m_dB;
        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner">Owner object</param>
        /// <param name="r">R value</param>
        /// <param name="g">G value</param>
        /// <param name="b">B value</param>
        public PointRGB(IChartNode owner, double r, double g, double b)
            : base(owner)
        {
            // Fields are set before the properties are pushed, so the callbacks return early and
            // construction raises no change.
            m_dR = r;
            m_dG = g;
            m_dB = b;

            updatePropertyValues();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="r">R value</param>
        /// <param name="g">G value</param>
        /// <param name="b">B value</param>
        public PointRGB(double r, double g, double b)
            : base(null)
        {
            // This is the same as the owner overload, but with a null owner.
            m_dR = r;
            m_dG = g;
            m_dB = b;

            updatePropertyValues();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public PointRGB()
        {
            // Zero fields match the 0.0 defaults, so no property push is needed.
            m_dR = 0;
            m_dG = 0;
            m_dB = 0;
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
        /// <param name="r">R value</param>
        /// <param name="g">G value</param>
        /// <param name="b">B value</param>
        public void SetValues(double r, double g, double b)
        {
            // All three channels are written before any property is pushed, so no callback sees a
            // mixed colour.
            m_dR = r;
            m_dG = g;
            m_dB = b;

            updatePropertyValues();

            // One notification covers the whole colour.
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
            // SetCurrentValue keeps any binding on R, G or B in place.
            SetCurrentValue(RProperty, m_dR);
            SetCurrentValue(GProperty, m_dG);
            SetCurrentValue(BProperty, m_dB);
        }
        #endregion

        #region Freezable implementation

        /// <summary>
        /// Creates an instance.
        /// </summary>
        /// <returns>Freezable used</returns>
        protected override Freezable CreateInstanceCore()
        {
            // This must create a PointRGB so that Freezable copies keep the type.
            return new PointRGB();
        }
        #endregion
    }
}

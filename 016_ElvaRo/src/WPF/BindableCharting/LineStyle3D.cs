/*
 * LineStyle3D carries the same width, pattern, pattern scale, anti-aliasing and color dependency
 * properties as LineStyle, plus LineOptimization. Each property is mirrored into an m_ field by a
 * change callback that returns early on an equal value and otherwise calls InvalidateChart(48u).
 * Width has no coercion here. At construction only Color is pushed from its field into the
 * property, since the other registered defaults equal the field initializers. SetColor keeps the
 * WPF color, its ColorRD and its int together, and OnDeserialized rebuilds the non-serialized
 * ones. An implicit conversion copies the shared fields into a new LineStyle.
 */
using System;
using System.Windows;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.BindableCharting.TypeConverters;
using System.ComponentModel;
using System.Windows.Media;


using System.Runtime.Serialization;
using ElvaRo.Common.InternalExtensions;

namespace ElvaRo.WPF.BindableCharting
{ 

    /// <summary>
    /// Line drawing parameters.
    /// </summary>
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Line drawing parameters.")]
    [Serializable]
    public class LineStyle3D:ChartNode
    {
        /// <summary>
        /// Mirror of AntiAliasing; its initializer equals the registered default, None.
        /// </summary>
        internal LineAntialias m_enumAntiAliasing = LineAntialias.None;
        public LineStyle3D()
            :
    this(null)
        {
        }
        #region variables
        /// <summary>
        /// The defaults 1.0, Solid and 1 match the Width, Pattern and PatternScale property
        /// defaults, so fields and properties start equal without being pushed.
        /// </summary>
        internal double m_dWidth = 1.0d;
        internal LinePattern m_enumPattern = LinePattern.Solid;
        internal int m_iPatternScale = 1;
        
        /// <summary>
        /// LineStyle has no counterpart to this field, so the implicit conversion leaves it behind.
        /// </summary>
        internal LineOptimization m_enumLineOptimization = LineOptimization.Normal;
        internal Color m_colorUI;
        [NonSerialized]
        internal ColorRD m_color = DefaultColors.SeriesForBlackBackground[0].ToColorRD();
        /// <summary>
        /// Starts from the same default color as m_color; the constructor's SetColor then sets it
        /// again from the ColorRD.
        /// </summary>
        [NonSerialized]
        internal int m_colorInt = DefaultColors.SeriesForBlackBackground[0].ToArgb();
        /// <summary>
        /// Not serialized and backed by no dependency property; OnDeserialized resets it to
        /// Rounded.
        /// </summary>
        [NonSerialized]
        internal LineJointMitering m_enumJointMitering = LineJointMitering.Rounded;
        #endregion

        #region Namespace
        public LineStyle3D(IChartNode owner)
            : base(owner)
        {
            // Fills m_colorUI from the default ColorRD first, so the value SetCurrentValue pushes
            // into ColorProperty already matches the mirror and any callback returns early.
            SetColor(m_color.ToPlatColor());
            SetCurrentValue(ColorProperty, m_colorUI);
        }
        #endregion


        #region Deserialization custom

        [OnDeserialized]
        internal void OnDeserialized(StreamingContext context)
        {
            // Rebuilds the ColorRD and its int from the serialized m_colorUI, the same result
            // SetColor gives.
            m_color = m_colorUI.ToColorRD();
            m_colorInt = m_color.Color;
            m_enumJointMitering = LineJointMitering.Rounded;
        }

        #endregion


        #region Cloning
        private void SetColor(Color color)
        {
            this.m_colorUI = color;
            this.m_color = m_colorUI.ToColorRD();
            this.m_colorInt = m_color.Color;
        }

        /// <summary>
        /// Builds a new LineStyle from this style's mirror fields. m_colorInt is derived from the
        /// copied ColorRD rather than copied, and LineOptimization has nowhere to go.
        /// </summary>
        public static implicit operator LineStyle(LineStyle3D s)
        {
            var ls = new LineStyle();
            ChartTools.SetColorRD(ref ls.m_color, s.m_color, ref ls.m_colorUI);
            ls.m_colorInt = ls.m_color.Color;
            ls.m_enumAntiAliasing = s.m_enumAntiAliasing;
            ls.m_enumJointMitering = s.m_enumJointMitering;
            ls.m_enumPattern = s.m_enumPattern;
            ls.m_dWidth = s.m_dWidth;
            ls.m_iPatternScale = s.m_iPatternScale;
            return ls;
        }


        #endregion

        #region dispose
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #endregion

        public override string ToString()
        {
            return "";
        }

        #region bindable properties

        #region Width

        /// <summary>
        /// Registered without coercion or validation, unlike LineStyle.Width, so values below 1,
        /// including 0 and negatives, reach WidthChanged unchanged.
        /// </summary>
        public static readonly DependencyProperty WidthProperty = DependencyProperty.Register("Width", typeof(double), typeof(LineStyle3D), new PropertyMetadata(1.0d, new PropertyChangedCallback(WidthChanged)));

        /// <summary>
        /// Gets and sets width of line. This is a dependency property.
        /// </summary>
        [Description("Gets and sets width of line. This is a dependency property.")]
        public double Width
        {
            get { return (double)base.GetValue(WidthProperty); }
            set { base.SetValue(WidthProperty, value); }
        }

        internal static void WidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var style = ((LineStyle3D)d);
            var newWidth = ((double)e.NewValue);
            if (style.m_dWidth == newWidth)
                return;

            // Passing through float rounds the stored width: 0.1 is kept as about 0.10000000149,
            // so the mirror can differ slightly from the Width property.
            style.m_dWidth = (float)newWidth;
            style.InvalidateChart(48u);
        }
        #endregion

        #region LineOptimization
        

        /// <summary>
        /// The default Normal equals the m_enumLineOptimization initializer.
        /// </summary>
        public static readonly DependencyProperty LineOptimizationProperty = DependencyProperty.Register("LineOptimization", typeof(LineOptimization), typeof(LineStyle3D), new PropertyMetadata(LineOptimization.Normal, new PropertyChangedCallback(LineOptimizationChanged)));

        /// <summary>
        /// Gets and sets line rendering optimization. This is a dependency property.
        /// </summary>
        [Description("Gets and sets line rendering optimization. This is a dependency property.")]
        public LineOptimization LineOptimization
        {
            get { return (LineOptimization)base.GetValue(LineOptimizationProperty); }
            set { base.SetValue(LineOptimizationProperty, value); }
        }

        internal static void LineOptimizationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var style = ((LineStyle3D)d);
            var newLineOptimization = ((LineOptimization)e.NewValue);
            if (style.m_enumLineOptimization == newLineOptimization)
                return;

            style.m_enumLineOptimization = newLineOptimization;
            style.InvalidateChart(48u);
        }
        #endregion

        #region Pattern

        public static readonly DependencyProperty PatternProperty = DependencyProperty.Register("Pattern", typeof(LinePattern), typeof(LineStyle3D), new PropertyMetadata(LinePattern.Solid, new PropertyChangedCallback(PatternChanged)));

        /// <summary>
        /// Gets and sets pattern of line. This is a dependency property.
        /// </summary>
        [Description("Gets and sets pattern of line. This is a dependency property.")]
        public LinePattern Pattern
        {
            get { return (LinePattern)base.GetValue(PatternProperty); }
            set { base.SetValue(PatternProperty, value); }
        }

        internal static void PatternChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var style = ((LineStyle3D)d);
            var newPattern = ((LinePattern)e.NewValue);
            if (style.m_enumPattern == newPattern)
                return;

            style.m_enumPattern = newPattern;
            style.InvalidateChart(48u);
        }
        #endregion

        #region PatternScale
        /// <summary>
        /// The validate callback rejects non-int values and values below 1, which WPF reports as an
        /// ArgumentException on set; coercion only sees values that passed.
        /// </summary>
        public static readonly DependencyProperty PatternScaleProperty = RegisterDependencyProperty<int, LineStyle3D>("PatternScale", 1, new PropertyChangedCallback(PatternScaleChanged), new CoerceValueDelegate(CoercePatternScale), new ValidateValueCallback(ValidatePatternScale));

        /// <summary>
        /// Gets and sets pattern scale. This is a dependency property.
        /// </summary>
        [Description("Gets and sets pattern scale. This is a dependency property.")]
        public int PatternScale
        {
            get { return (int)base.GetValue(PatternScaleProperty); }
            set { base.SetValue(PatternScaleProperty, value); }
        }

        internal static void PatternScaleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var style = ((LineStyle3D)d);
            var newPatternScale = ((int)e.NewValue);
            if (style.m_iPatternScale == newPatternScale)
                return;

            style.m_iPatternScale = newPatternScale;
            style.InvalidateChart(48u);
        }

        private static bool ValidatePatternScale(object scaleValue)
        {
            if (scaleValue is int)
            {
                int value = (int)scaleValue;
                // 1 passes and 0 fails.
                return (1 <= value);
            }
            return false;
        }


        /// <summary>
        /// Floor of 1 with no upper bound: -3 becomes 1 and 7 stays 7.
        /// </summary>
        internal static object CoercePatternScale(DependencyObject d,
            object value)
        {
            var style = (LineStyle3D)d;
            int newValue = (int)value;
            if (newValue < 1)
                newValue = 1;
            return newValue;
        }

        #region AntiAliasing
        /// <summary>
        /// Gets and sets anti-aliased-line. This is a dependency property.
        /// </summary>
        [Description("Gets and sets anti-aliased line. This is a dependency property.")]
        public LineAntialias AntiAliasing
        {
            get { return (LineAntialias)base.GetValue(AntiAliasingProperty); }
            set { base.SetValue(AntiAliasingProperty, value); }
        }

        public static readonly DependencyProperty AntiAliasingProperty = DependencyProperty.Register("AntiAliasing", typeof(LineAntialias), typeof(LineStyle3D), new PropertyMetadata(LineAntialias.None, new PropertyChangedCallback(AntiAliasingChanged)));

        internal static void AntiAliasingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var style = ((LineStyle3D)d);
            var newAntiAliasing = ((LineAntialias)e.NewValue);
            if (style.m_enumAntiAliasing == newAntiAliasing)
                return;

            style.m_enumAntiAliasing = newAntiAliasing;
            // No width coercion follows here, unlike in LineStyle, since WidthProperty has none.
            style.InvalidateChart(48u);
        }
        #endregion

        #region Color
        /// <summary>
        /// Gets and sets line color. This is a dependency property.
        /// </summary>
        [Description("Gets and sets line color. This is a dependency property.")]
        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { base.SetValue(ColorProperty, value); }
        }
        /// <summary>
        /// The default comes from the same series color as the m_color and m_colorInt initializers.
        /// </summary>
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Color), typeof(LineStyle3D), new PropertyMetadata(DefaultColors.SeriesForBlackBackground[0], new PropertyChangedCallback(ColorChanged)));

        internal static void ColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var style = ((LineStyle3D)d);
            var newColor = ((Color)e.NewValue);
            // The check is against m_colorUI, the WPF form; SetColor then refreshes all three
            // color fields.
            if (style.m_colorUI == newColor)
                return;

            style.SetColor(newColor);
            style.InvalidateChart(48u);
        }
        #endregion

        #endregion
        /// <summary>
        /// Creates a new instance used when cloning this LineStyle3D.
        /// </summary>
        /// <returns></returns>
        protected override Freezable CreateInstanceCore()
        {
            // Freezable cloning creates the target object through this override before values are
            // copied into it.
            return (new LineStyle3D());
        }

        protected override void ClonePrivates(Freezable sourceFreezable)
        {
            base.ClonePrivates(sourceFreezable);
            // Copies every mirror, including LineOptimization, so the clone's fields match the
            // source instead of its own constructor defaults.
            var source = (LineStyle3D)sourceFreezable;
            m_color = source.m_color;
            m_enumAntiAliasing = source.m_enumAntiAliasing;
            m_enumJointMitering = source.m_enumJointMitering;
            m_enumLineOptimization = source.m_enumLineOptimization;
            m_enumPattern = source.m_enumPattern;
            m_dWidth = source.m_dWidth;
            m_iPatternScale = source.m_iPatternScale;
        }

        

        #endregion
    }
}

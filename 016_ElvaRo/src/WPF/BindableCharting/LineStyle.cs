/*
 * LineStyle holds a line's width, pattern, pattern scale, anti-aliasing and color as WPF
 * dependency properties, and keeps an m_ field mirror of each. Every change callback compares the
 * new value with its mirror and returns early when they match; otherwise it updates the mirror and
 * calls InvalidateChart(48u). Color is kept in three forms, the WPF Color, a ColorRD and its int,
 * and SetColor keeps them together. The constructor and Clone write the mirrors first and then
 * push them into the properties through UpdateBindablePropertys. After deserialization, the
 * non-serialized color forms and the joint mitering are rebuilt.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using ElvaRo.WPF.BindableCharting.TypeConverters;
using System.Windows;
using System.Windows.Media;
using ElvaRo.RenderingDefinitions;
using ElvaRo.Common.InternalExtensions;



namespace ElvaRo.WPF.BindableCharting
{
    /// <summary>
    /// Line drawing parameters.
    /// </summary>
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Line drawing parameters.")]
    [Serializable]
	public class LineStyle : ChartNode, IComparable 
	{
        #region variables
        internal LineAntialias m_enumAntiAliasing  = LineAntialias.None;
        /// <summary>
        /// m_colorUI is serialized, while m_color and m_colorInt are marked NonSerialized and get
        /// rebuilt from it in OnDeserialized.
        /// </summary>
        internal Color m_colorUI;
        [NonSerialized]
        internal int m_colorInt;
        /// <summary>
        /// Not serialized and backed by no dependency property; OnDeserialized resets it to
        /// Rounded.
        /// </summary>
        [NonSerialized]
        internal LineJointMitering m_enumJointMitering = LineJointMitering.Rounded;
        #endregion

        #region bindable properties

        #region Width
        /// <summary>
        /// Gets and sets width of line. This is a dependency property.
        /// </summary>
        [Description("Gets and sets width of line. This is a dependency property.")]
        public double Width
        {
            get { return (double)base.GetValue(WidthProperty); }
            set { base.SetValue(WidthProperty, value); }
        }

        /// <summary>
        /// Width goes through CoerceWidth, so values below 1 become 1 before WidthChanged sees
        /// them.
        /// </summary>
        public static readonly DependencyProperty WidthProperty = RegisterDependencyProperty<double, LineStyle>("Width", 1.0, new PropertyChangedCallback(WidthChanged), new CoerceValueDelegate(CoerceWidth), null);
        internal double m_dWidth = 1.0d;

        internal static void WidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var style = ((LineStyle)d);
            var newWidth = ((double)e.NewValue);
            // The early return stops a value that already matches the mirror, such as one pushed
            // back by UpdateBindablePropertys, from invalidating the chart again.
            if (style.m_dWidth == newWidth)
                return;

            style.m_dWidth = newWidth;
            style.InvalidateChart(48u);
        }
        #endregion

        #region Pattern

        /// <summary>
        /// Gets and sets pattern of line. This is a dependency property.
        /// </summary>
        [Description("Gets and sets pattern of line. This is a dependency property.")]
        public LinePattern Pattern
        {
            get { return (LinePattern)base.GetValue(PatternProperty); }
            set { base.SetValue(PatternProperty, value); }
        }

        public static readonly DependencyProperty PatternProperty = DependencyProperty.Register("Pattern", typeof(LinePattern), typeof(LineStyle), new PropertyMetadata(LinePattern.Solid, new PropertyChangedCallback(PatternChanged)));
        internal LinePattern m_enumPattern = LinePattern.Solid;

        internal static void PatternChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var style = ((LineStyle)d);
            var newPattern = ((LinePattern)e.NewValue);
            if (style.m_enumPattern == newPattern)
                return;

            style.m_enumPattern = newPattern;
            style.InvalidateChart(48u);
        }
        #endregion

        #region PatternScale
        /// <summary>
        /// Gets and sets pattern scale. This is a dependency property.
        /// </summary>
        [Description("Gets and sets pattern scale. This is a dependency property.")]
        public int PatternScale
        {
            get { return (int)base.GetValue(PatternScaleProperty); }
            set { base.SetValue(PatternScaleProperty, value); }
        }

        /// <summary>
        /// ValidatePatternScale runs before coercion, so a value below 1 fails validation and WPF
        /// throws ArgumentException on set.
        /// </summary>
        public static readonly DependencyProperty PatternScaleProperty = RegisterDependencyProperty<int, LineStyle>("PatternScale", 1, new PropertyChangedCallback(PatternScaleChanged), new CoerceValueDelegate(CoercePatternScale), new ValidateValueCallback(ValidatePatternScale));
        internal int m_iPatternScale = 1;

        internal static void PatternScaleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var style = ((LineStyle)d);
            var newPatternScale = ((int)e.NewValue);
            if (style.m_iPatternScale == newPatternScale)
                return;

            style.m_iPatternScale = newPatternScale;
            style.InvalidateChart(48u);
        }

        private static bool ValidatePatternScale(object scaleValue)
        {
            // Non-int boxed values fail, as do 0 and negatives: 1 passes, 0 does not.
            if (scaleValue is int)
            {
                int value = (int)scaleValue;
                return (1 <= value);
            }
            return false;
        }
        #endregion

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

        public static readonly DependencyProperty AntiAliasingProperty = DependencyProperty.Register("AntiAliasing", typeof(LineAntialias), typeof(LineStyle), new PropertyMetadata(LineAntialias.None, new PropertyChangedCallback(AntiAliasingChanged)));

        internal static void AntiAliasingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var style = ((LineStyle)d);
            var newAntiAliasing = ((LineAntialias)e.NewValue);
            if (style.m_enumAntiAliasing == newAntiAliasing)
                return;

            style.m_enumAntiAliasing = newAntiAliasing;
            // Re-applies CoerceWidth to the current Width after the anti-aliasing mirror has
            // changed.
            style.CoerceValue(LineStyle.WidthProperty);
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
        /// The default is the first color of DefaultColors.SeriesForBlackBackground, the same
        /// source as the m_color initializer, so property and mirror start from one color.
        /// </summary>
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Color), typeof(LineStyle), new PropertyMetadata(DefaultColors.SeriesForBlackBackground[0], new PropertyChangedCallback(ColorChanged)));
        
        internal static void ColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var style = ((LineStyle)d);
            var newColor = ((Color)e.NewValue);
            // The check is against m_colorUI, the WPF form; SetColor then refreshes all three
            // color fields.
            if (style.m_colorUI == newColor)
                return;

            style.SetColor(newColor);
            style.InvalidateChart(48u);
        }
        #endregion

        /// <summary>
        /// Clamps to a floor of 1 with no upper bound: 0.5 becomes 1 and 3.5 stays 3.5. NaN fails
        /// the &lt; test and passes through unchanged.
        /// </summary>
        internal static object CoerceWidth(DependencyObject d,
            object value)
        {
            var style = (LineStyle)d;
            double newValue = (double)value;
            if (newValue < 1)
                newValue = 1;
            return newValue;
        }

        /// <summary>
        /// Same floor of 1 as for width: -2 becomes 1 and 4 stays 4.
        /// </summary>
        internal static object CoercePatternScale(DependencyObject d,
            object value)
        {
            var style = (LineStyle)d;
            int newValue = (int)value;
            if (newValue < 1)
                newValue = 1;
            return newValue;
        }



        #endregion
        /// <summary>
        /// Creates a new instance used when cloning this LineStyle.
        /// </summary>
        /// <returns></returns>
        protected override System.Windows.Freezable CreateInstanceCore()
        {
            // Freezable cloning creates the target object through this override before values are
            // copied into it.
            return new LineStyle();
        }

        protected override void ClonePrivates(Freezable sourceFreezable)
        {
            base.ClonePrivates(sourceFreezable);
            // Copies the mirrors from the source, so the clone's fields match the source instead
            // of the defaults from its own constructor.
            var source = (LineStyle)sourceFreezable;
            m_color = source.m_color;
            m_enumAntiAliasing = source.m_enumAntiAliasing;
            m_enumJointMitering = source.m_enumJointMitering;
            m_enumPattern = source.m_enumPattern;
            m_dWidth = source.m_dWidth;
            m_iPatternScale = source.m_iPatternScale;
        }

        #region object management
        /// <summary>
        /// Initializes a new instance of the LineStyle class.
        /// </summary>
        public LineStyle()
            :
            this(null)
        {
        }
        /// <summary>
        /// Its initializer runs before the constructor body, so the SetColor call below starts from
        /// the default series color.
        /// </summary>
        [NonSerialized]
        internal ColorRD m_color = (ColorRD)DefaultColors.SeriesForBlackBackground[0];
        /// <summary>
        /// Initializes a new instance of the LineStyle class.
        /// </summary>
        public LineStyle(IChartNode owner)
            :
            base(owner)
        {
            // Makes m_colorUI and m_colorInt agree with the default ColorRD before
            // UpdateBindablePropertys pushes m_colorUI into ColorProperty.
            SetColor(m_color.ToPlatColor());
            UpdateBindablePropertys();
        }

        internal void UpdateBindablePropertys()
        {
            // SetCurrentValue sets the values without replacing any binding, and any change
            // callback this fires finds a matching mirror and returns early.
            SetCurrentValue(ColorProperty, m_colorUI);
            SetCurrentValue(PatternProperty, m_enumPattern);
            SetCurrentValue(PatternScaleProperty, m_iPatternScale);
            SetCurrentValue(WidthProperty, m_dWidth);
            SetCurrentValue(AntiAliasingProperty, m_enumAntiAliasing);
        }
        /// <summary>
        /// Sets the color
        /// </summary>
        /// <param name="color"></param>
        internal void SetColor(Color color)
        {
            // The three forms must change together: m_colorUI feeds the callback comparison, while
            // m_color and m_colorInt derive from it.
            this.m_colorUI = color;
            this.m_color = m_colorUI.ToColorRD();
            this.m_colorInt = m_color.Color;
        }
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            // m_color and m_colorInt are not serialized, so they are rebuilt from the serialized
            // m_colorUI; m_enumJointMitering is reset for the same reason.
            SetColor(m_colorUI);
            m_enumJointMitering = LineJointMitering.Rounded;
        }
        internal LineStyle Clone()
        {
            // Copies the mirror fields into a fresh LineStyle, then pushes them into the copy's
            // dependency properties.
            var ls = new LineStyle();
            // ChartTools.SetColorRD receives the copy's ColorRD and WPF color by ref, along with
            // this style's ColorRD.
            ChartTools.SetColorRD(ref ls.m_color, m_color, ref ls.m_colorUI);
            ls.m_colorInt = m_colorInt;
            ls.m_enumAntiAliasing = m_enumAntiAliasing;
            ls.m_enumJointMitering = m_enumJointMitering;
            ls.m_enumPattern = m_enumPattern;
            ls.m_dWidth = m_dWidth;
            ls.m_iPatternScale = m_iPatternScale;
            ls.UpdateBindablePropertys();
            return ls;
        }
        public override string ToString()
        {
            return "";
        }

        #endregion

        #region IComparable Member

        public int CompareTo(LineStyle other)
        {
            // Returns 0 only when this == other holds and -1 otherwise, never a positive number,
            // so the result tells equality, not an order.
            if (this != other)
            {
                return (-1);
            }
            else
            {
                return (0);
            }
        }

        public int CompareTo(object obj)
        {
            // Null and objects of other types fail the is test and compare as -1.
            if (obj is LineStyle)
            {
                return (this.CompareTo(obj as LineStyle));
            }
            return (-1);
        }

        #endregion


    }
}

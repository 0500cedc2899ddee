/*
 * Holds the style of a 3D chart line as dependency properties (Width, LineOptimization, Pattern,
 * PatternScale, AntiAliasing, Color), each mirrored by an internal backing field that its changed
 * callback updates before calling InvalidateChart. Only PatternScale has coercion and validation;
 * Width is registered without them, so no lower bound applies. The constructor seeds only the
 * Color property from the default color, while deserialization and Freezable cloning rebuild or
 * copy the fields. An implicit conversion builds a LineStyle from the 3D fields, so a LineStyle3D
 * can be passed where a LineStyle is expected.
 */
using System;
using System.Windows;
using System.Windows.Media;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// Line drawing parameters.
    /// </summary>
    [Serializable]
    [System.ComponentModel.Description("Line drawing parameters.")]
    public class LineStyle3D : ChartNode
    {
        internal LineJointMitering m_enumJointMitering = LineJointMitering.Rounded;
        /// <summary>
        /// Chains to the owner constructor with no owner; CreateInstanceCore uses this constructor
        /// for cloning.
        /// </summary>
        public LineStyle3D() : this(null)
        {
        }


        internal double m_dWidth = 1;

        internal LinePattern m_enumPattern = LinePattern.Solid;

        internal int m_iPatternScale = 1;

        internal LineAntialias m_enumAntiAliasing;

        /// <summary>
        /// Has no counterpart in LineStyle, so the implicit conversion does not carry it over.
        /// </summary>
        internal LineOptimization m_enumLineOptimization = LineOptimization.Normal;

        /// <summary>
        /// Serialized WPF color; the two NonSerialized color fields below are derived from it.
        /// </summary>
        internal System.Windows.Media.Color m_colorUI;

        [NonSerialized]
        internal ColorRD m_color = (DefaultColors.SeriesForBlackBackground[0]).ToColorRD();

        [NonSerialized]
        internal int m_iColor = ExtensionsClass.ToArgb(DefaultColors.SeriesForBlackBackground[0]);
        
        [NonSerialized]
        internal global::ElvaRo.RenderingDefinitions.LineJointMitering m_lineState;

        /// <summary>
        /// Creates a line style owned by the given node.
        /// </summary>
        public LineStyle3D(IChartNode owner) : base(owner)
        {
            // Round-trips the default m_color to a WPF color so all three color fields agree, then
            // sets the Color property from it. Unlike SetValue, SetCurrentValue leaves the
            // property's value source untouched, so bindings and styles set on it are kept.
            SetColor(ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_color));
            this.SetCurrentValue(ColorProperty, m_colorUI);
        }

        /// <summary>
        /// Called after deserialization, when only m_colorUI came back. The ColorRD and integer
        /// colors are recomputed, repeating SetColor's steps inline, and m_lineState, which was
        /// skipped, is set to Rounded.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        internal void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            m_color = m_colorUI.ToColorRD();
            m_iColor = m_color.Color;
            m_lineState = global::ElvaRo.RenderingDefinitions.LineJointMitering.Rounded;
        }

        private void SetColor(System.Windows.Media.Color color)
        {
            m_colorUI = color;
            m_color = m_colorUI.ToColorRD();
            m_iColor = m_color.Color;
        }

        /// <summary>
        /// Builds a fresh LineStyle from this style's backing fields, recomputing the integer color
        /// from the copied ColorRD. A null s throws NullReferenceException at the first field
        /// access.
        /// </summary>
        public static implicit operator LineStyle(LineStyle3D s)
        {
            LineStyle style = new LineStyle();

            ChartTools.SetColorAndUpdateColorWPF(ref style.m_color, s.m_color, ref style.m_colorUI);
            style.m_iColor = style.m_color.Color;
            style.m_enumAntiAliasing = s.m_enumAntiAliasing;
            style.m_lineState = s.m_lineState;
            style.m_enumPattern = s.m_enumPattern;
            style.m_dWidth = s.m_dWidth;
            style.m_iPatternScale = s.m_iPatternScale;
            return style;
        }


        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Returns an empty string for every instance.
        /// </summary>
        public override string ToString()
        {
            return "";
        }

        #region Dependency Properties

        /// <summary>
        /// The callbacks below share one shape: stop when the field already holds the new value,
        /// otherwise store it and call InvalidateChart(48u, null).
        /// </summary>
        static internal void OnWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var o = (LineStyle3D)d;
            double x = (double)e.NewValue;
            if (o.m_dWidth == x) return;
            // The width is rounded to float precision before storing, so 0.1 is kept as about
            // 0.10000000149. Because of this, the equality check above only returns early for
            // widths that are exact in float, such as 1 or 2.5.
            o.m_dWidth = (float)(x);
            o.InvalidateChart(48u, null);
        }

        /// <summary>
        /// LineOptimization has its own field and follows the same compare, store and invalidate
        /// steps.
        /// </summary>
        static internal void OnLineOptimizationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var o = (LineStyle3D)d;
            LineOptimization x = (LineOptimization)e.NewValue;
            if (o.m_enumLineOptimization == x) return;
            o.m_enumLineOptimization = x;
            o.InvalidateChart(48u, null);
        }

        static internal void OnPatternChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var o = (LineStyle3D)d;
            LinePattern x = (LinePattern)e.NewValue;
            if (o.m_enumPattern == x) return;
            o.m_enumPattern = x;
            o.InvalidateChart(48u, null);
        }

        static internal void OnPatternScaleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var o = (LineStyle3D)d;
            int x = (int)e.NewValue;
            if (o.m_iPatternScale == x) return;
            o.m_iPatternScale = x;

            o.InvalidateChart(48u, null);
        }

        static internal void OnAntiAliasingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var o = (LineStyle3D)d;
            LineAntialias x = (LineAntialias)e.NewValue;
            if (o.m_enumAntiAliasing == x) return;
            o.m_enumAntiAliasing = x;
            o.InvalidateChart(48u, null);
        }

        static internal void OnColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var o = (LineStyle3D)d;
            System.Windows.Media.Color x = (System.Windows.Media.Color)e.NewValue;
            // SetColor refreshes all three color fields from the new WPF color before
            // InvalidateChart is called.
            if (o.m_colorUI == x) return;
            o.SetColor(x);

            o.InvalidateChart(48u, null);
        }

        /// <summary>
        /// Accepts only ints of 1 or more: 0 gives false and 1 gives true.
        /// </summary>
        static private bool ValidatePatternScale(object value)
        {
            if (value is int)
            {
                int x = (int)value;
                return (1 <= x);
            }
            return false;
        }

        /// <summary>
        /// Raises a pattern scale under 1 to 1, so -2 becomes 1.
        /// </summary>
        static internal object CoercePatternScale(DependencyObject d, object value)
        {
            var o = (LineStyle3D)d;
            int x = (int)value;
            if (x < 1)
            {
                x = 1;
            }
            return x;
        }

        /// <summary>
        /// Gets and sets width of line. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets and sets width of line. This is a dependency property.")]
        public double Width
        {
            // No coercion is registered for Width in this class, so a value such as 0 or a
            // negative width reaches OnWidthChanged unchanged.
            get { return (double)GetValue(WidthProperty); }
            set { SetValue(WidthProperty, value); }
        }

        /// <summary>
        /// Gets and sets line rendering optimization. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets and sets line rendering optimization. This is a dependency property.")]
        public LineOptimization LineOptimization
        {
            get { return (LineOptimization)GetValue(LineOptimizationProperty); }
            set { SetValue(LineOptimizationProperty, value); }
        }

        /// <summary>
        /// Gets and sets pattern of line. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets and sets pattern of line. This is a dependency property.")]
        public LinePattern Pattern
        {
            get { return (LinePattern)GetValue(PatternProperty); }
            set { SetValue(PatternProperty, value); }
        }

        /// <summary>
        /// Gets and sets pattern scale. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets and sets pattern scale. This is a dependency property.")]
        public int PatternScale
        {
            get { return (int)GetValue(PatternScaleProperty); }
            set { SetValue(PatternScaleProperty, value); }
        }

        /// <summary>
        /// Gets and sets anti-aliased line. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets and sets anti-aliased line. This is a dependency property.")]
        public LineAntialias AntiAliasing
        {
            get { return (LineAntialias)GetValue(AntiAliasingProperty); }
            set { SetValue(AntiAliasingProperty, value); }
        }

        /// <summary>
        /// Gets and sets line color. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets and sets line color. This is a dependency property.")]
        public System.Windows.Media.Color Color
        {
            get { return (System.Windows.Media.Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        /// <summary>
        /// Width of line in pixels. A dependency property.
        /// </summary>
        public static readonly DependencyProperty WidthProperty = DependencyProperty.Register(
            "Width",
            typeof(double),
            typeof(LineStyle3D),
            new PropertyMetadata(1.0,
                                 OnWidthChanged));

        /// <summary>
        /// Line optimization. A dependency property.
        /// </summary>
        public static readonly DependencyProperty LineOptimizationProperty = DependencyProperty.Register(
            "LineOptimization",
            typeof(LineOptimization),
            typeof(LineStyle3D),
            new PropertyMetadata(LineOptimization.Normal,
                                 OnLineOptimizationChanged));

        /// <summary>
        /// Pattern of line. A dependency property.
        /// </summary>
        public static readonly DependencyProperty PatternProperty = DependencyProperty.Register(
            "Pattern",
            typeof(LinePattern),
            typeof(LineStyle3D),
            new PropertyMetadata(LinePattern.Solid,
                                 OnPatternChanged));

        /// <summary>
        /// Pattern scale. A dependency property.
        /// </summary>
        public static readonly DependencyProperty PatternScaleProperty = ChartNode.RegisterDependencyProperty<int, LineStyle3D>(
            "PatternScale",
            1,
            OnPatternScaleChanged,
            CoercePatternScale,
            ValidatePatternScale);

        /// <summary>
        /// Anti-aliased line. A dependency property.
        /// </summary>
        public static readonly DependencyProperty AntiAliasingProperty = DependencyProperty.Register(
            "AntiAliasing",
            typeof(LineAntialias),
            typeof(LineStyle3D),
            new PropertyMetadata(LineAntialias.None,
                                 OnAntiAliasingChanged));

        /// <summary>
        /// Color of line. A dependency property.
        /// </summary>
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register(
            "Color",
            typeof(System.Windows.Media.Color),
            typeof(LineStyle3D),
            new PropertyMetadata(DefaultColors.SeriesForBlackBackground[0],
                                 OnColorChanged));

        #endregion Dependency Properties


        #region ChartNode

        /// <summary>
        /// Creates and returns an instance of Freezable object.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            // Owner-less instance for Freezable cloning; ClonePrivates fills its fields
            // afterwards.
            return new LineStyle3D();
        }

        /// <summary>
        /// Copies additional/ non-dependency properties from source Freezable to this.
        /// Called by the CloneCore method after copying the DependencyProperty properties
        /// from the source Freezable to this class.
        /// </summary>
        protected override void ClonePrivates(Freezable sourceFreezable)
        {
            // Copies the render color, anti-aliasing, joint state, line optimization, pattern,
            // width and pattern scale fields. For a source of another type, the as cast yields
            // null and the next line throws.
            base.ClonePrivates(sourceFreezable);
            LineStyle3D src = sourceFreezable as LineStyle3D;
            m_color = src.m_color;
            m_enumAntiAliasing = src.m_enumAntiAliasing;
            m_lineState = src.m_lineState;
            m_enumLineOptimization = src.m_enumLineOptimization;
            m_enumPattern = src.m_enumPattern;
            m_dWidth = src.m_dWidth;
            m_iPatternScale = src.m_iPatternScale;
        }

        #endregion ChartNode
    }
}

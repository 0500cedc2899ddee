/*
 * Holds the style of a chart line as WPF dependency properties (Width, Pattern, PatternScale,
 * AntiAliasing, Color), each mirrored by an internal backing field. Each property-changed callback
 * copies the new value into its field and calls InvalidateChart only when the field actually
 * differs, so pushing a value the field already holds is silent. The constructor and ApplyDefaults
 * push the field values into the properties. CreateCopy, ClonePrivates and the deserialization
 * hook keep the fields consistent when an instance is copied, cloned or read back.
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
    public class LineStyle : ChartNode, IComparable
    {
        internal LineJointMitering m_enumJointMitering = LineJointMitering.Rounded;
        /// <summary>
        /// Chains to the owner constructor with no owner; both CreateInstanceCore and CreateCopy
        /// build instances through it.
        /// </summary>
        public LineStyle() : this(null)
        {
        }


        internal double m_dWidth = 1;

        internal LinePattern m_enumPattern = LinePattern.Solid;

        internal int m_iPatternScale = 1;

        internal LineAntialias m_enumAntiAliasing;

        /// <summary>
        /// This WPF color is serialized, while m_color and m_iColor below are not; SetColor
        /// rebuilds those two from this field.
        /// </summary>
        internal System.Windows.Media.Color m_colorUI;

        /// <summary>
        /// Render-side color. The initializer runs before the constructor body, which converts it
        /// back to a WPF color through SetColor.
        /// </summary>
        [NonSerialized]
        internal ColorRD m_color = (ColorRD)DefaultColors.SeriesForBlackBackground[0];

        [NonSerialized]
        internal int m_iColor;

        /// <summary>
        /// Not serialized; OnDeserialized resets it to Rounded.
        /// </summary>
        [NonSerialized]
        internal global::ElvaRo.RenderingDefinitions.LineJointMitering m_lineState;

        /// <summary>
        /// Creates a line style owned by the given node.
        /// </summary>
        public LineStyle(IChartNode owner) : base(owner)
        {
            // Sets all three color fields from the default m_color so they agree before
            // ApplyDefaults reads m_colorUI.
            SetColor(ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_color));
            ApplyDefaults();
        }

        /// <summary>
        /// Pushes the backing fields into the dependency properties with SetCurrentValue. A
        /// callback that fires normally finds its field already holding the value and returns
        /// without InvalidateChart. The exception is coercion: a width field below 1 is coerced to
        /// 1, which differs from the field, so that field is updated and the chart is invalidated.
        /// </summary>
        internal void ApplyDefaults()
        {
            this.SetCurrentValue(ColorProperty, m_colorUI);
            this.SetCurrentValue(PatternProperty, m_enumPattern);
            this.SetCurrentValue(PatternScaleProperty, m_iPatternScale);
            this.SetCurrentValue(WidthProperty, m_dWidth);
            this.SetCurrentValue(AntiAliasingProperty, m_enumAntiAliasing);
        }
        
        /// <summary>
        /// Single place that keeps the three color fields in step: the WPF color, its ColorRD
        /// conversion, and the integer taken from ColorRD.Color.
        /// </summary>
        internal void SetColor(System.Windows.Media.Color color)
        {
            m_colorUI = color;
            m_color = m_colorUI.ToColorRD();
            m_iColor = m_color.Color;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }



        /// <summary>
        /// Runs after binary deserialization. m_colorUI was restored, but the NonSerialized color
        /// fields and m_lineState were not, so they are rebuilt here.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            SetColor(m_colorUI);
            m_lineState = global::ElvaRo.RenderingDefinitions.LineJointMitering.Rounded;
        }

        internal LineStyle CreateCopy()
        {
            // New instance with no owner; its constructor has already set default fields and
            // properties, which the lines below overwrite.
            LineStyle copy = new LineStyle();

            // Passes the copy's ColorRD and WPF color fields by ref so the helper can write both
            // from this style's m_color.
            ChartTools.SetColorAndUpdateColorWPF(ref copy.m_color, m_color, ref copy.m_colorUI);
            copy.m_iColor = m_iColor;
            copy.m_enumAntiAliasing = m_enumAntiAliasing;
            copy.m_lineState = m_lineState;
            copy.m_enumPattern = m_enumPattern;
            copy.m_dWidth = m_dWidth;
            copy.m_iPatternScale = m_iPatternScale;
            // The fields are assigned before this call, so each property callback sees a matching
            // field and returns early, leaving the copy's properties and fields aligned.
            copy.ApplyDefaults();
            return copy;
        }

        /// <summary>
        /// Always an empty string, so debugger views and string concatenation show nothing for a
        /// style.
        /// </summary>
        public override string ToString()
        {
            return "";
        }

        #region IComparable Members

        /// <summary>
        /// Returns 0 when the == operator holds for the two styles and -1 otherwise; it never
        /// returns a positive value. It therefore gives no ordering: for two distinct styles,
        /// a.CompareTo(b) and b.CompareTo(a) are both -1.
        /// </summary>
        public int CompareTo(LineStyle other)
        {
            return  (this == other) ? 0 : -1;
        }

        public int CompareTo(object obj)
        {
            // Any argument that is not a LineStyle, including null, yields -1.
            return (obj is LineStyle) ? this.CompareTo(obj as LineStyle) : -1;
        }

        #endregion

        #region Dependency Properties

        /// <summary>
        /// The change callbacks below share one shape: cast the sender, stop if the backing field
        /// already holds the new value, otherwise store it and call InvalidateChart(48u, null).
        /// </summary>
        static internal void OnWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var o = (LineStyle)d;
            double x = (double)e.NewValue;
            if (o.m_dWidth == x) return;

            o.m_dWidth = x;
            o.InvalidateChart(48u, null);
        }

        static internal void OnPatternChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var o = (LineStyle)d;
            LinePattern x = (LinePattern)e.NewValue;

            if (o.m_enumPattern == x) return;

            o.m_enumPattern = x;
            o.InvalidateChart(48u, null);
        }

        static internal void OnPatternScaleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var o = (LineStyle)d;
            int x = (int)e.NewValue;
            if (o.m_iPatternScale == x) return;
            o.m_iPatternScale = x;

            o.InvalidateChart(48u, null);
        }

        static internal void OnAntiAliasingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var o = (LineStyle)d;
            LineAntialias x = (LineAntialias)e.NewValue;
            if (o.m_enumAntiAliasing == x) return;
            o.m_enumAntiAliasing = x;

            // Re-runs CoerceWidth on the current width. As written, CoerceWidth only clamps values
            // below 1 and does not read the anti-aliasing setting.
            o.CoerceValue(WidthProperty);

            o.InvalidateChart(48u, null);
        }

        static internal void OnColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var o = (LineStyle)d;
            System.Windows.Media.Color x = (System.Windows.Media.Color)e.NewValue;
            // Compares against the WPF color field, then SetColor refreshes all three color fields
            // before the chart is invalidated.
            if (o.m_colorUI == x) return;
            o.SetColor(x);

            o.InvalidateChart(48u, null);
        }

        /// <summary>
        /// Rejects anything that is not an int and any int under 1: 0 or -3 give false, while 1 and
        /// 4 give true.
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
        /// Raises widths below 1 to 1, so 0.5 becomes 1 while 2.5 is kept. NaN fails the &lt; test
        /// and passes through unchanged.
        /// </summary>
        static internal object CoerceWidth(DependencyObject d, object value)
        {
            var o = (LineStyle)d;
            double x = (double)value;
            if (x < 1)
            {
                x = 1;
            }
            return x;
        }

        /// <summary>
        /// Applies the same floor of 1 to the pattern scale, so -2 becomes 1.
        /// </summary>
        static internal object CoercePatternScale(DependencyObject d, object value)
        {
            var o = (LineStyle)d;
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
            // Reads the effective property value, which is the coerced one; m_dWidth follows it
            // through OnWidthChanged.
            get { return (double)GetValue(WidthProperty); }
            set { SetValue(WidthProperty, value); }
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
        public static readonly DependencyProperty WidthProperty = ChartNode.RegisterDependencyProperty<double, LineStyle>(
            "Width",
            1.0,
            OnWidthChanged,
            CoerceWidth,
            null);

        /// <summary>
        /// Pattern of line. A dependency property.
        /// </summary>
        public static readonly DependencyProperty PatternProperty = DependencyProperty.Register(
            "Pattern",
            typeof(LinePattern),
            typeof(LineStyle),
            new PropertyMetadata(LinePattern.Solid,
                                 OnPatternChanged));

        /// <summary>
        /// Pattern scale. A dependency property.
        /// </summary>
        public static readonly DependencyProperty PatternScaleProperty = ChartNode.RegisterDependencyProperty<int, LineStyle>(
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
            typeof(LineStyle),
            new PropertyMetadata(LineAntialias.None,
                                 OnAntiAliasingChanged));

        /// <summary>
        /// Color of line. A dependency property.
        /// </summary>
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register(
            "Color",
            typeof(System.Windows.Media.Color),
            typeof(LineStyle),
            new PropertyMetadata(DefaultColors.SeriesForBlackBackground[0],
                                 OnColorChanged));

        #endregion Dependency Properties


        #region ChartNode

        /// <summary>
        /// Creates and returns an instance of Freezable object.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            // Returns an owner-less instance for Freezable cloning, and ClonePrivates then fills
            // its backing fields.
            return new LineStyle();
        }

        /// <summary>
        /// Copies additional/ non-dependency properties from source Freezable to this.
        /// Called by the CloneCore method after copying the DependencyProperty properties
        /// from the source Freezable to this class.
        /// </summary>
        protected override void ClonePrivates(Freezable sourceFreezable)
        {
            // Copies the render color, anti-aliasing, joint state, pattern, width and pattern
            // scale fields from the source. For a source of another type, the as cast yields null
            // and the next line throws NullReferenceException.
            base.ClonePrivates(sourceFreezable);
            LineStyle src = sourceFreezable as LineStyle;
            m_color = src.m_color;
            m_enumAntiAliasing = src.m_enumAntiAliasing;
            m_lineState = src.m_lineState;
            m_enumPattern = src.m_enumPattern;
            m_dWidth = src.m_dWidth;
            m_iPatternScale = src.m_iPatternScale;
        }

        #endregion ChartNode
    }
}

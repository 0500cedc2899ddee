/*
 * Holds the line style of a 3D zoom box as Pattern, PatternScale, AntiAliasing and Color
 * dependency properties, each mirrored by a backing field. Unlike LineStyle and LineStyle3D, the
 * changed callbacks here only update those fields and never call InvalidateChart, so a change does
 * not by itself notify the chart. There is no Width property. Colors default to
 * DefaultColors.ZoomRectangle through the field initializers, and the constructor pushes that
 * color into the Color property in place of its registered default.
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
    public class LineStyle3DZoomBox : ChartNode
    {
        /// <summary>
        /// ARGB integer of the zoom rectangle color, set by its initializer; neither SetColor nor
        /// the change callbacks in this class update it.
        /// </summary>
        internal int m_colorInt = DefaultColors.ZoomRectangle.ToArgb();
        /// <summary>
        /// Chains to the owner constructor with no owner.
        /// </summary>
        public LineStyle3DZoomBox() : this(null)
        {
        }


        internal LinePattern m_enumPattern = LinePattern.Solid;

        internal int m_iPatternScale = 1;

        internal LineAntialias m_enumAntiAliasing;


        /// <summary>
        /// Serialized WPF color; OnDeserialized rebuilds the NonSerialized color fields from it.
        /// </summary>
        internal System.Windows.Media.Color m_colorUI;

        [NonSerialized]
        internal ColorRD m_color = (DefaultColors.ZoomRectangle).ToColorRD();

        [NonSerialized]
        internal int m_iColor = ExtensionsClass.ToArgb(DefaultColors.ZoomRectangle);
        

        /// <summary>
        /// Creates a zoom box line style owned by the given node.
        /// </summary>
        public LineStyle3DZoomBox(IChartNode owner) : base(owner)
        {
            // ColorProperty is registered with DefaultColors.SeriesForBlackBackground[0] as its
            // default. This SetCurrentValue is what makes a new zoom box report the zoom rectangle
            // color instead.
            SetColor(ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_color));
            this.SetCurrentValue(ColorProperty, m_colorUI);
        }

        /// <summary>
        /// Keeps the WPF color, its ColorRD conversion and its integer form in step.
        /// </summary>
        private void SetColor(System.Windows.Media.Color color)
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
        /// After deserialization only m_colorUI holds data, so SetColor recomputes the other two
        /// color fields from it.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            SetColor(m_colorUI);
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
        /// Stores the new pattern when it differs from the field; no chart invalidation is
        /// requested.
        /// </summary>
        static internal void OnPatternChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var o = (LineStyle3DZoomBox)d;
            LinePattern x = (LinePattern)e.NewValue;
            if (o.m_enumPattern == x) return;
            o.m_enumPattern = x;
        }

        static internal void OnPatternScaleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var o = (LineStyle3DZoomBox)d;
            int x = (int)e.NewValue;
            if (o.m_iPatternScale == x) return;
            o.m_iPatternScale = x;
        }

        static internal void OnAntiAliasingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var o = (LineStyle3DZoomBox)d;
            LineAntialias x = (LineAntialias)e.NewValue;
            if (o.m_enumAntiAliasing == x) return;
            o.m_enumAntiAliasing = x;
        }

        /// <summary>
        /// Routes through SetColor so all three color fields change together.
        /// </summary>
        static internal void OnColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var o = (LineStyle3DZoomBox)d;
            System.Windows.Media.Color x = (System.Windows.Media.Color)e.NewValue;
            if (o.m_colorUI == x) return;
            o.SetColor(x);
        }

        /// <summary>
        /// Returns false for non-ints and for ints under 1, and true for ints of 1 or more.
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
        /// Raises a scale under 1 to 1, so 0 becomes 1.
        /// </summary>
        static internal object CoercePatternScale(DependencyObject d, object value)
        {
            var o = (LineStyle3DZoomBox)d;
            int x = (int)value;
            if (x < 1)
            {
                x = 1;
            }
            return x;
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
        /// Pattern of line. A dependency property.
        /// </summary>
        public static readonly DependencyProperty PatternProperty = DependencyProperty.Register(
            "Pattern",
            typeof(LinePattern),
            typeof(LineStyle3DZoomBox),
            new PropertyMetadata(LinePattern.Solid,
                                 OnPatternChanged));

        /// <summary>
        /// Pattern scale. A dependency property.
        /// </summary>
        public static readonly DependencyProperty PatternScaleProperty = ChartNode.RegisterDependencyProperty<int, LineStyle3DZoomBox>(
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
            typeof(LineStyle3DZoomBox),
            new PropertyMetadata(LineAntialias.None,
                                 OnAntiAliasingChanged));

        /// <summary>
        /// Color of line. A dependency property.
        /// </summary>
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register(
            "Color",
            typeof(System.Windows.Media.Color),
            typeof(LineStyle3DZoomBox),
            new PropertyMetadata(DefaultColors.SeriesForBlackBackground[0],
                                 OnColorChanged));

        #endregion Dependency Properties


        #region ChartNode

        /// <summary>
        /// Creates and returns an instance of Freezable object.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            // Owner-less instance for Freezable cloning.
            return new LineStyle3DZoomBox();
        }

        /// <summary>
        /// Copies additional/ non-dependency properties from source Freezable to this.
        /// Called by the CloneCore method after copying the DependencyProperty properties
        /// from the source Freezable to this class.
        /// </summary>
        protected override void ClonePrivates(Freezable sourceFreezable)
        {
            // Copies the render color, anti-aliasing, pattern and pattern scale fields from the
            // source. For a source of another type, src is null and the next line throws.
            base.ClonePrivates(sourceFreezable);
            LineStyle3DZoomBox src = sourceFreezable as LineStyle3DZoomBox;
            m_color = src.m_color;
            m_enumAntiAliasing = src.m_enumAntiAliasing;
            m_enumPattern = src.m_enumPattern;
            m_iPatternScale = src.m_iPatternScale;
        }

        #endregion ChartNode
    }
}

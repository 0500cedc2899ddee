// AnnotationTextStyle, in the bindable form TitleBase uses: the font comes from DefaultFonts for the usage
// the annotation passes, the WPF font is kept in m_fontRef beside the engine font m_font, and the public
// settings are dependency properties whose handlers update the fields and invalidate the chart.
namespace ElvaRo.WPF.BindableCharting.Annotations
{
    using ElvaRo.Common.InternalExtensions;
    using ElvaRo.RenderingDefinitions;
    using System;
    using System.ComponentModel;
    using System.Runtime.Serialization;
    using System.Windows;
    using System.Windows.Media;

    /// <summary>
    /// Text style for annotations: font, colour, alignment, shadow and visibility.
    /// </summary>
    [Serializable, Description("Annotation text style.")]
    public class AnnotationTextStyle : ChartNode
    {
        internal TextShadow m_shadow;

        /// <summary>
        /// The WPF font; owned by this style.
        /// </summary>
        internal WpfFont m_fontRef;

        /// <summary>
        /// The engine font made from the font; rebuilt when the font changes, read when the text is measured and drawn.
        /// </summary>
        [NonSerialized]
        internal SharedFont m_font;

        internal Color m_colorUI;

        /// <summary>
        /// Render-side colour is derived from m_colorUI and is rebuilt after deserialization, so
        /// the two must always be set together through SetColor.
        /// </summary>
        [NonSerialized]
        internal ColorRD m_color;

        internal bool m_bVisible = true;
        internal AlignmentVertical m_enumVertAlign = AlignmentVertical.Center;
        internal AlignmentHorizontal m_enumHorizAlign = AlignmentHorizontal.Center;
        internal AlignmentHorizontal m_textAlignmentMultiLine = AlignmentHorizontal.Left;

        [NonSerialized]
        internal FontUsage m_fontUsage = FontUsage.Default;

        public AnnotationTextStyle() : this(null)
        {
        }

        public AnnotationTextStyle(AnnotationBase owner) : this(owner, FontUsage.Default)
        {
        }

        internal AnnotationTextStyle(IChartNode owner, FontUsage fontUsage) : base(owner)
        {
            m_fontUsage = fontUsage;
            Initialize();
        }

        private void Initialize()
        {
            CreateFont();
            CreateShadow();
            // Text starts black.
            SetColor(ColorRD.Black.ToPlatColor());
            SetCurrentValue(ColorProperty, m_colorUI);
        }

        protected override Freezable CreateInstanceCore()
        {
            return new AnnotationTextStyle();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_fontRef != null)
                {
                    m_fontRef.Dispose();
                }
                if (m_shadow != null)
                {
                    m_shadow.Dispose();
                }
            }
            m_fontRef = null;
            m_font = null;
            m_shadow = null;
            base.Dispose(disposing);
        }

        private void CreateFont()
        {
            // Any previous font is disposed before being replaced.
            if (m_fontRef != null)
            {
                m_fontRef.Dispose();
            }
            m_font = DefaultFonts.Create(m_fontUsage);
            m_fontRef = m_font.ToPlatFont(this);
            SetCurrentValue(FontProperty, m_fontRef);
        }

        private void CreateShadow()
        {
            if (m_shadow != null)
            {
                m_shadow.Dispose();
            }
            m_shadow = new TextShadow(this);
            SetCurrentValue(ShadowProperty, m_shadow);
        }

        private void SetColor(Color color)
        {
            m_colorUI = color;
            m_color = color.ToColorRD();
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            m_color = m_colorUI.ToColorRD();
            m_font = m_fontRef.ToSharedFont();
        }

        internal override bool SetSubNodeOwners(IChartNodeInt owner)
        {
            bool flag = base.SetSubNodeOwners(owner);
            if (m_shadow != null)
            {
                // Shadow ownership follows this style's owner change, and its result joins the
                // return value.
                flag |= m_shadow.SetSubNodeOwners(this);
            }
            if (m_fontRef != null)
            {
                flag |= m_fontRef.SetSubNodeOwners(this);
            }
            return flag;
        }

        public override string ToString()
        {
            return "";
        }

        #region Dependency properties

        public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register("Visible", typeof(bool), typeof(AnnotationTextStyle), new PropertyMetadata(true, OnVisibleChanged));
        public static readonly DependencyProperty FontProperty = DependencyProperty.Register("Font", typeof(WpfFont), typeof(AnnotationTextStyle), new PropertyMetadata(null, OnFontChanged));
        public static readonly DependencyProperty VerticalAlignProperty = DependencyProperty.Register("VerticalAlign", typeof(AlignmentVertical), typeof(AnnotationTextStyle), new PropertyMetadata(AlignmentVertical.Center, OnVerticalAlignChanged));
        public static readonly DependencyProperty HorizAlignProperty = DependencyProperty.Register("HorizAlign", typeof(AlignmentHorizontal), typeof(AnnotationTextStyle), new PropertyMetadata(AlignmentHorizontal.Center, OnHorizAlignChanged));
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Color), typeof(AnnotationTextStyle), new PropertyMetadata(Colors.Black, OnColorChanged));
        public static readonly DependencyProperty ShadowProperty = DependencyProperty.Register("Shadow", typeof(TextShadow), typeof(AnnotationTextStyle), new PropertyMetadata(null, OnShadowChanged));
        public static readonly DependencyProperty MultiLineTextHorizontalAlignProperty = DependencyProperty.Register("MultiLineTextHorizontalAlign", typeof(AlignmentHorizontal), typeof(AnnotationTextStyle), new PropertyMetadata(AlignmentHorizontal.Left, OnMultiLineTextHorizontalAlignChanged));

        [Description("Defines if text is visible or not. This is a dependency property.")]
        public bool Visible
        {
            get { return (bool)GetValue(VisibleProperty); }
            set { SetValue(VisibleProperty, value); }
        }

        [Description("Title font. This is a dependency property.")]
        public WpfFont Font
        {
            get { return (WpfFont)GetValue(FontProperty); }
            set { SetValue(FontProperty, value); }
        }

        [Description("Vertical alignment. This is a dependency property.")]
        public AlignmentVertical VerticalAlign
        {
            get { return (AlignmentVertical)GetValue(VerticalAlignProperty); }
            set { SetValue(VerticalAlignProperty, value); }
        }

        [Description("Horizontal alignment. This is a dependency property.")]
        public AlignmentHorizontal HorizAlign
        {
            get { return (AlignmentHorizontal)GetValue(HorizAlignProperty); }
            set { SetValue(HorizAlignProperty, value); }
        }

        [Description("Color. This is a dependency property.")]
        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        [Description("Shadow below the text. This is a dependency property.")]
        public TextShadow Shadow
        {
            get { return (TextShadow)GetValue(ShadowProperty); }
            set { SetValue(ShadowProperty, value); }
        }

        [Description("Multi-line text horizontal alignment. This is a dependency property.")]
        public AlignmentHorizontal MultiLineTextHorizontalAlign
        {
            get { return (AlignmentHorizontal)GetValue(MultiLineTextHorizontalAlignProperty); }
            set { SetValue(MultiLineTextHorizontalAlignProperty, value); }
        }

        #endregion Dependency properties

        #region Event Callbacks

        internal static void OnVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnnotationTextStyle style = (AnnotationTextStyle)d;
            style.m_bVisible = (bool)e.NewValue;
            style.InvalidateChart(0, null);
        }

        internal static void OnFontChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnnotationTextStyle style = (AnnotationTextStyle)d;
            WpfFont font = (WpfFont)e.NewValue;
            // CreateFont passes the instance it has just stored.
            if (style.m_fontRef == font && font != null)
                return;
            // An assigned font becomes owned by the style; null restores the default font for
            // m_fontUsage.
            if (style.m_fontRef != null && style.m_fontRef != font)
            {
                style.m_fontRef.Dispose();
            }
            style.m_fontRef = font;
            if (font == null)
            {
                style.CreateFont();
            }
            else
            {
                font.SetSubNodeOwners(style);
                style.m_font = font.ToSharedFont();
            }
            style.InvalidateChart(0, null);
        }

        internal static void OnVerticalAlignChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnnotationTextStyle style = (AnnotationTextStyle)d;
            style.m_enumVertAlign = (AlignmentVertical)e.NewValue;
            style.InvalidateChart(0, null);
        }

        internal static void OnHorizAlignChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnnotationTextStyle style = (AnnotationTextStyle)d;
            style.m_enumHorizAlign = (AlignmentHorizontal)e.NewValue;
            style.InvalidateChart(0, null);
        }

        internal static void OnColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnnotationTextStyle style = (AnnotationTextStyle)d;
            style.SetColor((Color)e.NewValue);
            style.InvalidateChart(0, null);
        }

        internal static void OnShadowChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnnotationTextStyle style = (AnnotationTextStyle)d;
            TextShadow shadow = (TextShadow)e.NewValue;
            if (style.m_shadow == shadow && shadow != null)
                return;
            // As with points, the same shadow instance assigned again is not disposed.
            if (style.m_shadow != null && style.m_shadow != shadow)
            {
                style.m_shadow.Dispose();
            }
            style.m_shadow = shadow;
            if (style.m_shadow != null)
            {
                style.m_shadow.SetSubNodeOwners(style);
            }
            else
            {
                // A null shadow is replaced by a new default one, so Shadow is never null after a
                // set.
                style.CreateShadow();
            }
            style.InvalidateChart(0, null);
        }

        internal static void OnMultiLineTextHorizontalAlignChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnnotationTextStyle style = (AnnotationTextStyle)d;
            style.m_textAlignmentMultiLine = (AlignmentHorizontal)e.NewValue;
            style.InvalidateChart(0, null);
        }

        #endregion Event Callbacks
    }
}

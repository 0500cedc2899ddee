using System;
using System.Windows;
using System.Windows.Media;
using System.Runtime.Serialization;
using System.ComponentModel;

using ElvaRo.WPF.ChartingMVVM.TypeConverters;
using ElvaRo.RenderingDefinitions;
// The engine font of the style.
using FontIndexer = ElvaRo.RenderingDefinitions.SharedFont;
using ElvaRo.Common.InternalExtensions;

namespace ElvaRo.WPF.ChartingMVVM.Annotations
{

    /// <summary>
    /// Annotation text style.
    /// </summary>
    [Serializable]
    [TypeConverterAttribute(typeof(GeneralTypeConverter))]
    [Description("Annotation text style.")]
    public class AnnotationTextStyle: ChartNode
    {
                
        #region Fields
        /// <summary>
        /// Owned shadow; disposed when replaced, or on Dispose.
        /// </summary>
        internal TextShadow m_shadow;
        private WpfFont m_ifontRef;
        internal WpfFont FontRef
        {
            get { return m_ifontRef; }
            set
            {
                m_ifontRef = value;
                // Each assigned font is linked to this style as its parent.
                if (m_ifontRef != null) m_ifontRef.SetSubNodeOwners(this);
            }
        }
        [NonSerialized]
        internal FontIndexer m_fontIndexer;
        /// <summary>
        /// The UI color is the value that is stored; m_colorRD is rebuilt from it after
        /// deserialization.
        /// </summary>
        internal Color m_colorUI;//actual color
        [NonSerialized]
        internal ColorRD m_colorRD;//cached ColorRD for better performance
        
        #endregion

        
        #region Constructors

        /// <summary>
        /// Creates annotation text style.
        /// </summary>
        public AnnotationTextStyle() : this(null)
        {

        }

        /// <summary>
        /// Creates annotation text style.
        /// </summary>
        /// <param name="owner">Owner object</param>
        public AnnotationTextStyle(AnnotationBase owner) : this(owner, FontUsage.Default)
        {

        }
        /// <summary>
        /// These fields mirror the dependency property defaults so the change callbacks can skip
        /// equal values.
        /// </summary>
        internal bool m_bVisible = true;
        internal AlignmentVertical m_enumVertAlign = AlignmentVertical.Center;
        internal AlignmentHorizontal m_enumHorizAlign = AlignmentHorizontal.Center;
        internal AlignmentHorizontal m_textAlignmentMultiLine = AlignmentHorizontal.Left;
        /// <summary>
        /// Not serialized, so it reverts to Default after deserialization.
        /// </summary>
        [NonSerialized]
        internal FontUsage m_fontKind = FontUsage.Default;
        internal AnnotationTextStyle(AnnotationBase owner, FontUsage fontKind) : base(owner)
        {
            m_fontKind = fontKind;
            Initialize();
        }
        private void Initialize()
        {
            // Font first, then shadow, then color; each one writes its default back to its
            // dependency property.
            SetDefaultFont();
            CreateDefaultShadow();
            SetColor(ColorRD.Black.ToPlatColor());
            // The field is set first, so the callback finds the same color and returns early.
            SetCurrentValue(ColorProperty, m_colorUI);
        }

        #endregion
        
        
        #region internal methods

        /// <summary>
        /// Dispose
        /// </summary>
        protected override void Dispose(bool disposing)
        {

            if (disposing)
            {
                if (FontRef != null) FontRef.Dispose();
                if (m_shadow != null) m_shadow.Dispose();
            }

            // Goes through the setter, which skips linking when the value is null.
            FontRef = null;
            m_fontIndexer = null;
            m_shadow = null;

            base.Dispose(disposing);
        }



        private void SetDefaultFont()//set font to standard
        {
            //get data (about font) for standard config
            m_fontIndexer = DefaultFonts.Create(m_fontKind);

            // The old font is disposed before the default replaces it.
            if (FontRef != null) FontRef.Dispose();

            FontRef = m_fontIndexer.ToPlatFont(this);
            // Re-enters OnFontChanged with the same instance, which then only checks the link and
            // returns.
            SetCurrentValue(FontProperty, FontRef);//Reflect the change to bindings
        }


        private void CreateDefaultShadow()//create new standard shadow with standard settings
        {
            if (m_shadow != null) m_shadow.Dispose();
            m_shadow = new TextShadow(this);
            SetCurrentValue(ShadowProperty, m_shadow);
        }

        /// <summary>
        /// Keeps the UI color and its rendering copy in step; it raises no change notification.
        /// </summary>
        private void SetColor(Color colorUI)//simple private code to avoid extra event calls
        {
            m_colorUI = colorUI;
            m_colorRD = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_colorUI);
        }

        private void SetFontIndexer(FontIndexer fontIndexer)
        {
            m_fontIndexer = fontIndexer;
            if (FontRef != null)
            {
                // The disposed font stays assigned to FontRef unless the indexer is null and a
                // default font replaces it.
                FontRef.Dispose();
            }
            if (m_fontIndexer == null)
            {
                SetDefaultFont();
            }
        }

        private void SetShadow(TextShadow shadow)//simple private code to avoid extra event calls
        {
            // Disposes the old shadow only when a different instance is assigned.
            if (m_shadow != null && m_shadow != shadow)
            {
                m_shadow.Dispose();
            }
            m_shadow = shadow;
            if (m_shadow != null)
            {
                m_shadow.SetSubNodeOwners(this);//Override parental event linkage for more spot control management
            }
            else
            {
                // A null shadow is replaced by a new default, so the field is not left null.
                CreateDefaultShadow();
            }
        }

        /// <summary>
        /// Code to be executed when deserialization has been finished.
        /// </summary>
        /// <param name="context"></param>
        [OnDeserialized()]
        protected void OnDeserialized(StreamingContext context)
        {
            // Rebuilds the fields that are not serialized from the values that are.
            m_colorRD = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_colorUI);
            // The indexer is derived from the deserialized font, not from the font kind.
            m_fontIndexer = FontRef.ToSharedFont();
        }        
        #endregion


        #region ProApi


        #region Events


        /// <summary>
        /// Event listener for parental linkage events.
        /// </summary>
        /// <param name="parent">Parent object that caused event.</param>
        /// <returns>TRUE if anything has changed.</returns>
        internal override bool SetSubNodeOwners(IChartNodeInt parent)
        {
            bool changed = base.SetSubNodeOwners(parent);

            // Re-links the owned shadow whenever this style is linked.
            if (m_shadow != null) changed |= m_shadow.SetSubNodeOwners(this);

            return changed;
        }

        /// <summary>
        /// String representation of the object.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Returns an empty string on purpose, in place of the type name.
            return "";
        }

        #endregion
        #endregion


        #region DPs

        internal static void OnVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnnotationTextStyle AddThis = (AnnotationTextStyle)d;
            bool newValue = (bool)e.NewValue;

            if (AddThis.m_bVisible == newValue)
            {
                return;
            }

            AddThis.m_bVisible = newValue;
            AddThis.InvalidateChart(0, null);
        }


        internal static void OnFontChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnnotationTextStyle AddThis = (AnnotationTextStyle)d;
            WpfFont newValue = (WpfFont)e.NewValue;


            if (AddThis.FontRef != null)
            {
                // Adopts a current font that has no owner, even when the value itself is
                // unchanged.
                if (AddThis.FontRef.m_owner == null) AddThis.FontRef.SetSubNodeOwners(AddThis);
            }

            // A null new value is not short-circuited, so clearing the font still updates the
            // indexer and notifies.
            if (AddThis.FontRef == newValue && newValue != null)
            {
                return;
            }

            // The new font is linked here; the old one is neither disposed nor unlinked.
            if (newValue != null) newValue.SetSubNodeOwners(AddThis);
            AddThis.FontRef = newValue;
            AddThis.m_fontIndexer = AddThis.FontRef.ToSharedFont();
            AddThis.InvalidateChart(0, null);
        }



        internal static void OnVerticalAlignChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnnotationTextStyle AddThis = (AnnotationTextStyle)d;
            AlignmentVertical newValue = (AlignmentVertical)e.NewValue;

            if (AddThis.m_enumVertAlign == newValue)
            {
                return;
            }

            AddThis.m_enumVertAlign = newValue;
            AddThis.InvalidateChart(0, null);
        }


        internal static void OnHorizAlignChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnnotationTextStyle AddThis = (AnnotationTextStyle)d;
            AlignmentHorizontal newValue = (AlignmentHorizontal)e.NewValue;

            if (AddThis.m_enumHorizAlign == newValue)
            {
                return;
            }

            AddThis.m_enumHorizAlign = newValue;
            AddThis.InvalidateChart(0, null);
        }


        internal static void OnColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnnotationTextStyle AddThis = (AnnotationTextStyle)d;
            Color newValue = (Color)e.NewValue;

            // Equal colors are skipped so the initial write-back in Initialize raises no
            // notification.
            if (AddThis.m_colorUI == newValue)
            {
                return;
            }

            AddThis.SetColor(newValue);
            AddThis.InvalidateChart(0, null);
        }


        internal static void OnShadowChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnnotationTextStyle AddThis = (AnnotationTextStyle)d;
            TextShadow newValue = (TextShadow)e.NewValue;

            // Stops re-entry from SetShadow's default write-back.
            if (AddThis.m_shadow == newValue)
            {
                return;
            }

            AddThis.SetShadow(newValue);
            AddThis.InvalidateChart(0, null);
        }


        internal static void OnMultiLineTextHorizontalAlignChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnnotationTextStyle AddThis = (AnnotationTextStyle)d;
            AlignmentHorizontal newValue = (AlignmentHorizontal)e.NewValue;

            if (AddThis.m_textAlignmentMultiLine == newValue)
            {
                return;
            }

            AddThis.m_textAlignmentMultiLine = newValue;
            AddThis.InvalidateChart(0, null);
        }


        // Using a DependencyProperty as the backing store for Visible.  This enables animation, styling, binding, etc...
        /// <summary>
        /// Gets or sets text visibility. This is a dependency property.
        /// </summary>
        [Description("Gets or sets text visibility. This is a dependency property.")]
        [DefaultValue(true)]
        public bool Visible
        {
            get { return (bool)GetValue(VisibleProperty); }
            set { SetValue(VisibleProperty, value); }
        }

        // Using a DependencyProperty as the backing store for Font.  This enables animation, styling, binding, etc...
        /// <summary>
        /// Gets or sets title font. This is a dependency property.
        /// </summary>
        [Description("Gets or sets title font. This is a dependency property.")]
        public WpfFont Font
        {
            get { return (WpfFont)GetValue(FontProperty); }
            set { SetValue(FontProperty, value); }
        }

        // Using a DependencyProperty as the backing store for VerticalAlign.  This enables animation, styling, binding, etc...
        /// <summary>
        /// Gets or sets vertical alignment. This is a dependency property.
        /// </summary>
        [Description("Gets or sets vertical alignment. This is a dependency property.")]
        [DefaultValue(AlignmentVertical.Center)]
        public AlignmentVertical VerticalAlign
        {
            get { return (AlignmentVertical)GetValue(VerticalAlignProperty); }
            set { SetValue(VerticalAlignProperty, value); }
        }

        // Using a DependencyProperty as the backing store for HorizAlign.  This enables animation, styling, binding, etc...
        /// <summary>
        /// Gets or sets horizontal alignment. This is a dependency property.
        /// </summary>
        [Description("Gets or sets horizontal alignment. This is a dependency property.")]
        [DefaultValue(AlignmentHorizontal.Center)]
        public AlignmentHorizontal HorizAlign
        {
            get { return (AlignmentHorizontal)GetValue(HorizAlignProperty); }
            set { SetValue(HorizAlignProperty, value); }
        }

        // Using a DependencyProperty as the backing store for Color.  This enables animation, styling, binding, etc...
        /// <summary>
        /// Gets or sets color. This is a dependency property.
        /// </summary>
        [Description("Gets or sets color. This is a dependency property.")]
        [DefaultValue(typeof(Color), "Black")]
        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        // Using a DependencyProperty as the backing store for Shadow.  This enables animation, styling, binding, etc...
        /// <summary>
        /// Gets or sets shadow below the text.  This is a dependency property.
        /// </summary>
        [Description("Gets or sets shadow below the text.  This is a dependency property.")]
        public TextShadow Shadow
        {
            get { return (TextShadow)GetValue(ShadowProperty); }
            set { SetValue(ShadowProperty, value); }
        }

        // Using a DependencyProperty as the backing store for MultiLineTextHorizontalAlign.  This enables animation, styling, binding, etc...
        /// <summary>
        /// Multi-line text horizontal alignment.
        /// </summary>
        [Description("Multi-line text horizontal alignment.")]
        [DefaultValue(AlignmentHorizontal.Left)]
        public AlignmentHorizontal MultiLineTextHorizontalAlign
        {
            get { return (AlignmentHorizontal)GetValue(MultiLineTextHorizontalAlignProperty); }
            set { SetValue(MultiLineTextHorizontalAlignProperty, value); }
        }
        #endregion
        protected override Freezable CreateInstanceCore()
        {
            // Freezable clones start from the default constructor, so they get a fresh default
            // font, shadow and color.
            return new AnnotationTextStyle();
        }

        public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register("Visible", typeof(bool), typeof(AnnotationTextStyle), new PropertyMetadata(
    true,
    OnVisibleChanged
));

        public static readonly DependencyProperty FontProperty = DependencyProperty.Register("Font", typeof(WpfFont), typeof(AnnotationTextStyle), new PropertyMetadata(
    null,
    OnFontChanged
));

        public static readonly DependencyProperty VerticalAlignProperty = DependencyProperty.Register("VerticalAlign", typeof(AlignmentVertical), typeof(AnnotationTextStyle), new PropertyMetadata(
    AlignmentVertical.Center,
    OnVerticalAlignChanged
));

        public static readonly DependencyProperty HorizAlignProperty = DependencyProperty.Register("HorizAlign", typeof(AlignmentHorizontal), typeof(AnnotationTextStyle), new PropertyMetadata(
    AlignmentHorizontal.Center,
    OnHorizAlignChanged
));

        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Color), typeof(AnnotationTextStyle), new PropertyMetadata(
    Colors.Black,
    OnColorChanged
));

        public static readonly DependencyProperty ShadowProperty = DependencyProperty.Register("Shadow", typeof(TextShadow), typeof(AnnotationTextStyle), new PropertyMetadata(
    null,
    OnShadowChanged
));

        public static readonly DependencyProperty MultiLineTextHorizontalAlignProperty = DependencyProperty.Register("MultiLineTextHorizontalAlign", typeof(AlignmentHorizontal), typeof(AnnotationTextStyle), new PropertyMetadata(
    AlignmentHorizontal.Left,
    OnMultiLineTextHorizontalAlignChanged
));
    }

}

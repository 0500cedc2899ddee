/*
 * Holds how an annotation's text is drawn: its visibility, font, alignment for single and multiple
 * lines, color and shadow. The font and the color each exist in two forms, a WPF-side value that
 * is serialized and an engine-side value marked NonSerialized. The setters and the deserialization
 * callback rebuild the engine side from the WPF side. Construction builds a default font chosen by
 * a FontUsage value, a new shadow and black text. The style owns its font and shadow and disposes
 * them when they are replaced or when the style is disposed; each public setter raises a
 * property-changed notification after updating the fields.
 */
namespace ElvaRo.WPF.Charting.Annotations
{
    using ElvaRo.RenderingDefinitions;
    using System;
    using System.ComponentModel;
    using System.Runtime.Serialization;
    using System.Windows.Media;

    [Serializable, Description("Annotation text style.")]
    public class AnnotationTextStyle : ChartNode
    {
        /// <summary>
        /// Shadow owned by this style. The Shadow setter swaps it and never leaves it null.
        /// </summary>
        internal TextShadow m_shadow;
        /// <summary>
        /// The WPF font, set only through FontInternal so that each new font is re-parented to this
        /// style.
        /// </summary>
        private WpfFont m_ifontRef;
        /// <summary>
        /// The engine font made from the font; rebuilt when the font changes, read when the text is measured and drawn.
        /// </summary>
        [NonSerialized]
        internal global::ElvaRo.RenderingDefinitions.SharedFont m_font;
        /// <summary>
        /// Serialized color. SetColor derives m_color from it, and the deserialization callback
        /// derives it again.
        /// </summary>
        internal Color m_colorUI;
        /// <summary>
        /// Engine font description that the WPF font is built from or converted to. It is not
        /// serialized and is rebuilt from the WPF font in OnDeserialized.
        /// </summary>
        [NonSerialized]
        internal global::ElvaRo.RenderingDefinitions.SharedFont m_fontConstruction;
        [NonSerialized]
        internal ColorRD m_color;

        /// <summary>
        /// Setting null clears the reference without disposing the old font, so the old font must
        /// be disposed first, as Dispose and CreateFont do.
        /// </summary>
        internal WpfFont FontInternal
        {
            get => 
                this.m_ifontRef;
            set
            {
                this.m_ifontRef = value;
                if (this.m_ifontRef != null)
                {
                    this.m_ifontRef.SetNewParent(this);
                }
            }
        }

        /// <summary>
        /// Creates a style with no owner and the default font usage.
        /// </summary>
        public AnnotationTextStyle() : this(null)
        {
        }

        public AnnotationTextStyle(AnnotationBase owner) : this(owner, FontUsage.Default)
        {
        }

        /// <summary>
        /// Defaults are visible text, centered both ways, with multi-line text left-aligned.
        /// </summary>
        internal bool m_bVisible = true;
        internal AlignmentVertical m_enumVertAlign = AlignmentVertical.Center;
        internal AlignmentHorizontal m_enumHorizAlign = AlignmentHorizontal.Center;
        internal AlignmentHorizontal m_textAlignmentMultiLine = AlignmentHorizontal.Left;
        /// <summary>
        /// Selects the default font that CreateFont builds; this field is not serialized.
        /// </summary>
        [NonSerialized]
        internal FontUsage m_ifontInitialisation = FontUsage.Default;

        /// <summary>
        /// Stores the font usage before Initialize, since CreateFont reads it.
        /// </summary>
        internal AnnotationTextStyle(AnnotationBase owner, FontUsage fontInitialization) : base(owner)
        {
            this.m_ifontInitialisation = fontInitialization;
            this.Initialize();
        }

        /// <summary>
        /// Runs in order: font, then shadow, then black color. The color goes through SetColor so
        /// that both color fields agree.
        /// </summary>
        private void Initialize()
        {
            this.CreateFont();
            this.CreateShadow();
            this.SetColor(global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(ColorRD.Black));
        }

        /// <summary>
        /// Disposes the font and shadow only on the managed path, but clears them and the engine
        /// font description on either path before the base class runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.FontInternal != null)
                {
                    this.FontInternal.Dispose();
                }
                if (this.m_shadow != null)
                {
                    this.m_shadow.Dispose();
                }
            }
            this.FontInternal = null;
            this.m_fontConstruction = null;
            this.m_shadow = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the engine font from the usage setting first, disposes the previous WPF font, and
        /// converts the engine font into a new WPF font parented to this style. It then derives
        /// m_font from that new font, which is why that step must come last.
        /// </summary>
        private void CreateFont()
        {
            this.m_fontConstruction = DefaultFonts.Create(this.m_ifontInitialisation);
            if (this.FontInternal != null)
            {
                this.FontInternal.Dispose();
            }
            this.FontInternal = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatFont(this.m_fontConstruction, this);
            this.m_font = ElvaRo.Common.InternalExtensions.InternalExtensions.ToSharedFont(this.FontInternal);
        }

        private void CreateShadow()
        {
            if (this.m_shadow != null)
            {
                this.m_shadow.Dispose();
            }
            this.m_shadow = new TextShadow(this);
        }

        /// <summary>
        /// Keeps the WPF color and its engine copy in step; every write to the color goes through
        /// here.
        /// </summary>
        private void SetColor(Color color)
        {
            this.m_colorUI = color;
            this.m_color = color.ToColorRD();
        }

        /// <summary>
        /// Stores the new engine font and disposes the current WPF font. With a non-null value, the
        /// disposed font stays in FontInternal, so the caller must assign the replacement, as the
        /// Font setter does. A null value falls back to a fresh default font.
        /// </summary>
        private void SetFontConstruction(global::ElvaRo.RenderingDefinitions.SharedFont fontConstruction)
        {
            this.m_fontConstruction = fontConstruction;
            if (this.FontInternal != null)
            {
                this.FontInternal.Dispose();
            }
            if (this.m_fontConstruction == null)
            {
                this.CreateFont();
            }
        }

        /// <summary>
        /// Disposes the old shadow only when a different one replaces it. The same shadow is just
        /// re-parented, and null installs a new default shadow.
        /// </summary>
        private void SetShadow(TextShadow shadow)
        {
            if ((this.m_shadow != null) && (this.m_shadow != shadow))
            {
                this.m_shadow.Dispose();
            }
            this.m_shadow = shadow;
            if (this.m_shadow != null)
            {
                this.m_shadow.SetNewParent(this);
            }
            else
            {
                this.CreateShadow();
            }
        }

        /// <summary>
        /// After deserialization, rebuilds the NonSerialized engine color and font description from
        /// the serialized WPF color and font.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            this.m_color = this.m_colorUI.ToColorRD();
            this.m_fontConstruction = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToSharedFont(this.FontInternal);
        }

        /// <summary>
        /// Re-parents the shadow as well, ORing its change flag into the result.
        /// </summary>
        internal override bool SetNewParent(IChartNodeInt owner)
        {
            bool changed = base.SetNewParent(owner);
            if (this.m_shadow != null)
            {
                changed |= this.m_shadow.SetNewParent(this);
            }
            return changed;
        }

        public override string ToString() => 
            "";

        [Description("Defines if text is visible or not.")]
        public bool Visible
        {
            get => 
                this.m_bVisible;
            set
            {
                this.m_bVisible = value;
                this.OnPropertyChanged(this, this, 0, "");
            }
        }

        [Description("Title font.")]
        public WpfFont Font
        {
            get => 
                this.FontInternal;
            set
            {
                // The value is dereferenced before the null check, so a null font does not reach
                // the fallback branch. The font it already holds is kept as it is.
                if (value == null || value != this.FontInternal)
                    this.SetFontConstruction(global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToSharedFont(value));
                // Passing the font already held skips SetFontConstruction and disposes nothing;
                // the font is only reassigned, which re-parents it. A different font replaces the
                // held one, which is disposed.
                if (value != null)
                {
                    if (this.FontInternal != null && this.FontInternal != value)
                    {
                        this.FontInternal.Dispose();
                    }
                    this.FontInternal = value;
                }
                this.OnPropertyChanged(this, this, 0, "");
            }
        }

        [Description("Vertical alignment.")]
        public AlignmentVertical VerticalAlign
        {
            get => 
                this.m_enumVertAlign;
            set
            {
                this.m_enumVertAlign = value;
                this.OnPropertyChanged(this, this, 0, "");
            }
        }

        [Description("Horizontal alignment.")]
        public AlignmentHorizontal HorizAlign
        {
            get => 
                this.m_enumHorizAlign;
            set
            {
                this.m_enumHorizAlign = value;
                this.OnPropertyChanged(this, this, 0, "");
            }
        }

        [Description("Color.")]
        public Color Color
        {
            get => 
                this.m_colorUI;
            set
            {
                this.SetColor(value);
                this.OnPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Assigning null installs a new default shadow rather than leaving the style without one.
        /// </summary>
        [Description("Shadow below the text.")]
        public TextShadow Shadow
        {
            get => 
                this.m_shadow;
            set
            {
                this.SetShadow(value);
                this.OnPropertyChanged(this, this, 0, "");
            }
        }

        [Description("Multi-line text horizontal alignment.")]
        public AlignmentHorizontal MultiLineTextHorizontalAlign
        {
            get => 
                this.m_textAlignmentMultiLine;
            set
            {
                this.m_textAlignmentMultiLine = value;
                this.OnPropertyChanged(this, this, 0, "");
            }
        }
    }
}

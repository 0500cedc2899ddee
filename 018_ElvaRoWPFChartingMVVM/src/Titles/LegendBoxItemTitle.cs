/*
 * Represents the title text of a legend box item and draws it through a private
 * BorderedFilledTitle that it builds and keeps in step. Font, Color and Text are dependency
 * properties. Their callbacks convert the new value, copy it into the internal title and
 * invalidate the chart. Of the font and color fields only the WPF forms are serialized, along with
 * the text. After deserialization the shared font, the rendering color and the internal title are
 * rebuilt from them. Construct has to run CreateFont before CreateTitleInternal, because the
 * internal title is built from m_fontUI and m_color.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.ChartingMVVM.Titles
{
    //LegendBox item title.
    [Serializable]
    [System.ComponentModel.TypeConverter(typeof(GeneralTypeConverter))]
    [System.ComponentModel.Description("LegendBox item title.")]
    public class LegendBoxItemTitle : ChartNode
    {
        #region DP FontProperty
        public static readonly DependencyProperty FontProperty =
            DependencyProperty.Register("Font", typeof(WpfFont), typeof(LegendBoxItemTitle),
            new PropertyMetadata(null,
            new PropertyChangedCallback(OnFontPropertyChanged)));
        #endregion

        #region DP ColorProperty
        public static readonly DependencyProperty ColorProperty =
            DependencyProperty.Register("Color", typeof(Color), typeof(LegendBoxItemTitle),
            new PropertyMetadata(Colors.White,
            new PropertyChangedCallback(OnColorPropertyChanged)));

        /// <summary>
        /// WPF-side color, the form that is serialized; m_color is derived from it by
        /// SetColorInternal.
        /// </summary>
        internal Color m_colorUI;
        #endregion

        #region DP TextProperty
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(LegendBoxItemTitle),
            new PropertyMetadata("Title",
            new PropertyChangedCallback(OnTextPropertyChanged)));

        /// <summary>
        /// Initial text matches the registered default "Title" and is copied into the internal
        /// title whenever it is built.
        /// </summary>
        internal string m_strTitleText = "Title";
        #endregion

        #region Variables
        /// <summary>
        /// The title object that actually receives text, font and color; it is not serialized and
        /// is recreated by CreateTitleInternal.
        /// </summary>
        [NonSerialized]
        internal BorderedFilledTitle m_titleInternal;

        //Font
        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.SharedFont m_fontUI;
        /// <summary>
        /// Platform font exposed through FontProperty and serialized; m_fontUI is the shared form
        /// derived from it.
        /// </summary>
        internal WpfFont m_fontRef = null;

        //Colors
        [NonSerialized]
        internal ColorRD m_color = ColorRD.White;

        //Drawing position
        [NonSerialized]
        internal RectangleRD m_drawPosRD = RectangleRD.Empty;
        #endregion

        #region Serialization
        //LegendBoxItemTitle is serializable.
        #endregion

        #region Constructors, destructor
        //Constructor. Parameterless
        public LegendBoxItemTitle()
            : this(null)
        {
        }

        //Constructor
        public LegendBoxItemTitle(IChartNode owner)
            : base(owner)
        {
            Construct();
        }

        //Destructor
        protected override void Dispose(bool disposing)
        {
            // Owned font and internal title are disposed only when disposing is true; the
            // references are cleared in both cases.
            if (disposing)
            {
                if (m_fontRef != null)
                    m_fontRef.Dispose();

                if (m_titleInternal != null)
                    m_titleInternal.Dispose();
            }

            m_fontRef = null;
            m_fontUI = null;
            m_titleInternal = null;
            base.Dispose(disposing);
        }

        //Recreate all underlying elements
        protected virtual void Construct()
        {
            // Must come first because CreateTitleInternal reads m_fontUI. CreateFont's
            // SetCurrentValue reaches OnFontPropertyChanged before m_titleInternal exists; when
            // the font is non-null and already stored in m_fontRef, the callback returns before
            // touching the internal title.
            CreateFont();
            // m_colorUI becomes the WPF form of m_color, and the SetCurrentValue below pushes it
            // into ColorProperty.
            m_colorUI = ChartTools.CalcColor(m_color);

            CreateTitleInternal();

            //Do not remove
            SetCurrentValue(ColorProperty, m_colorUI);
            //Do not remove
        }

        /// <summary>
        /// Builds the internal title from the text, font and colour; Construct and OnDeserialized call it.
        /// </summary>
        private void CreateTitleInternal()
        {
            // A new internal title is created on each call. The text is copied, and a separate
            // platform font is built for it from the same shared font, so this item and the
            // internal title each hold and dispose their own font object.
            m_titleInternal = new BorderedFilledTitle(this);
            m_titleInternal.m_strTitleText = this.m_strTitleText;
            m_titleInternal.m_font = m_fontUI;
            if (m_titleInternal.m_fontRef != null)
                m_titleInternal.m_fontRef.Dispose();
            m_titleInternal.m_fontRef = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatFont(m_fontUI, m_titleInternal);
            // The internal title receives the rendering color m_color, and the helper also sets
            // its WPF color.
            ChartTools.SetColorAndUpdateColorWPF(ref m_titleInternal.m_color, m_color, ref m_titleInternal.m_colorUI);
        }

        //Create title font
        protected virtual void CreateFont()
        {
            //In order for us to recreate
            m_fontUI = DefaultFonts.Create(FontUsage.LegendBoxItemTitle);
            // The previous platform font is disposed before it is replaced when the font is
            // recreated.
            if(m_fontRef != null)
                m_fontRef.Dispose();//Free memory

            m_fontRef = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatFont(m_fontUI, this);

            //Do not remove
            SetCurrentValue(FontProperty, m_fontRef);
            //Do not remove
        }

        //Internal function
        //Sets color
        private void SetColorInternal(Color color)
        {
            // Stores the WPF color and derives the rendering color from it; OnDeserialized calls
            // this with the restored m_colorUI just to rebuild m_color.
            m_colorUI = color;
            m_color = ChartTools.CalcColor(m_colorUI);
        }

        //Query changes
        internal override bool SetSubNodeOwners(IChartNodeInt sender)
        {
            bool b = base.SetSubNodeOwners(sender);

            // A null m_fontUI means the elements have not been built; Construct creates them and
            // the method reports a change.
            if (m_fontUI == null)
            {
                Construct();
                b = true;
            }

            // Sets this item as owner of the platform font and merges that call's change flag into
            // the result.
            if (m_fontRef != null)
                b |= m_fontRef.SetSubNodeOwners(this);

            return b;
        }

        //Called after deserializing color structure
        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // Order matters: m_color comes from the serialized m_colorUI and m_fontUI from the
            // serialized m_fontRef, and only then is the internal title built from both.
            SetColorInternal(m_colorUI);
            m_fontUI = ElvaRo.Common.InternalExtensions.InternalExtensions.ToSharedFont(m_fontRef);
            CreateTitleInternal();
            m_drawPosRD = RectangleRD.Empty;
        }
        #endregion

        #region Callbacks
        //OnFontPropertyChanged
        //Invoked when Font DP has changed
        internal static void OnFontPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LegendBoxItemTitle _this = (LegendBoxItemTitle)d;
            WpfFont value = (WpfFont)e.NewValue;

            //We need to call this function when value==null because the internal
            //font may need to be recreated
            if (_this.m_fontRef == value && value != null) return;

            // The internal title gets its own font built from the shared font, as in Construct.
            // Its previous font is disposed first.
            _this.m_fontRef = value;
            _this.m_fontUI = ElvaRo.Common.InternalExtensions.InternalExtensions.ToSharedFont(_this.m_fontRef);
            if (_this.m_titleInternal.m_fontRef != null)
                _this.m_titleInternal.m_fontRef.Dispose();
            _this.m_titleInternal.m_font = _this.m_fontUI;
            _this.m_titleInternal.m_fontRef = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatFont(_this.m_fontUI, _this.m_titleInternal);

            // The cached rectangle is cleared so the position is computed again, since a new font
            // can change the text size.
            _this.m_drawPosRD = RectangleRD.Empty;//Redraw

            _this.InvalidateChart(65536u, null);
        }

        //OnColorPropertyChanged
        //Invoked when Color DP property has changed
        internal static void OnColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LegendBoxItemTitle _this = (LegendBoxItemTitle)d;
            Color value = (Color)e.NewValue;

            // Equal colors return early, which is what happens when Construct pushes m_colorUI
            // into the property.
            if (_this.m_colorUI == value) return;

            _this.SetColorInternal(value);
            // Only the rendering color is copied to the internal title.
            _this.m_titleInternal.m_color = _this.m_color;

            _this.InvalidateChart(0, null);
        }

        //OnTextPropertyChanged
        //Invoked when Text DP property has changed
        internal static void OnTextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LegendBoxItemTitle _this = (LegendBoxItemTitle)d;
            string value = (string)e.NewValue;

            // The same text returns early; new text is mirrored into the internal title and the
            // cached position is cleared.
            if (_this.m_strTitleText == value) return;

            _this.m_strTitleText = value;
            _this.m_titleInternal.m_strTitleText = _this.m_strTitleText;

            _this.m_drawPosRD = RectangleRD.Empty;//Redraw

            _this.InvalidateChart(65552u, null);
        }
        #endregion

        #region Properties
        //Title font. This is a dependency property.
        [System.ComponentModel.Description("Gets or sets title font. This is a dependency property.")]
        public WpfFont Font
        {
            get { return (WpfFont)GetValue(FontProperty); }
            set { SetValue(FontProperty, value); }
        }

        //Title color. This is a dependency property.
        [System.ComponentModel.Description("Gets or sets color. This is a dependency property..")]
        [System.ComponentModel.DefaultValue(typeof(Color), "White")]
        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        //Title text. This is a dependency property.
        [System.ComponentModel.Description("Gets or sets title text. This is a dependency property.")]
        [System.ComponentModel.DefaultValue("Title")]
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
        #endregion

        #region CreateInstanceCore, ClonePrivates
        //From Freezable. Must be implemented for all underlying objects.
        protected override Freezable CreateInstanceCore()
        {
            // Freezable.Clone starts from this instance, whose constructor already builds the
            // internal title that ClonePrivates then fills.
            return new LegendBoxItemTitle();
        }

        //From Freezable.
        //Freezable.Clone copies DPs and direct references. The non-DPs must be cloned here.
        protected override void ClonePrivates(Freezable sourceFreezable)
        {
            base.ClonePrivates(sourceFreezable);
            // Reads the source's internal title directly. The clone's own internal title gets
            // copies of its text, font and color, with a new platform font owned by the clone
            // rather than shared with the source.
            LegendBoxItemTitle source = sourceFreezable as LegendBoxItemTitle;

            BorderedFilledTitle sourceTitle = source.m_titleInternal;
            m_titleInternal.m_strTitleText = sourceTitle.m_strTitleText;
            m_titleInternal.m_font = sourceTitle.m_font;
            if (m_titleInternal.m_fontRef != null)
                m_titleInternal.m_fontRef.Dispose();
            m_titleInternal.m_fontRef = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatFont(sourceTitle.m_font, m_titleInternal);
            ChartTools.SetColorAndUpdateColorWPF(ref m_titleInternal.m_color, sourceTitle.m_color, ref m_titleInternal.m_colorUI);
            // The cached drawing rectangle is copied as is, so the clone starts with the source's
            // position.
            this.m_drawPosRD = source.m_drawPosRD;
        }
        #endregion
    }
}

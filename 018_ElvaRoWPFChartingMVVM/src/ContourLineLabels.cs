/*
 * Holds the settings for contour line labels (visibility, font, color and number format) as WPF
 * dependency properties, each mirrored into an internal field. Each property-changed callback
 * compares the new value with its field, stores it and calls InvalidateChart only when it differs.
 * The font is kept in two forms, a WpfFont and a SharedFont derived from it, and the color
 * likewise as a WPF Color and a ColorRD. Construction runs Init, which builds the default font and
 * black color and pushes them into the properties with SetCurrentValue; after deserialization the
 * non-serialized ColorRD is rebuilt from the stored color.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// Contour Line Label settings.
    /// </summary>
    [Serializable()]
    [Description("Contour Line Label settings.")]
    public class ContourLineLabels : ChartNode
    {
        /// <summary>
        /// Defaults to false, matching the default of the m_bVisible field, so the field and
        /// property agree until the first change.
        /// </summary>
        public static readonly DependencyProperty VisibleProperty =
            DependencyProperty.Register("Visible", typeof(bool), typeof(ContourLineLabels), new PropertyMetadata(false, new PropertyChangedCallback(OnVisiblePropertyChanged)));

        /// <summary>
        /// The metadata default is null; construction replaces it with a default font through
        /// InitFont.
        /// </summary>
        public static readonly DependencyProperty FontProperty =
            DependencyProperty.Register("Font", typeof(WpfFont), typeof(ContourLineLabels), new PropertyMetadata(null, new PropertyChangedCallback(OnFontPropertyChanged)));

        public static readonly DependencyProperty ColorProperty =
            DependencyProperty.Register("Color", typeof(Color), typeof(ContourLineLabels), new PropertyMetadata(Colors.Black, new PropertyChangedCallback(OnColorPropertyChanged)));

        /// <summary>
        /// The "0.0" default repeats the initializer of m_strLabelsNumberFormat, so the callback's
        /// equality check starts from matching values.
        /// </summary>
        public static readonly DependencyProperty LabelsNumberFormatProperty =
            DependencyProperty.Register("LabelsNumberFormat", typeof(string), typeof(ContourLineLabels), new PropertyMetadata("0.0", new PropertyChangedCallback(OnLabelsNumberFormatPropertyChanged)));

        /// <summary>
        /// Cached copies of the property values, written by the callbacks and by Init.
        /// </summary>
        internal bool m_bVisible;
        internal Color m_colorUI;
        /// <summary>
        /// Derived from m_fontRef through ToSharedFont, or created by DefaultFonts; it is not
        /// serialized.
        /// </summary>
        [NonSerialized()]
        internal global::ElvaRo.RenderingDefinitions.SharedFont m_fontSource;
        internal WpfFont m_fontRef;
        internal string m_strLabelsNumberFormat = "0.0";
        /// <summary>
        /// Derived from m_colorUI in InitColor; because it is not serialized, OnDeserialized
        /// rebuilds it.
        /// </summary>
        [NonSerialized()]
        internal ColorRD m_colorRD = ColorRD.Black;


        public ContourLineLabels()
            : this(null)
        { }

        public ContourLineLabels(ChartNode owner)
            : base(owner)
        {
            Init();
        }


        private void Init()
        {
            InitFont();
            // InitColor fills m_colorUI and m_colorRD first, so if SetCurrentValue raises the
            // color callback, the callback finds an equal value and returns without invalidating.
            InitColor(ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(ColorRD.Black));

            // -- need to set dependency prop's --
            // -- current values -- //
            SetCurrentValue(ContourLineLabels.ColorProperty, m_colorUI);
        }

        /// <summary>
        /// The font is disposed only when disposing is true, but both font references are cleared
        /// either way before the base class runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_fontRef != null)
                    m_fontRef.Dispose();
            }

            m_fontRef = null;
            m_fontSource = null;

            base.Dispose(disposing);
        }


        private void InitFont()
        {
            if (m_fontRef != null)
                m_fontRef.Dispose();

            m_fontSource = DefaultFonts.Create(FontUsage.ContourLineTextStyle);
            // The converted font takes this node as its owner; when SetCurrentValue then raises
            // the font callback, m_fontRef already equals the new value, so it returns without
            // invalidating.
            m_fontRef = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatFont(m_fontSource, this);

            // -- dependency prop. current value -- //
            SetCurrentValue(ContourLineLabels.FontProperty, m_fontRef);
        }
        /// <summary>
        /// Adopts the given font and disposes the previous one unless it is the same object; if no
        /// SharedFont can be derived, it falls back to the default font, which disposes the adopted
        /// one.
        /// </summary>
        private void InitFont(WpfFont sfont_)
        {
            if (m_fontRef != null && m_fontRef != sfont_)
                m_fontRef.Dispose();

            m_fontRef = sfont_;
            m_fontSource = ElvaRo.Common.InternalExtensions.InternalExtensions.ToSharedFont(m_fontRef);

            if (m_fontSource == null)
                InitFont();
        }
        /// <summary>
        /// Keeps the UI color and its ColorRD form in step; every color change goes through here.
        /// </summary>
        private void InitColor(Color color_)
        {
            m_colorUI = color_;
            m_colorRD = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_colorUI);
        }


        [System.Runtime.Serialization.OnDeserialized()]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            InitColor(m_colorUI);
        }


        /// <summary>
        /// Gets or sets text visibility. This is a dependency property.
        /// </summary>
        [Description("Gets or sets text visibility. This is a dependency property.")]
        [DefaultValue(true)]
        public bool Visible
        {
            get { return (bool)GetValue(VisibleProperty); }
            set { SetValue(ContourLineLabels.VisibleProperty, value); }
        }

        /// <summary>
        /// Gets or sets title font. This is a dependency property.
        /// </summary>
        [Description("Gets or sets title font. This is a dependency property.")]
        public WpfFont Font
        {
            get { return (WpfFont)GetValue(FontProperty); }
            set { SetValue(ContourLineLabels.FontProperty, value); }
        }

        /// <summary>
        /// Gets or sets color. This is a dependency property.
        /// </summary>
        [Description("Gets or sets color. This is a dependency property.")]
        [DefaultValue(typeof(Color), "Black")]
        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ContourLineLabels.ColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets labels number format. This is a dependency property.
        /// </summary>
        [Description("Gets or sets labels number format. This is a dependency property.")]
        [DefaultValue(typeof(string), "0.0")]
        public string LabelsNumberFormat
        {
            get { return (string)GetValue(LabelsNumberFormatProperty); }
            set { SetValue(ContourLineLabels.LabelsNumberFormatProperty, value); }
        }

        internal static void OnVisiblePropertyChanged(DependencyObject dObj_, DependencyPropertyChangedEventArgs e_)
        {
            ContourLineLabels cll = (ContourLineLabels)dObj_;
            bool visible = (bool)e_.NewValue;

            // The equality check keeps a repeated value from triggering a redraw.
            if (cll.m_bVisible == visible)
                return;

            cll.m_bVisible = visible;
            cll.InvalidateChart(0u, null);
        }

        internal static void OnFontPropertyChanged(DependencyObject dObj_, DependencyPropertyChangedEventArgs e_)
        {
            ContourLineLabels cll = (ContourLineLabels)dObj_;
            WpfFont font = (WpfFont)e_.NewValue;

            // A font already held with no owner is given this node as owner before the new value
            // is compared.
            if (cll.m_fontRef != null && cll.m_fontRef.m_owner == null)
                cll.m_fontRef.SetSubNodeOwners(cll);

            // A null new value is not skipped here: it clears m_fontRef and m_fontSource and
            // invalidates.
            if (cll.m_fontRef == font && font != null)
                return;

            // The incoming font's sub-nodes get this node as owner before it replaces the cached
            // font.
            if (font != null)
                font.SetSubNodeOwners(cll);

            cll.m_fontRef = font;
            cll.m_fontSource = ElvaRo.Common.InternalExtensions.InternalExtensions.ToSharedFont(cll.m_fontRef);
            cll.InvalidateChart(0u, null);
        }

        internal static void OnColorPropertyChanged(DependencyObject dObj_, DependencyPropertyChangedEventArgs e_)
        {
            ContourLineLabels cll = (ContourLineLabels)dObj_;
            Color color = (Color)e_.NewValue;

            if (cll.m_colorUI == color)
                return;

            cll.InitColor(color);
            cll.InvalidateChart(0u, null);
        }

        internal static void OnLabelsNumberFormatPropertyChanged(DependencyObject dObj_, DependencyPropertyChangedEventArgs e_)
        {
            ContourLineLabels cll = (ContourLineLabels)dObj_;
            string numberFormat = (string)e_.NewValue;

            // Strings are compared by value, so assigning an equal format string causes no redraw.
            if (cll.m_strLabelsNumberFormat == numberFormat)
                return;

            cll.m_strLabelsNumberFormat = numberFormat;
            cll.InvalidateChart(0u, null);
        }

        public override string ToString()
        {
            return "";
        }
    }
}

/*
 * Holds the settings for contour line labels on a chart node: visibility, font, color and a number
 * format string, each exposed as a WPF dependency property. Each property-changed callback copies
 * the new value into a private mirror field and then calls OnNodeChanged so the owning chart is
 * told of the change; most callbacks return early when the value equals the mirror. The font is
 * kept as a WpfFont and as a RenderFont converted from it, and the color as a WPF Color and a
 * ColorRD. SetColor and the font methods keep each pair in step. Construction sets up a default
 * font and black, and deserialization rebuilds the ColorRD from the stored WPF color.
 */
using ElvaRo.RenderingDefinitions;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;

namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// Contour Line Label settings.
    /// </summary>
    [Serializable]
    [Description("Contour Line Label settings.")]
    public class ContourLineLabels : ChartNode
    {
        /// <summary>
        /// Mirror of Visible; OnVisibleChanged compares against it so that setting the same value
        /// twice sends no second notification.
        /// </summary>
        internal bool m_bVisible;

        /// <summary>
        /// Serialized WPF color; m_colorRD is always derived from it through SetColor.
        /// </summary>
        internal System.Windows.Media.Color m_colorUI;
        /// <summary>
        /// Not serialized; it is derived from m_fontRef by ColorConversion.ToRenderFont or built
        /// from RenderFontDefaults.
        /// </summary>
        [NonSerialized()]
        internal RenderFont m_renderFont;

        /// <summary>
        /// The WpfFont in use; CreateDefaultFont and SetFont dispose the previous instance before
        /// replacing it, and Dispose(true) disposes it.
        /// </summary>
        internal WpfFont m_fontRef;

        /// <summary>
        /// Creates a detached node by passing a null owner to the main constructor.
        /// </summary>
        public ContourLineLabels()
            : this(null)
        {

        }

        /// <summary>
        /// Mirror of LabelsNumberFormat, used only for the equality check in
        /// OnLabelsNumberFormatChanged.
        /// </summary>
        internal string m_strLabelsNumberFormat = StringResources.GetString(30171);

        /// <summary>
        /// Not serialized, so OnDeserialized recomputes it from m_colorUI.
        /// </summary>
        [NonSerialized()]
        internal ColorRD m_colorRD = ColorRD.Black;
        
        /// <summary>
        /// Create ContourLineLabels, a part of ChartingMVVM.NET
        /// </summary>
        /// <param name="owner">null for detached element</param>
        public ContourLineLabels(ChartNode owner) : base(owner)
        {
            Initialize();

        }
        /// <summary>
        /// The font is created before the color is set, and SetCurrentValue then pushes m_colorUI
        /// into the Color property so the property and the field agree.
        /// </summary>
        private void Initialize()
        {
            CreateDefaultFont();
            SetColor(ColorConversion.ToWpfColor(ColorRD.Black));

            this.SetCurrentValue(ContourLineLabels.ColorProperty, m_colorUI);
        }

        /// <summary>
        /// The font is disposed only on explicit disposal; both references are cleared in either
        /// case so the node keeps no font afterwards.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_fontRef != null) { m_fontRef.Dispose(); }
            }
            m_fontRef = null;
            m_renderFont = null;


            base.Dispose(disposing);
        }
        /// <summary>
        /// Builds a RenderFont from defaults, wraps it as a WpfFont tied to this node, and
        /// publishes it through FontProperty. Because m_fontRef is assigned first, OnFontChanged
        /// sees the same non-null instance and returns without raising OnNodeChanged.
        /// </summary>
        private void CreateDefaultFont()
        {
            if (m_fontRef != null) { m_fontRef.Dispose(); }
            m_renderFont = RenderFontFactory.Create(RenderFontDefaults.Default);
            m_fontRef = ColorConversion.ToWpfFont(m_renderFont, this);
            this.SetCurrentValue(ContourLineLabels.FontProperty, m_fontRef);
        }
        /// <summary>
        /// Disposes the old font only when a different instance is passed in, so passing the
        /// current font does not dispose the font being kept.
        /// </summary>
        private void SetFont(WpfFont font)
        {
            if ((m_fontRef != null) && (m_fontRef != font)) { m_fontRef.Dispose(); }
            m_fontRef = font;
            m_renderFont = ColorConversion.ToRenderFont(m_fontRef);

            // If the font cannot be converted to a RenderFont, a default font replaces it, so
            // m_renderFont is not left null.
            if (m_renderFont == null)
            {
                CreateDefaultFont();
            }
        }

        /// <summary>
        /// The only place both color fields are written together, keeping the render color equal to
        /// the UI color.
        /// </summary>
        private void SetColor(System.Windows.Media.Color color)
        {
            m_colorUI = color;
            m_colorRD = ColorConversion.ToColorRD(m_colorUI);
        }
        #region serialization
        /// <summary>
        /// Runs after the serialized fields are restored; m_colorRD is not serialized, so it would
        /// otherwise be left unset.
        /// </summary>
        [OnDeserialized()]
        private void OnDeserialized(StreamingContext context)
        {
            SetColor(m_colorUI);
        }
        #endregion serialization

        /// <summary>
        /// Convert object to string representation.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return "";
        }


        #region DependencyProperties
        /// <summary>
        /// Gets or sets text visibility.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets text visibility. This is a dependency property.")]
        public bool Visible
        {
            get { return (bool)GetValue(ContourLineLabels.VisibleProperty); }
            set { SetValue(ContourLineLabels.VisibleProperty, value); }
        }

        /// <summary>
        /// Gets or sets title font.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets title font. This is a dependency property.")]
        public WpfFont Font
        {
            get { return (WpfFont)GetValue(ContourLineLabels.FontProperty); }
            set { SetValue(ContourLineLabels.FontProperty, value); }
        }

        /// <summary>
        /// Gets or sets color.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets color. This is a dependency property.")]
        public System.Windows.Media.Color Color
        {
            get { return (System.Windows.Media.Color)GetValue(ContourLineLabels.ColorProperty); }
            set { SetValue(ContourLineLabels.ColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets labels number format.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets labels number format. This is a dependency property.")]
        public string LabelsNumberFormat
        {
            get { return (string)GetValue(ContourLineLabels.LabelsNumberFormatProperty); }
            set { SetValue(ContourLineLabels.LabelsNumberFormatProperty, value); }
        }

        /// <summary>
        /// Visible Dependency Property
        /// </summary>
        public static readonly DependencyProperty VisibleProperty =
            DependencyProperty.Register(StringResources.GetString(29727), typeof(bool), typeof(ContourLineLabels), new PropertyMetadata(false, OnVisibleChanged));

        /// <summary>
        /// Static callback for VisibleProperty; d is always a ContourLineLabels because the
        /// property is registered on that type.
        /// </summary>
        internal static void OnVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ContourLineLabels labels = (ContourLineLabels)d;
            bool newValue = (bool)e.NewValue;
            if (labels.m_bVisible == newValue) { return; }
            labels.m_bVisible = newValue;
            labels.OnNodeChanged(0u, null);
        }

        /// <summary>
        /// Font Dependency Property
        /// </summary>
        public static readonly DependencyProperty FontProperty =
            DependencyProperty.Register(StringResources.GetString(29816), typeof(WpfFont), typeof(ContourLineLabels), new PropertyMetadata(null, OnFontChanged));

        /// <summary>
        /// First gives the current font this node as owner if it has none. It returns early only
        /// when the same non-null font is set again; a null value is not filtered out and still
        /// replaces both font fields and triggers a notification.
        /// </summary>
        internal static void OnFontChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ContourLineLabels labels = (ContourLineLabels)d;
            WpfFont newValue = (WpfFont)e.NewValue;
            if ((labels.m_fontRef != null) && (labels.m_fontRef.Owner == null)) { labels.m_fontRef.SetOwner(labels); }
            if ((labels.m_fontRef == newValue) && (newValue != null)) { return; }
            if (newValue != null) { newValue.SetOwner(labels); }
            labels.m_fontRef = newValue;
            labels.m_renderFont = ColorConversion.ToRenderFont(labels.m_fontRef);
            labels.OnNodeChanged(0u, null);
        }

        /// <summary>
        /// Color Dependency Property
        /// </summary>
        public static readonly DependencyProperty ColorProperty =
            DependencyProperty.Register(StringResources.GetString(29821), typeof(System.Windows.Media.Color), typeof(ContourLineLabels), new PropertyMetadata(System.Windows.Media.Colors.Black, OnColorChanged));

        /// <summary>
        /// Compares against m_colorUI, then updates both color fields through SetColor before
        /// notifying.
        /// </summary>
        internal static void OnColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ContourLineLabels labels = (ContourLineLabels)d;
            System.Windows.Media.Color newValue = (System.Windows.Media.Color)e.NewValue;
            if (labels.m_colorUI == newValue) { return; }
            labels.SetColor(newValue);
            labels.OnNodeChanged(0u, null);
        }

        /// <summary>
        /// LabelsNumberFormat Dependency Property
        /// </summary>
        public static readonly DependencyProperty LabelsNumberFormatProperty =
            DependencyProperty.Register(StringResources.GetString(29811), typeof(string), typeof(ContourLineLabels), new PropertyMetadata(StringResources.GetString(29766), OnLabelsNumberFormatChanged));

        /// <summary>
        /// String equality is by value, so assigning an equal format string causes no notification.
        /// </summary>
        internal static void OnLabelsNumberFormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ContourLineLabels labels = (ContourLineLabels)d;
            string newValue = (string)e.NewValue;
            if (labels.m_strLabelsNumberFormat == newValue) { return; }
            labels.m_strLabelsNumberFormat = newValue;
            labels.OnNodeChanged(0u, null);
        }
        #endregion
    }
  
}

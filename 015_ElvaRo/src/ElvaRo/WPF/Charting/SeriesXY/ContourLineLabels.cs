// ContourLineLabels: IntensitySeriesBase holds one (m_contourLabelsOptions) that the chart reads (LightningChart.IntensitySeries).
using ElvaRo.Common.InternalExtensions;
namespace ElvaRo.WPF.Charting
{

	/// <summary>
	/// Contour line labels class. 
	/// </summary>
	[System.Serializable()]
    [System.ComponentModel.Description("Contour Line Label settings.")]
    public class ContourLineLabels : ChartNode 
    {
        /// <summary>
        /// These fields cache the dependency property values. Each change callback compares against
        /// them and returns early when nothing changed, so SetProperty only runs on a real
        /// change.
        /// </summary>
        internal bool m_bVisible;
        internal System.Windows.Media.Color m_colorUI;
        [System.NonSerialized()]
        internal ElvaRo.RenderingDefinitions.SharedFont m_font;
        internal WpfFont m_fontRef;
        internal string m_strLabelsNumberFormat = "0.0"; // Default format.
        [System.NonSerialized()]
        internal ElvaRo.RenderingDefinitions.ColorRD m_color = ElvaRo.RenderingDefinitions.ColorRD.Black;

        public ContourLineLabels() : this(null) { }
        public ContourLineLabels(ChartNode owner) : base(owner)
        {
            this.Construct();
        }
        private void Construct()
        {
            // The font is created first. SetCurrentValue then writes the property without
            // replacing a binding or local value. Because m_colorUI already holds the new colour,
            // ColorChanged returns early.
            this.CreateFont();
            this.SetColor(ElvaRo.RenderingDefinitions.ColorRD.Black.ToPlatColor());
            this.SetCurrentValue(ColorProperty, this.m_colorUI);
        }

        /// <summary>
        /// The font is disposed only on the disposing path, but both references are cleared in
        /// every case.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.m_fontRef != null)
                {
                    this.m_fontRef.Dispose();
                }
            }
            this.m_fontRef = null;
            this.m_font = null;
            base.Dispose(disposing);
        }
        /// <summary>
        /// Creates default instances and references to font.
        /// </summary>
        private void CreateFont()
        {
            // The previous per-instance font is disposed before it is replaced.
            if (this.m_fontRef != null)
            {
                this.m_fontRef.Dispose();
            }
            this.m_font = DefaultFonts.Create(FontUsage.ContourLineTextStyle);
            this.m_fontRef = this.m_font.ToPlatFont(this); // DefaultFonts's font is equal for all charts using default.. caused font garbage after deleting this chart if not creating new instance for this chart 
            // This triggers FontChanged. That callback assigns an owner and then returns early,
            // because m_fontRef is already this value.
            this.SetCurrentValue(FontProperty, this.m_fontRef);
        }
        private void SetFont(WpfFont value)
        {
            if (this.m_fontRef != null && this.m_fontRef != value)
            {
                this.m_fontRef.Dispose();
            }
            this.m_fontRef = value;
            this.m_font = this.m_fontRef.ToSharedFont();
            // If the given font yields no shared font, this falls back to a fresh default.
            if (this.m_font == null)
            {
                this.CreateFont(); //Use default instead.
            }
        }
        private void SetColor(System.Windows.Media.Color color)
        {
            this.m_colorUI = color;
            this.m_color = this.m_colorUI.ToColorRD();
        }

        [System.Runtime.Serialization.OnDeserialized()]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // Recomputes m_color, which is not serialized, from the restored m_colorUI.
            this.SetColor(this.m_colorUI); //Create LC layer color.
        }

        public override string ToString()
        {
            return "";
        }


        internal static void VisibleChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            ContourLineLabels x = (ContourLineLabels)d;
            bool value = (bool)e.NewValue;
            if (x.m_bVisible == value) return;
            x.m_bVisible = value;
            x.SetProperty(0);
        }
        internal static void FontChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            ContourLineLabels x = (ContourLineLabels)d;
            WpfFont value = (WpfFont)e.NewValue;
            // The owner is assigned before the early return below, so a font set through
            // SetCurrentValue also gets one.
            if (x.m_fontRef != null && x.m_fontRef.m_Parent == null)
            {
                x.m_fontRef.SetNewParent(x); //Allows WPF trigger properly, if defined default font.
            }
            if (x.m_fontRef == value && value != null) return; // in this case value was set by code, value not changed.
            if (value != null)
            {
                value.SetNewParent(x); //Allows WPF trigger properly, if defined default font.
            }
            x.m_fontRef = value;
            x.m_font = x.m_fontRef.ToSharedFont();
            x.SetProperty(0);
        }
        internal static void ColorChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            ContourLineLabels x = (ContourLineLabels)d;
            System.Windows.Media.Color value = (System.Windows.Media.Color)e.NewValue;
            if (x.m_colorUI == value) return;
            x.SetColor(value);
            x.SetProperty(0);
        }
        internal static void LabelsNumberFormatChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            ContourLineLabels x = (ContourLineLabels)d;
            string value = (string)e.NewValue;
            if (x.m_strLabelsNumberFormat == value) return;
            x.m_strLabelsNumberFormat = value;
            x.SetProperty(0);
        }




        static public readonly System.Windows.DependencyProperty VisibleProperty = System.Windows.DependencyProperty.Register("Visible", typeof(bool), typeof(ContourLineLabels), new System.Windows.PropertyMetadata(false, VisibleChanged));
        static public readonly System.Windows.DependencyProperty FontProperty = System.Windows.DependencyProperty.Register("Font", typeof(WpfFont), typeof(ContourLineLabels), new System.Windows.PropertyMetadata(null, FontChanged));
        static public readonly System.Windows.DependencyProperty ColorProperty = System.Windows.DependencyProperty.Register("Color", typeof(System.Windows.Media.Color), typeof(ContourLineLabels), new System.Windows.PropertyMetadata(System.Windows.Media.Colors.Black, ColorChanged));
        static public readonly System.Windows.DependencyProperty LabelsNumberFormatProperty = System.Windows.DependencyProperty.Register("LabelsNumberFormat", typeof(string), typeof(ContourLineLabels), new System.Windows.PropertyMetadata("0.0", LabelsNumberFormatChanged));

        [System.ComponentModel.Description("Gets or sets text visibility. This is a dependency property.")]
        public bool Visible
        {
            get { return (bool)this.GetValue(VisibleProperty); }
            set { this.SetValue(VisibleProperty, value); }
        }
        [System.ComponentModel.Description("Gets or sets title font. This is a dependency property.")]
        public WpfFont Font
        {
            get { return (WpfFont)this.GetValue(FontProperty); }
            set { this.SetValue(FontProperty, value); }
        }
        [System.ComponentModel.Description("Gets or sets color. This is a dependency property.")]
        public System.Windows.Media.Color Color
        {
            get { return (System.Windows.Media.Color)this.GetValue(ColorProperty); }
            set { this.SetValue(ColorProperty, value); }
        }
        [System.ComponentModel.Description("Gets or sets labels number format. This is a dependency property.")]
        public string LabelsNumberFormat
        {
            get { return (string)this.GetValue(LabelsNumberFormatProperty); }
            set { this.SetValue(LabelsNumberFormatProperty, value); }
        }
    }


}

// ContourLineLabels: the intensity series' contour label settings (IntensitySeriesBase.m_contourLabelsOptions, read by the intensity pass). On ChartNode: SetSubNodeOwners = ChangeParentChartNode, m_owner = m_Parent, InvalidateChart() =
// InvalidateChart(0u).
// Its font is a System.Drawing.Font (as TitleBase's m_fontRef: SharedFont through ChartExtensions.ToFontInfo/ToFont); the WPF font type does not load under Mono.
using ElvaRo.Common.InternalExtensions;
using static ElvaRo.RenderingDefinitions.MediaColorExtensions;
namespace ElvaRo.WinForms.Charting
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
        /// them and returns early when nothing changed, so InvalidateChart only runs on a real
        /// change.
        /// </summary>
        internal bool m_bVisible;
        internal System.Drawing.Color m_colorUI; // the WinForms UI colour
        [System.NonSerialized()]
        internal ElvaRo.RenderingDefinitions.SharedFont m_font;
        internal System.Drawing.Font m_fontRef;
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
            this.SetColor(ChartExtensions.ToColor(ElvaRo.RenderingDefinitions.ColorRD.Black));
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
            this.m_fontRef = ChartExtensions.ToFont(this.m_font, this); // DefaultFonts's font is equal for all charts using default.. caused font garbage after deleting this chart if not creating new instance for this chart 
            // This triggers FontChanged. That callback assigns an owner and then returns early,
            // because m_fontRef is already this value.
            this.SetCurrentValue(FontProperty, this.m_fontRef);
        }
        private void SetFont(System.Drawing.Font value)
        {
            if (this.m_fontRef != null && this.m_fontRef != value)
            {
                this.m_fontRef.Dispose();
            }
            this.m_fontRef = value;
            this.m_font = ChartExtensions.ToFontInfo(this.m_fontRef);
            // If the given font yields no shared font, this falls back to a fresh default.
            if (this.m_font == null)
            {
                this.CreateFont(); //Use default instead.
            }
        }
        private void SetColor(System.Drawing.Color color)
        {
            this.m_colorUI = color;
            this.m_color = ChartExtensions.ColorToRD(this.m_colorUI);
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


        internal static void VisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ContourLineLabels x = (ContourLineLabels)d;
            bool value = (bool)e.NewValue;
            if (x.m_bVisible == value) return;
            x.m_bVisible = value;
            x.InvalidateChart(0u);
        }
        internal static void FontChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ContourLineLabels x = (ContourLineLabels)d;
            System.Drawing.Font value = (System.Drawing.Font)e.NewValue;
            if (x.m_fontRef == value && value != null) return; // in this case value was set by code, value not changed.
            x.m_fontRef = value;
            x.m_font = ChartExtensions.ToFontInfo(x.m_fontRef);
            x.InvalidateChart(0u);
        }
        internal static void ColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ContourLineLabels x = (ContourLineLabels)d;
            System.Drawing.Color value = (System.Drawing.Color)e.NewValue;
            if (x.m_colorUI == value) return;
            x.SetColor(value);
            x.InvalidateChart(0u);
        }
        internal static void LabelsNumberFormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ContourLineLabels x = (ContourLineLabels)d;
            string value = (string)e.NewValue;
            if (x.m_strLabelsNumberFormat == value) return;
            x.m_strLabelsNumberFormat = value;
            x.InvalidateChart(0u);
        }




        static public readonly DependencyProperty VisibleProperty = DependencyProperty.Register("Visible", typeof(bool), typeof(ContourLineLabels), new PropertyMetadata(false, VisibleChanged));
        static public readonly DependencyProperty FontProperty = DependencyProperty.Register("Font", typeof(System.Drawing.Font), typeof(ContourLineLabels), new PropertyMetadata(null, FontChanged));
        static public readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(System.Drawing.Color), typeof(ContourLineLabels), new PropertyMetadata(System.Drawing.Color.Black, ColorChanged));
        static public readonly DependencyProperty LabelsNumberFormatProperty = DependencyProperty.Register("LabelsNumberFormat", typeof(string), typeof(ContourLineLabels), new PropertyMetadata("0.0", LabelsNumberFormatChanged));

        [System.ComponentModel.Description("Gets or sets text visibility. This is a dependency property.")]
        public bool Visible
        {
            get { return (bool)this.GetValue(VisibleProperty); }
            set { this.SetValue(VisibleProperty, value); }
        }
        [System.ComponentModel.Description("Gets or sets title font. This is a dependency property.")]
        public System.Drawing.Font Font
        {
            get { return (System.Drawing.Font)this.GetValue(FontProperty); }
            set { this.SetValue(FontProperty, value); }
        }
        [System.ComponentModel.Description("Gets or sets color. This is a dependency property.")]
        public System.Drawing.Color Color
        {
            get { return (System.Drawing.Color)this.GetValue(ColorProperty); }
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

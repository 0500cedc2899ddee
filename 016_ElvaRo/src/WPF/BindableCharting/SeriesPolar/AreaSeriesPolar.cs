using System;
using System.ComponentModel;
using System.Windows.Media;

using ElvaRo.RenderingDefinitions;
using ElvaRo.Common.InternalExtensions;

namespace ElvaRo.WPF.BindableCharting.SeriesPolar
{
    /// <summary>
    /// Series for polar chart.
    /// </summary>
    [Serializable]
    [Description("Area series for polar chart.")]
    public class AreaSeriesPolar: SeriesBasePolar
    {
        #region public members

        /// <summary>
        /// Fill color for UI.
        /// </summary>
        internal Color m_fillColorUI;
        /// <summary>
        /// Fill color.
        /// </summary>
        [NonSerialized]
        internal ColorRD m_fillColor = ColorRD.FromArgb(120, ColorRD.SteelBlue);

        /// <summary>
        /// Constructor.
        /// </summary>
        public AreaSeriesPolar()
        {
            // A parameterless construction used by serialization and designers. It still gets
            // every default, including the fill colour.
            Construct();
        }
        /// <summary>
        /// Construtor. 
        /// </summary>
        /// <param name="owner">Owner View.</param>
        /// <param name="axisPolar">Axis to attach new series on.</param>
        public AreaSeriesPolar(ElvaRo.WPF.BindableCharting.Views.ViewPolar.ViewPolar owner, ElvaRo.WPF.BindableCharting.Axes.AxisPolar axisPolar) : base(owner, axisPolar)
        {
            Construct();
        }
        /// <summary>
        /// Constructor.
        /// </summary>
        protected override void Construct()
        {
            base.Construct();
            // Runs after base.Construct so the fill colour is set together with the base defaults.
            // It syncs the UI colour with the default render colour.
            SetFillColor(m_fillColor.ToPlatColor());
            // The field is set before the property, so FillColorPropertyChanged returns early.
            SetCurrentValue(FillColorProperty, m_fillColorUI);
        }

        /// <summary>
        /// Fill color.
        /// </summary>
        [Description("Area fill color.")]
        public Color FillColor
        {
            get { return (Color)GetValue(FillColorProperty); }
            set { SetValue(FillColorProperty, value); }
        }

        /// <summary>
        /// Identifies FillColor dependency property (the chart's polar drawing reads it: LanneRen.SetTheme, LightningChart.cs).
        /// </summary>
        public static readonly System.Windows.DependencyProperty FillColorProperty = System.Windows.DependencyProperty.Register("FillColor", typeof(Color), typeof(AreaSeriesPolar),
            new System.Windows.PropertyMetadata(Color.FromArgb(120, System.Windows.Media.Colors.SteelBlue.R, System.Windows.Media.Colors.SteelBlue.G,
                System.Windows.Media.Colors.SteelBlue.B), FillColorPropertyChanged));

        internal static void FillColorPropertyChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            AreaSeriesPolar source = (AreaSeriesPolar)d;
            Color color = (Color)e.NewValue;
            if (source.m_fillColorUI == color)
                return;
            // The render colour is always derived from the UI colour, so the two never drift
            // apart.
            source.SetFillColor(color);
            source.InvalidateChart(48u);
        }
        /// <summary>
        /// Sets fill color.
        /// </summary>
        /// <param name="color">New color.</param>
        private void SetFillColor(Color color)
        {
            m_fillColorUI = color;
            // Both fields are always set together, so the render colour matches the UI colour.
            m_fillColor = m_fillColorUI.ToColorRD();
        }
        /// <summary>
        /// Disposes the series.
        /// </summary>
        /// <param name="disposing">True if disposing is called.</param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);  
        }
        /// <summary>
        /// Loading control.
        /// </summary>
        /// <param name="context">Streaming context.</param>
        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // m_fillColor is not serialized. It is rebuilt from the serialized UI colour after
            // loading.
            SetFillColor(m_fillColorUI);
        }
        /// <summary>
        /// Converts to string.
        /// </summary>
        /// <returns>Converted string.</returns>
        public override string ToString()
        {
            // An empty string is returned, so the series shows no text in lists.
            return "";
        }
        #endregion

    }
}

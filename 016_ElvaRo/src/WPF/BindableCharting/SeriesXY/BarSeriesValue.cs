using System;
using System.ComponentModel;

namespace ElvaRo.WPF.BindableCharting.SeriesXY
{
    /// <summary>
    /// One bar of a bar series: its location on the category axis, its value and its label text.
    /// </summary>
    [Serializable]
    [Description("Bar series value: location, value and label text.")]
    public struct BarSeriesValue
    {
        /// <summary>Location on the category axis.</summary>
        [Description("Location on the category axis.")]
        public double Location;

        /// <summary>Value of the bar.</summary>
        [Description("Value of the bar.")]
        public double Value;

        /// <summary>Label text of the bar.</summary>
        [Description("Label text of the bar.")]
        public string Text;

        /// <summary>Measured label text (LightningChart.BarSeriesVerticalGdi measures it again when the font size changes).</summary>
        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.RectangleRD m_rectText;

        /// <summary>Font size the label was last measured with.</summary>
        [NonSerialized]
        internal float m_fLastFontHeight;

        /// <summary>Screen rectangle of the bar for the data cursor; emptied when the bars are laid out again.</summary>
        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.RectangleRD m_rectDataCursor;
    }
}

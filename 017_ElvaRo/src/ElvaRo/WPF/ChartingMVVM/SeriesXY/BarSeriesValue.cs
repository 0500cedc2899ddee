// BarSeriesValue. The bar series and chart also keep each value's measured label rectangle and
// the font it was measured with (BarSeries, LightningChart.26), so those two fields stand here too.
using System;
using System.ComponentModel;

namespace ElvaRo.WPF.ChartingMVVM.SeriesXY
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

        /// <summary>Measured label rectangle; Empty until the label is measured.</summary>
        internal ElvaRo.RenderingDefinitions.RectangleRD amzis;

        /// <summary>Font size that amzis was measured with (the chart compares it with the label font's size).</summary>
        internal float amzit;
    }
}

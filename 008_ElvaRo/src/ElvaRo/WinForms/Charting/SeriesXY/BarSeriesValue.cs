// BarSeriesValue. The bar series also keeps each value's measured bar rectangle and its position in the range (BarSeries.cs),
// so those two fields stand here too.
using System;
using System.ComponentModel;

namespace ElvaRo.WinForms.Charting.SeriesXY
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

        /// <summary>Measured bar rectangle; Empty until the bar is drawn.</summary>
        internal ElvaRo.RenderingDefinitions.RectangleRD m_rect;

        /// <summary>Position of the rectangle in the X range; -1 before it is computed.</summary>
        internal int m_nRectAsRangeXPosition;

        /// <summary>The label's measured rectangle and the font height it was measured with (m_rectText / m_fLastFontHeight; LanneRen.VerticalBars reads and writes them).</summary>
        [NonSerialized] internal ElvaRo.RenderingDefinitions.RectangleRD uuoqx;
        [NonSerialized] internal float uuoqy;
    }
}

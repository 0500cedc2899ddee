using System;
using System.ComponentModel;

namespace ElvaRo.WPF.Charting.SeriesXY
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

        // Label measure cache the chart keeps per value: the measured
        // text rectangle and the font size it was measured with.
        [NonSerialized]
        internal global::ElvaRo.RenderingDefinitions.RectangleRD rbkue;
        [NonSerialized]
        internal float rbkuf;
        /// <summary>Screen rectangle of the bar for the data cursor; emptied when the bars are laid out again.</summary>
        [NonSerialized]
        internal global::ElvaRo.RenderingDefinitions.RectangleRD m_rectDataCursor;
        /// <summary>Squared distance of the nearest highlight point; -1 until measured (BarSeries.LoadFromCSV resets it with
        /// m_rectDataCursor).</summary>
        [NonSerialized]
        internal float m_fNearestHighlightPointSq;
    }
}

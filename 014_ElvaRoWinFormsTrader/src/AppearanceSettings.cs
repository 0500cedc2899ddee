/*
 * Holds the colours used by chart and control parts as public fields with no logic of their own.
 * Every Color field starts as Color.Empty, and MovingAverageColors starts as null, until code
 * assigns them. Definitions.AppearanceSettings keeps one shared instance.
 * ValueLabel.SetValueLabelColor reads that instance for the border and text colours of value
 * labels.
 */
using System.Drawing;

namespace ElvaRo.WinForms.Trader
{
    /// <summary>
    /// Chart and control appearance settings
    /// </summary>
    /// <remarks>
    /// Use this to modify the control appearance individually
    /// </remarks>
    public class AppearanceSettings
    {
        /// <summary>
        /// Text colour of value labels on dark fills under the BrushedMetal, Paper and White
        /// appearances.
        /// </summary>
        public Color BackgroundColor;
        /// <summary>
        /// ValueLabel blends this colour toward black for the text on light value label fills.
        /// </summary>
        public Color ForegroundColor;
        public Color GraphBackgroundColor;
        public Color CandleUpColor;
        public Color CandleDownColor;
        public Color LineSeriesColor;
        public Color AreaFillColor;
        // Cursor
        public Color CursorLabelsFillColor;
        public Color CursorLabelsTextColor;
        public Color CursorHairCrossColor;
        // Axes
        public Color GridLineColor;
        /// <summary>
        /// Also the text colour of value labels on dark fills under any appearance other than
        /// BrushedMetal, Paper or White.
        /// </summary>
        public Color AxisLabelsColor;
        public Color AxisMajorTicksColor;
        public Color AxisMinorTicksColor;
        public Color CursorTrackingPointColor;
        public Color AxisColor;
        public Color AxisTitleColor;
        // Graph area
        public Color GraphBorderColor;
        // Chart title
        public Color ChartTitleColor;
        // Indicators
        public Color[] MovingAverageColors;
        public Color MovingAverageBlendColor;

        public Color OverlayLineColor;
        public Color RsiColor;
        public Color RsiLowColor;
        public Color RsiHighColor;
        public Color VolumeIndicatorColor;
        public Color MacdBaseLineColor;
        public Color MacdHistogramPositiveStrong;
        public Color MacdHistogramPositiveWeak;
        public Color MacdHistogramNegativeStrong;
        public Color MacdHistogramNegativeWeak;
        public Color BollingerBandFillColor;
        public Color BollingerBandLineColor;
        // Drawing tools
        public Color DrawingToolFillColor;
        // UI
        public Color UITextColor;
        /// <summary>
        /// Border colour of every value label, whatever its fill colour.
        /// </summary>
        public Color UIButtonColor;
        // Context menu
        public Color MenuBackground;
        public Color MenuForeground;
        public Color MenuButtonSelection;
        public Color MenuBorder;
        public Color MenuSelection;
        public Color MenuSelectionBorder;
        public Color MenuSelectionText;

        public Color BasicLine;
        public Color HistogramStandard;
        public Color IndicatorBlue;
        public Color IndicatorCyan;
        public Color IndicatorGreen;

        public Color IndicatorOrange;
        public Color IndicatorPale;
        public Color IndicatorRed;
        public Color IndicatorSignalDark;
        public Color IndicatorSignalLight;

        public Color MovingAverageBlue;
        public Color MovingAverageCyan;
        public Color MovingAveragePink;
        public Color MovingAverageYellow;

        public Color OverlayPale;
        public Color LowerLine;
        public Color UpperLine;
    }
}

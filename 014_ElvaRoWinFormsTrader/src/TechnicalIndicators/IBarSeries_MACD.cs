/*
 * Declares what a MACD indicator exposes about its histogram bars: setting and estimating width,
 * title and color, an activity flag and the bar data.
 */
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.SeriesXY;

namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
    internal interface IBarSeries_MACD
    {
        void SetLineWidth(float width);
        float GetCorrentWidth();
        void SetTitle(System.Drawing.Color color, string title);
        bool IsActive();
        LineCollectionData GetVerticalBarsData();
    }
}

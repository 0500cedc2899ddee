/*
 * Bundles X and Y double arrays with LineCollection arrays; nothing checks their lengths.
 */
using ElvaRo.WinForms.Charting.SeriesXY;

namespace WelveLio.Trading.WinForms
{
    internal class LineSeriesData
    {
        internal double[] XValues;
        internal double[] YValues;
        internal LineCollection[] LineCollections;
    }
}

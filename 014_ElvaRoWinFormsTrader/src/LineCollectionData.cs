/*
 * Groups x values, y values and LineCollection objects in one holder.
 */
using ElvaRo.WinForms.Charting.SeriesXY;

namespace ElvaRo.WinForms.Trader
{
    internal class LineCollectionData
    {
        internal double[] xValues;
        internal double[] yValues;
        internal LineCollection[] lineCollections;
    }
}

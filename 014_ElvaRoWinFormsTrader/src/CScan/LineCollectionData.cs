/*
 * Bundles X and Y double arrays with LineCollection objects; nothing checks their lengths.
 */
using ElvaRo.WinForms.Charting.SeriesXY;

namespace CScan
{
    internal class LineCollectionData
    {
        internal double[] XValues;
        internal double[] YValues;
        internal LineCollection[] Lines;

        public LineCollectionData()
        {
        }
    }
}

using ElvaRo.WPF.Charting.SeriesXY;

namespace ElvaRo.WPF.Charting.SeriesXY
{
    internal class LineCollectionData
    {
        /// <summary>
        /// All three arrays start null, and nothing in this class ties their lengths together.
        /// </summary>
        internal double[] XValues;
        internal double[] YValues;

        internal LineCollection[] Lines;
    }
}

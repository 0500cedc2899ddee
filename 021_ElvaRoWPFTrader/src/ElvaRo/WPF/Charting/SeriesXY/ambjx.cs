using ElvaRo.WPF.Charting.SeriesXY;

namespace ElvaRo.WPF.Charting.SeriesXY
{
    internal class ambjx
    {
        /// <summary>
        /// All three arrays start null, and nothing in this class ties their lengths together.
        /// </summary>
        internal double[] bbiil;
        internal double[] bbiim;

        internal LineCollection[] bbiin;
    }
}

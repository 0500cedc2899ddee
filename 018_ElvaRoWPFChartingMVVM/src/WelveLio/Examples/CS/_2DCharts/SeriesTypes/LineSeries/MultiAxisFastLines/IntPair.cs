/*
 * Groups two mutable integers, with no logic beyond storing them.
 */
namespace WelveLio.Examples.CS._2DCharts.SeriesTypes.LineSeries.MultiAxisFastLines
{
    internal class IntPair
    {
        internal int first;
        internal int second;
        /// <summary>
        /// Sets nothing, so both fields start at zero.
        /// </summary>
        public IntPair()
        {
        }
    }
}

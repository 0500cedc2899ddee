using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using System.Threading.Tasks;

namespace ElvaRo.WinForms.Trader.Routines
{
    public partial class OhlcDataRoutines
    {
        /// <summary>
        /// Returns array of X-values of specified data as X-axis values
        /// </summary>
        /// <param name="data"></param>
        /// <param name="startIndex"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public static double[] GetXValuesAsXAxisValues(OhlcData[] data, AxisX xAxis, int startIndex, int count)
        {
            // count is clipped so that reading stops at the end of data.
            int maxValues = data.Length;
            if (startIndex + count > maxValues)
                count = maxValues - startIndex;
            double[] values = new double[count];
            // Each iteration writes only its own slot, so the parallel loop needs no locking. The
            // results keep the input order.
            Parallel.For(0, count, i => { values[i] = xAxis.DateTimeToAxisValue(data[startIndex + i].DateTime); });                
            return values;
        }

        /// <summary>
        /// Any field other than Open, High or Low returns Close.
        /// </summary>
        internal static double GetOhlcValue(ref StockSeriesData point, PriceChartOhlcField field)
        {
            if (field == PriceChartOhlcField.Open)
                return point.Open;
            else if (field == PriceChartOhlcField.High)
                return point.High;
            else if (field == PriceChartOhlcField.Low)
                return point.Low;
            else return point.Close;
        }
    }
}

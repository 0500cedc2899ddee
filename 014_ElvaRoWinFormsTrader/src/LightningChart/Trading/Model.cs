/*
 * Groups X and Y value arrays with an array of line collections from the charting library; it has
 * no methods, so other code fills and reads them.
 */
using System.Windows.Forms;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo;
using ElvaRo.WinForms.Charting;

namespace LightningChart.Trading
{
    class Model
    {
        internal double[] XArray;
        internal double[] YArray;
        internal LineCollection[] LineArray;
    }
}

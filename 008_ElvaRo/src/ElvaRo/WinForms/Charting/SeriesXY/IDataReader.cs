// IDataReader, with the member names the chart calls.
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Views;
using System.ComponentModel;
using System.Linq;

namespace ElvaRo.WinForms.Charting.SeriesXY
{
    interface IDataReader
    {
        /// <summary>
        /// Index i is taken to run from 0 to getPointCount() - 1; getX and getY are read as a pair
        /// for the same i.
        /// </summary>
        double ycjiy(int i);
        double ycjiz(int i);
        int ycjja();
    }
}

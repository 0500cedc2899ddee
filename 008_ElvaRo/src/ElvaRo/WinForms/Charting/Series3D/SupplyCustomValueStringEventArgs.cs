/*
 * Event data holding a series, a value that starts as NaN, and its text, which starts empty.
 */
namespace ElvaRo.WinForms.Charting.Series3D
{
    public class SupplyCustomValueStringEventArgs : ChartEventArgs
    {
        public SeriesBase3D Series;
        public double Value = double.NaN;
        public string ValueAsString = "";
    }
}

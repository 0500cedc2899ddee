/*
 * Event data carrying a 3D series, a value that defaults to NaN, and a settable string form of
 * that value.
 */
namespace ElvaRo.WPF.ChartingMVVM.Series3D
{
    public class SupplyCustomValueStringEventArgs : ChartEventArgs
    {
        public SeriesBase3D Series;
        public double Value = double.NaN;
        public string ValueAsString = StringTable.Get(60423);

        public SupplyCustomValueStringEventArgs()
        {
        }
    }
}

/*
 * Event data giving a surface series and its new column and row indices.
 */
namespace ElvaRo.WinForms.Charting.Series3D
{
    public class TraceCellChangedEventArgs : ChartEventArgs
    {
        public int NewColumn;
        public int NewRow;
        public SurfaceSeries3DBase Series;
    }
}

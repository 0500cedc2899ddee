/*
 * Event data giving a surface series and the column and row of its new trace cell.
 */
namespace ElvaRo.WPF.ChartingMVVM.Series3D
{
    public class TraceCellChangedEventArgs : ChartEventArgs
    {
        public int NewColumn;
        public int NewRow;
        public SurfaceSeries3DBase Series;

        public TraceCellChangedEventArgs()
        {
        }
    }
}

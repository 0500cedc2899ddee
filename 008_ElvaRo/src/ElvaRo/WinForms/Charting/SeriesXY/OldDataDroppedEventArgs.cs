/*
 * Abstract base for event arguments carrying two X values, both NaN until a subclass or caller
 * sets them.
 */
namespace ElvaRo.WinForms.Charting.SeriesXY
{
    public abstract class OldDataDroppedEventArgs : ChartEventArgs
    {
        public double DroppedBeforeX = double.NaN;
        public double ExistingDataPointMinX = double.NaN;

        protected OldDataDroppedEventArgs()
        {
        }
    }
}

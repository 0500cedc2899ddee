/*
 * Exposes indexed reads of X and Y values and a count of actual points.
 */
namespace ElvaRo.WPF.BindableCharting.SeriesXY
{
    internal interface IDataReader
    {
        double GetXAtIndex(int index);
        double GetYAtIndex(int iNearestIndex);
        int ActualPointCount();
    }
}

// Missing resource, filled in its plainest working form: BarSeries3D reads these three texts from a class
// Strings. BarSeries3D_AddPointsFailed says what its one use (the OutOfMemoryException while growing the
// values buffer in AddValues) reports.

namespace ElvaRo.WPF.Charting.Series3D
{
    internal static class Strings
    {
        internal const string BarSeries3D_Value = "-";
        internal const string BarSeries3D_Title = "Bar series";
        internal const string BarSeries3D_AddPointsFailed = "Unable to allocate memory for the added bar values.";
    }
}

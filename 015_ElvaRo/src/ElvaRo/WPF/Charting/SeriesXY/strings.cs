// Missing resource, filled in its plainest working form: Band reads its default title text ("Band") from a class
// strings.

namespace ElvaRo.WPF.Charting.SeriesXY
{
    internal static class strings
    {
        internal const string S_titleBand = "Band";
    }
}

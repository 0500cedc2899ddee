// Missing resource, filled in its plainest working form: Band reads its default title text from a class
// strings that no part declares. The value is 016 Band's twin literal (CreateTitle: "Band").

namespace ElvaRo.WPF.Charting.SeriesXY
{
    internal static class strings
    {
        internal const string S_titleBand = "Band";
    }
}

// Stand-in for the hidden-string table StringTable that the chart files call: it
// decodes nothing and returns a token made from the id or the entry's name, unique per entry.

namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// Lookup of the hidden strings by id or by name.
    /// </summary>
    internal static class StringTable
    {
        internal static string Get(int id) { return "[" + id + "]"; }

        internal static string GetString(int id) { return Get(id); }

        internal static string mudtt(int id) { return Get(id); }

        internal static string anfys(int id) { return Get(id); }

        internal static string ZoomBarChartName { get { return "[ZoomBarChartName]"; } }

        internal static string ZoomBarTitle { get { return "[ZoomBarTitle]"; } }

        internal static string ZoomBarMarkerResource { get { return "[ZoomBarMarkerResource]"; } }

        internal static string ChartExceptionInvalidAxisIndexForSeries { get { return "[ChartExceptionInvalidAxisIndexForSeries]"; } }
    }
}

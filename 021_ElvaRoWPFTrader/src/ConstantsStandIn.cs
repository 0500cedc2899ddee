// Stand-in for the string table Constants that ChartRoutines and Heatmap read (GetString by
// StringID and the Y-axis label texts). The class is missing from this part; this one takes its
// place. It decodes nothing: each text is a token made from its id or member name.
namespace ElvaRo.WPF.Trader
{
    internal static class Constants
    {
        internal enum StringID
        {
            Heatmap
        }

        internal const string YAxisLabelXiBXXXXXXXX = "[YAxisLabelXiBXXXXXXXX]";
        internal const string YAxisLabelXiMXXXXXX = "[YAxisLabelXiMXXXXXX]";
        internal const string YAxisLabelXiKXXXX = "[YAxisLabelXiKXXXX]";
        internal const string YAxisLabelXiXXX = "[YAxisLabelXiXXX]";

        /// <summary>
        /// Returns the token "[id]" in place of the text.
        /// </summary>
        internal static string GetString(StringID id)
        {
            return "[" + id + "]";
        }
    }
}

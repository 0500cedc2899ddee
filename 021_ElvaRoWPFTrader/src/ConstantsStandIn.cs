// Stand-in for the string table Constants that ChartRoutines, Heatmap and IchimokuCloud read
// (GetString by StringID, the Y-axis label texts and the Ichimoku series names). The class is
// missing; this one takes its place. It decodes nothing: each text is a token made
// from its id or member name.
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
        internal const string IchimokuCloudTitle = "[IchimokuCloudTitle]";
        internal const string IchimokuCloudName = "[IchimokuCloudName]";
        internal const string TenkanSenName = "[TenkanSenName]";
        internal const string KijunSenName = "[KijunSenName]";
        internal const string ChikouSpanName = "[ChikouSpanName]";
        internal const string SenkouSpanAName = "[SenkouSpanAName]";
        internal const string SenkouSpanBName = "[SenkouSpanBName]";

        /// <summary>
        /// Returns the token "[id]" in place of the text.
        /// </summary>
        internal static string GetString(StringID id)
        {
            return "[" + id + "]";
        }
    }
}

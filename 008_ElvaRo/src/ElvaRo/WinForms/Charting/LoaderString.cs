// Stand-in for the chart's resource-string loader (LoaderString.GetString(section, key), which LightningChart.HighLowRenderData's exception
// messages read): it returns a token made from its arguments, "[section.key]", and decodes or loads nothing.
namespace ElvaRo.WinForms.Charting
{
    internal static class LoaderString
    {
        internal static string GetString(string section, string key)
        {
            return "[" + section + "." + key + "]";
        }
    }
}

// The chart's localisation table (Localization.Strings), which View3D.cs reads for the default 3D axis titles and no part
// declares. The texts are 016 View3D.cs's same defaults, which it sets in plain text at the same places.
namespace ElvaRo.WinForms.Charting.Localization
{
    internal static class Strings
    {
        internal static string View3D_DefaultAxisXTitle { get { return "Primary X"; } }
        internal static string View3D_DefaultAxisX2Title { get { return "Secondary X"; } }
        internal static string View3D_DefaultAxisYTitle { get { return "Primary Y"; } }
        internal static string View3D_DefaultAxisY2Title { get { return "Secondary Y"; } }
        internal static string View3D_DefaultAxisZTitle { get { return "Primary Z"; } }
        internal static string View3D_DefaultAxisZ2Title { get { return "Secondary Z"; } }
    }
}

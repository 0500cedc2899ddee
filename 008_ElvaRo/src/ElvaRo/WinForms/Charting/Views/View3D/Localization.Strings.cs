// Stand-in for the chart's localized string table (Localization.Strings), which View3D.cs reads for the default 3D axis
// titles and no part declares. It decodes nothing: each entry returns a token made from its own name.
namespace ElvaRo.WinForms.Charting.Localization
{
    internal static class Strings
    {
        private static string Token(string name) { return "[" + name + "]"; }

        internal static string View3D_DefaultAxisXTitle { get { return Token("View3D_DefaultAxisXTitle"); } }
        internal static string View3D_DefaultAxisX2Title { get { return Token("View3D_DefaultAxisX2Title"); } }
        internal static string View3D_DefaultAxisYTitle { get { return Token("View3D_DefaultAxisYTitle"); } }
        internal static string View3D_DefaultAxisY2Title { get { return Token("View3D_DefaultAxisY2Title"); } }
        internal static string View3D_DefaultAxisZTitle { get { return Token("View3D_DefaultAxisZTitle"); } }
        internal static string View3D_DefaultAxisZ2Title { get { return Token("View3D_DefaultAxisZ2Title"); } }
    }
}

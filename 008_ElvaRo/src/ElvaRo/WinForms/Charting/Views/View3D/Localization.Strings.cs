// The chart's localisation table (Localization.Strings), which View3D.cs reads for the default 3D axis titles and
// View3D.7.cs for the legend box's series-type titles, and no part declares. The texts are 016's same defaults, which
// it sets in plain text at the same places (View3D.cs axis titles; LegendBox3D.cs category titles).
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
        internal static string LegendBox3DSeriesType_PointLine3D { get { return "Point line series"; } }
        internal static string LegendBox3DSeriesType_Bar3D { get { return "Bar series"; } }
        internal static string LegendBox3DSeriesType_SurfaceGrid3D { get { return "Surface grid series"; } }
        internal static string LegendBox3DSeriesType_SurfaceMesh3D { get { return "Surface mesh series"; } }
        internal static string LegendBox3DSeriesType_Waterfall3D { get { return "Waterfall series"; } }
    }
}

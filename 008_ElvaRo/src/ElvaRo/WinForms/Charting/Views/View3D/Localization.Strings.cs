// The chart's localisation table (Localization.Strings), which View3D.cs reads for the default 3D axis titles, the surface
// series for their default titles and the polar series/axis titles for theirs. The texts are the plain-text defaults (View3D.cs
// axis titles; LegendBox3D.cs category titles).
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
        // The surface series' default titles (SurfaceGridSeries3D/SurfaceMeshSeries3D Init).
        internal static string ov_StandardSurfaceGridSeriesName { get { return "Surface grid"; } }
        internal static string ov_StandardSurfaceMeshSeriesName { get { return "Surface mesh"; } }
        // Polar and axis defaults (IntensityGridSeriesPolar.Construct, Sector, AxisXTitle).
        internal static string LegendItemDefaultTitleIntensityGridPolarSeries { get { return "Intensity grid"; } }
        internal static string PolarSector_DefaultTitle { get { return "Sector"; } }
        internal static string PolarView_IndexError { get { return "Invalid polar axis index"; } }
        internal static string AxisX_DefaultTitle { get { return "X-Axis"; } }
        // The pie slice's default title (PieSlice.Init_PieSlice).
        internal static string PieSliceTitle { get { return "PieSlice"; } }
    }
}

// Written from its callers (PolarSectorTitle.cs): declared nowhere in any part; only what they use.
namespace ElvaRo.WinForms.Charting.Titles
{
    internal enum ResourcesRD
    {
        OverlayElementTitle,
        PolarSectorTitle,
        PolygonSeriesTitle
    }
}

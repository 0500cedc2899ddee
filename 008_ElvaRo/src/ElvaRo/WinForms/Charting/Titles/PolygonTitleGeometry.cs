// Written from its callers (PolygonSeriesTitle.cs): declared nowhere in any part; only what they use.
namespace ElvaRo.WinForms.Charting.Titles
{
    internal class PolygonTitleGeometry
    {
    }
}

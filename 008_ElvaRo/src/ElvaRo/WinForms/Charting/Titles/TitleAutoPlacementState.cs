// Written from its callers (PolygonSeriesTitle.cs, SeriesTitle.cs): declared nowhere in any part; only what they use.
namespace ElvaRo.WinForms.Charting.Titles
{
    internal enum TitleAutoPlacementState
    {
        None
    }
}

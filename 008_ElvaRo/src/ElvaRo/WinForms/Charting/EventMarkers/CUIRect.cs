// Written from its callers (ChartEventMarker.cs): declared nowhere in any part; only what they use.
namespace ElvaRo.WinForms.Charting.EventMarkers
{
    internal struct CUIRect
    {
    }
}

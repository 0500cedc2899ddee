// Written from its callers: declared nowhere in any part; only what they use.
namespace ElvaRo.WinForms.Charting.Maps
{
    internal struct PointBD
    {
    }
}

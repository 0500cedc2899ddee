// Written from its callers (LineSeriesCursor_Fields.cs): declared nowhere in any part; only what they use.
namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
    internal struct RuntimeDIProps
    {
    }
}

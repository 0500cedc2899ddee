// Written from its callers (GridOptions.cs): declared nowhere in any part; only what they use.
namespace ElvaRo.WinForms.Charting
{
    internal enum GridlineLevel
    {
        None
    }
}

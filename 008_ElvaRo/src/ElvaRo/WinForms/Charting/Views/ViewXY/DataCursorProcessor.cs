// Written from its callers (ViewXY.cs): declared nowhere in any part; only what they use.
namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
    internal class DataCursorProcessor
    {
    }
}

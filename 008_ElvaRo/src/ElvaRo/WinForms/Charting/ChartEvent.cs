// Written from its callers (LanneRen.cs): declared nowhere in any part; only what they use.
namespace ElvaRo.WinForms.Charting
{
    internal class ChartEvent
    {
    }
}

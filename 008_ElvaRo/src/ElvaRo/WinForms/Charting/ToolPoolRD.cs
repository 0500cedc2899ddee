// Written from its callers (LightningChart.13.cs): declared nowhere in any part; only what they use.
namespace ElvaRo.WinForms.Charting
{
    internal class ToolPoolRD
    {
    }
}

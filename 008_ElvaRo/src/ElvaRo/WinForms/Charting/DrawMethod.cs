// Written from its callers (LightningChart.23.cs): declared nowhere in any part; only what they use.
namespace ElvaRo.WinForms.Charting
{
    internal enum DrawMethod
    {
        Internal
    }
}

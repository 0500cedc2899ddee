// Written from its callers (PersistentSeriesRenderingLayerBase.cs): declared nowhere in any part; only what they use.
namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
    internal class MemCanvas
    {
    }
}

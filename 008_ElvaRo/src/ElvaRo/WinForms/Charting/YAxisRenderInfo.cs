// Written from its callers (LightningChart.5.cs): declared nowhere in any part; only what they use.
namespace ElvaRo.WinForms.Charting
{
    internal class YAxisRenderInfo
    {
        internal object m_tickStyleCache;
    }
}

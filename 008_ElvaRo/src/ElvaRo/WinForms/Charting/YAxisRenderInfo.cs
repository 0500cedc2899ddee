namespace ElvaRo.WinForms.Charting
{
    internal class YAxisRenderInfo
    {
        internal object m_tickStyleCache;
    }
}

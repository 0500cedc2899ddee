// Written from its callers (LanneRen.cs, ViewRoundBase.cs): declared nowhere in any part; only what they use.
namespace ElvaRo.WinForms.Charting
{
    internal class TitleRenderItem
    {
        internal object m_owner;
        internal object m_interactiveElement;
    }
}

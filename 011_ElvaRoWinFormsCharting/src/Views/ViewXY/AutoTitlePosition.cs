// Written from its callers (AutoLabelLocator.cs): declared nowhere in any part; only what they use. x/y are the locked title's
// axis values (BorderedFilledTitle.natzo = 016 m_pointLockedValuePosition, doubles).
namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
    internal class AutoTitlePosition
    {
        internal double x;
        internal double y;
    }
}

// Used by AutoLabelLocator.cs. x/y are the locked title's axis values (BorderedFilledTitle.natzo = m_pointLockedValuePosition,
// doubles).
namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
    internal class AutoTitlePosition
    {
        internal double x;
        internal double y;
    }
}

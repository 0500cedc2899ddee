// Written from its callers (AutoLabelLocator.cs): declared nowhere in any part; only what they use.
namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
    internal class AutoTitlePosition
    {
        internal float x;
        internal float y;
    }
}

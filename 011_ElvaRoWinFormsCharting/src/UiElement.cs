// Written from its callers (LegendBox.cs): declared nowhere in any part; only what they use (the base constructor LegendBox chains to;
// nothing reads the node or the settings back, so none is kept).
namespace ElvaRo.WinForms.Charting
{
    internal abstract class UiElement
    {
        internal UiElement(IChartNode parentNode, IUiSettings parentUI)
        {
        }
    }
}

// The base constructor LegendBox chains to (LegendBox.cs); nothing reads the node or the settings back, so none is kept.
namespace ElvaRo.WinForms.Charting
{
    internal abstract class UiElement
    {
        internal UiElement(IChartNode parentNode, IUiSettings parentUI)
        {
        }
    }
}

// Written from its callers (LegendBox.cs): declared nowhere in any part; only what they use.
namespace ElvaRo.WinForms.Charting
{
    internal abstract class UiElement
    {
    }
}

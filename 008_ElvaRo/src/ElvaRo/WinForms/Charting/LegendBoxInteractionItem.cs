// Written from its callers (LayerImageData.cs, LegendBoxObject.cs): declared nowhere in any part; only what they use.
namespace ElvaRo.WinForms.Charting
{
    public enum LegendBoxInteractionItem
    {
        None,
        Title,
        Icon,
        CheckBox
    }
}

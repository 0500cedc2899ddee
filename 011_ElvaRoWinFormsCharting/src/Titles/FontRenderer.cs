// Written from its callers (AxisTitle.cs): declared nowhere in any part; only what they use.
namespace ElvaRo.WinForms.Charting.Titles
{
    internal class FontRenderer
    {
    }
}

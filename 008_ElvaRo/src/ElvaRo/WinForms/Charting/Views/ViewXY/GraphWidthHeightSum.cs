// Written from its callers (ViewXY.14.cs): declared nowhere in any part; only what they use.
namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
    internal class GraphWidthHeightSum
    {
    }
}

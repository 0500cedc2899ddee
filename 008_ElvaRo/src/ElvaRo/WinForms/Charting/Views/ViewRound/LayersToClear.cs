// Written from its callers (ViewRoundBase.cs): declared nowhere in any part; only what they use.
namespace ElvaRo.WinForms.Charting.Views.ViewRound
{
    internal enum LayersToClear
    {
        All,
        Graphics
    }
}

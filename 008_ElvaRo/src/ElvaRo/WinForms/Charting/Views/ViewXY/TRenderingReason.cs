// Written from its callers (ViewXY.11.cs): declared nowhere in any part; only what they use.
namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
    internal enum TRenderingReason
    {
        None,
        NewData
    }
}

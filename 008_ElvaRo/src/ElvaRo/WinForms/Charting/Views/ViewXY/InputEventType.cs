// Written from its callers (ViewXY.3.cs): declared nowhere in any part; only what they use.
namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
    internal enum InputEventType
    {
        None,
        MouseMove,
        Scroll
    }
}

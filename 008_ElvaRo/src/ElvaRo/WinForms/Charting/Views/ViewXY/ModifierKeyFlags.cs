// Written from its callers (ViewXY.3.cs): declared nowhere in any part; only what they use.
namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
    [System.Flags]
    internal enum ModifierKeyFlags
    {
        None = 0,
        Shift = 1,
        Control = 2
    }
}

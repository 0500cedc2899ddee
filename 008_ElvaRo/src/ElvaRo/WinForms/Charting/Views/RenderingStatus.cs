// Written from its callers (ViewBase.cs): declared nowhere in any part; only what they use.
namespace ElvaRo.WinForms.Charting.Views
{
    [System.Flags]
    internal enum RenderingStatus
    {
        None = 0,
        LayoutDirty = 1
    }
}

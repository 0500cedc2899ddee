// Written from its callers (View3D.2.cs): declared nowhere in any part; only what they use.
namespace ElvaRo.WinForms.Charting.Views.View3D
{
    internal enum eFreeDrawDataRange
    {
        ALL,
        BITMAP
    }
}

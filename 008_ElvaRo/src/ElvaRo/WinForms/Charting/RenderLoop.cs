// Written from its callers (LanneRen.23.cs): declared nowhere in any part; only what they use.
namespace ElvaRo.WinForms.Charting
{
    internal enum RenderLoop
    {
        Normal
    }
}

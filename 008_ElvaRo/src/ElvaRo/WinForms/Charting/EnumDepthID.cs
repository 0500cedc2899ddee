// Written from its callers (LanneRen.41.cs): declared nowhere in any part; only what they use.
namespace ElvaRo.WinForms.Charting
{
    internal enum EnumDepthID
    {
        Back,
        Front
    }
}

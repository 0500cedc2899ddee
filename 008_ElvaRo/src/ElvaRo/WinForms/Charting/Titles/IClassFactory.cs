// Written from its callers (AxisTitle3D.cs, AxisXTitle.cs, MiniScaleTitle.cs): declared nowhere in any part; only what they use.
namespace ElvaRo.WinForms.Charting.Titles
{
    internal interface IClassFactory
    {
    }
}

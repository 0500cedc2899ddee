// Written from its callers (ViewPie3D.cs): declared nowhere in any part; only what they use.
namespace ElvaRo.WinForms.Charting.Views.ViewPie3D
{
    internal enum FreeDrawDataLevel
    {
        All,
        AxisTicksAndLabelsExcluded,
        Lowest
    }
}

// Written from its callers (View3D.6.cs): declared nowhere in any part; only what they use.
namespace ElvaRo.WinForms.Charting.Views.View3D
{
    internal class Graphic3D2DViewPosition
    {
        internal ElvaRo.RenderingDefinitions.PointFloat3D[] Corners;
    }
}

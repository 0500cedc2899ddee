using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting
{
    internal class OverlayGeometry
    {
        internal Alignment align;
        internal Alignment verticalAlign;
        internal PointFloat offset;
    }
}

// Written from its callers (LanneRen.42.cs): declared nowhere in any part; only what they use.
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

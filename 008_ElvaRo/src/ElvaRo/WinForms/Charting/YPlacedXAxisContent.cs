// Written from its callers (LanneRen.20.cs): declared nowhere in any part; only what they use.
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting
{
    internal class YPlacedXAxisContent
    {
        internal double m_dMin;
        internal double m_dMax;
        internal RectangleRD m_rectContentSide;
    }
}

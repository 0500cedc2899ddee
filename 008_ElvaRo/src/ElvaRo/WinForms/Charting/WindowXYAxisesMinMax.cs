// Written from its callers (LanneRen.33.cs): declared nowhere in any part; only what they use.
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting
{
    internal class WindowXYAxisesMinMax
    {
        internal double m_minX;
        internal double m_maxX;
        internal RectangleRD m_windowBounds;
    }
}

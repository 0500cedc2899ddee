using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting
{
    internal class AxisPositioningRectangle
    {
        internal int m_iFirstYAxisIndex;
        internal int m_iLastYAxisIndex;
        internal RectangleRD m_rect;
    }
}

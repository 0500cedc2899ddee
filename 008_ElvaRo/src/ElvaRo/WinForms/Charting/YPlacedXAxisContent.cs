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

// Written from its callers (AutoLabelLocator.cs): declared nowhere in any part; only what they use.
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Axes;

namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
    internal class SeriesTitleLocation
    {
        internal PointFloat[] m_pfLocationCandidates;
        internal PointDouble2D[] m_pfLocationCandidatesValues;
        internal PointDouble2D m_pointfAnchorCoord;
        internal int m_indexInUse;
        internal AxisX m_xAxis;
        internal AxisY m_yAxis;
        internal BatchTextDrawItem m_titleBorderedFilled;
        internal PointDouble2D m_currentLocationValue;
    }
}

// DrawGraphBackground, called between the margin rectangle and DrawGraphBorder (LightningChart.SmithAndViewXY:405 calls rbjvu()),
// and again before the map layers (LightningChart.MapLayers:925). Names: graph rectangle rbluo, inner rectangle rblup.
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.Charting
{
    partial class LightningChart
    {
        private void DrawGraphBackground()
        {
            if (m_viewXY != null)
            {
                // The graph fill is clipped to the inner rectangle. A null fill or the None style draws no background.
                if (m_viewXY.m_fillGraph != null && m_viewXY.m_fillGraph.m_enumStyle != RectFillStyle.None)
                    FillShape(new RectangleRD(m_viewXY.rbluo.X, m_viewXY.rbluo.Y, m_viewXY.rbluo.Width, m_viewXY.rbluo.Height),
                        m_viewXY.m_fillGraph, true, m_viewXY.rblup);
            }
        }

        // DrawGraphBackgroundGDI, the software-path counterpart (LanneRenNET:762 calls rbkbw()).
        private void DrawGraphBackgroundGDI()
        {
            this.RenderFill(new RectangleRD(m_viewXY.rbluo.X, m_viewXY.rbluo.Y,
                m_viewXY.rbluo.Width, m_viewXY.rbluo.Height), m_viewXY.m_fillGraph, true);
        }
    }
}

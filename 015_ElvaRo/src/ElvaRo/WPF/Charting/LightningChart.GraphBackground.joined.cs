// LightningChart.GraphBackground: joined from 016_ElvaRo/src/WPF/BindableCharting/LanneRen.19.cs and LightningChart.41.cs (the 016_ElvaRo flavour's
// DrawGraphBackground, which 016 LanneRen.13:241 calls between the margin rectangle and DrawGraphBorder where 015 LightningChart.10:405
// calls rbjvu(), and again before the map layers, LightningChart.15:925); 015 holds no copy. This flavour's names: graph rectangle
// rbluo (016 m_drawRoundGraphRect), inner rectangle rblup (016 m_drawRoundGraphRectInside), 016 DrawRectFill = 015 FillShape (4 args).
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

        // 016 LightningChart.41:707 DrawGraphBackgroundGDI (the software-path twin; 016 LightningChartWPFdotNET4:209 = LanneRenNET:762
        // rbkbw()); 016 DrawRectFillGDI = 015 RenderFill.
        private void DrawGraphBackgroundGDI()
        {
            this.RenderFill(new RectangleRD(m_viewXY.rbluo.X, m_viewXY.rbluo.Y,
                m_viewXY.rbluo.Width, m_viewXY.rbluo.Height), m_viewXY.m_fillGraph, true);
        }
    }
}

// DrawXGrid. Names: the X axis pass RenderAxisX (LightningChartDefinitions.cs), the view's graph rectangle rbluo.
using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.Axes;

namespace ElvaRo.WPF.Charting
{
    partial class LightningChart
    {
        private void DrawXGrid(AxisX axisX, int pageIndex, int pageCount, double xAxisMin, double xAxisMax, int axisIndex, AxisRange axisRange)
        {
            if (axisX.m_majorGrid == null || !axisX.m_majorGrid.m_bVisible) return;

            bool applyStencilMinor = false, drawLines = true;
            List<BatchTextDrawItem> batchListLabels = null, batchListGuideText = null, batchListScaleBreakText = null;

            // Anti-aliasing is toggled on then off, leaving it off for the grid lines. The first
            // call still runs any side effect it has in the renderer.
            m_rd.EnableAntiAlias(true);
            m_rd.EnableAntiAlias(false);
            RenderAxisX(axisX, pageIndex, pageCount, m_viewXY.m_iMarginTop, m_viewXY.rbluo.Height,
                axisIndex, xAxisMin, xAxisMax, false, false, applyStencilMinor, drawLines,
                false, ref batchListLabels, ref batchListGuideText, ref batchListScaleBreakText, true, axisRange);

            // With a scale break, the grid draw data built here is thrown away. The grids are
            // drawn elsewhere, but the text uses the full-page scale break calculation.
            if (axisRange != null && 0 <= axisRange.ScaleBreakIndex)
            {
                if (axisX.m_ddMajorGrid0 != null)
                {
                    global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref axisX.m_ddMajorGrid0);
                }
                if (axisX.m_ddMajorGrid1 != null)
                {
                    global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref axisX.m_ddMajorGrid1);
                }
            }
        }
    }
}

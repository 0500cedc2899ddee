// ChartTools members joined from 016_ElvaRo/src/WPF/BindableCharting (no 017/018 ChartTools piece holds them):
// FixDoubleValueToRange from 016 ChartTools.cs (018 Axes/AxisBase.CoerceMajorDiv, joined from 016's AxisBase, clamps with it);
// CalcPolyLineStyleDrawDataInfo(LineStyle) from 016 ChartTools.LineStyleInfo.cs (017 FreeformPointLineSeries.UpdateLinePen,
// first commit ChartTools.mttva(m_lineStyle), takes the line style's engine line info from it; this flavour's LineStyle keeps
// the joint mitering in m_lineState).
namespace ElvaRo.WPF.ChartingMVVM
{
    public partial class ChartTools
    {
        internal static void FixDoubleValueToRange(ref double value, double min, double max)
        {
            if (value < min)
                value = min;
            else if (value > max)
                value = max;
        }

        internal static ElvaRo.RenderingDefinitions.LineStyleDrawDataInfo CalcPolyLineStyleDrawDataInfo(LineStyle lineStyle)
        {
            var info = ElvaRo.RenderingEngine.RenderingEngineBase.CalcPolyLineStyleDrawDataInfo((float)lineStyle.m_dWidth,
                (ElvaRo.RenderingDefinitions.LinePattern)lineStyle.m_enumPattern, lineStyle.m_iPatternScale,
                (ElvaRo.RenderingDefinitions.LineAntialias)lineStyle.m_enumAntiAliasing,
                lineStyle.m_lineState);
            return info;
        }
    }
}

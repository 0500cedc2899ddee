// ChartTools members: FixDoubleValueToRange (Axes/AxisBase.CoerceMajorDiv clamps with it) and
// CalcPolyLineStyleDrawDataInfo(LineStyle) (FreeformPointLineSeries.UpdateLinePen takes the line style's engine line
// info from it; LineStyle keeps the joint mitering in m_lineState).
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

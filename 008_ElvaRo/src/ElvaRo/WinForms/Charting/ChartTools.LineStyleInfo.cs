// ChartTools.GetCustomLineStyle: the name FreeformPointLineSeries (p_updateLineStyleCustomizationStatus) calls; declared in no 008/011
// piece. Joined from 016_ElvaRo/src/WPF/BindableCharting/ChartTools.LineStyleInfo.cs CalcPolyLineStyleDrawDataInfo (016 SeriesBaseXY
// calls it at the same step): the line-style form of the core's RenderingEngineBase.CalcPolyLineStyleDrawDataInfo. 008's LineStyle holds
// the joint mitering as natjn (the engine's enum already).
namespace ElvaRo.WinForms.Charting
{
    public partial class ChartTools
    {
        internal static ElvaRo.RenderingDefinitions.LineStyleDrawDataInfo GetCustomLineStyle(LineStyle lineStyle)
        {
            return ElvaRo.RenderingEngine.RenderingEngineBase.CalcPolyLineStyleDrawDataInfo((float)lineStyle.m_dWidth,
                (ElvaRo.RenderingDefinitions.LinePattern)lineStyle.m_enumPattern, lineStyle.m_iPatternScale,
                (ElvaRo.RenderingDefinitions.LineAntialias)lineStyle.m_enumAntiAliasing,
                lineStyle.natjn);
        }
    }
}

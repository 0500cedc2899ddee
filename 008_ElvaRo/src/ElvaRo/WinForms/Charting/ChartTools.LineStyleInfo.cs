// ChartTools.GetCustomLineStyle: the name FreeformPointLineSeries (p_updateLineStyleCustomizationStatus) calls for
// CalcPolyLineStyleDrawDataInfo, the line-style form of the core's RenderingEngineBase.CalcPolyLineStyleDrawDataInfo. LineStyle holds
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

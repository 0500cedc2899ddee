// The line-style form of the engine's RenderingEngineBase.CalcPolyLineStyleDrawDataInfo (core, FastLine region),
// which takes the style's width, pattern, pattern scale, anti-aliasing and joint mitering.
// SeriesXY/FreeformPointLineSeries.CalcPolyLineStyleDrawDataInfo passes its LineStyle.
namespace ElvaRo.WPF.BindableCharting
{
    internal static partial class ChartTools
    {
        internal static ElvaRo.RenderingDefinitions.LineStyleDrawDataInfo CalcPolyLineStyleDrawDataInfo(LineStyle lineStyle)
        {
            return ElvaRo.RenderingEngine.RenderingEngineBase.CalcPolyLineStyleDrawDataInfo((float)lineStyle.m_dWidth,
                (ElvaRo.RenderingDefinitions.LinePattern)lineStyle.m_enumPattern, lineStyle.m_iPatternScale,
                (ElvaRo.RenderingDefinitions.LineAntialias)lineStyle.m_enumAntiAliasing,
                lineStyle.m_enumJointMitering);
        }
    }
}

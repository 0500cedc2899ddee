// ViewXY fields that the chart and the view set and read (also called by the scrambled names analv/analx/analy
// and by m_graphSegmentInfo/m_graphArea).
namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
    public partial class ViewXY
    {
        [System.NonSerialized]
        internal GraphSegmentInfo m_drawRoundGsdi;

        [System.NonSerialized]
        internal ElvaRo.RenderingDefinitions.RectangleRD m_drawRoundGraphRect;

        [System.NonSerialized]
        internal ElvaRo.RenderingDefinitions.RectangleRD m_drawRoundGraphRectInside;
    }
}

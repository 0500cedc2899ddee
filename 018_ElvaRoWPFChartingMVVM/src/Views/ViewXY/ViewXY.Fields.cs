// ViewXY fields that the chart and the view set and read and no piece of ViewXY declares (018 calls
// them by the scrambled names analv/analx/analy and by m_graphSegmentInfo/m_graphArea). Named as
// 016's copy of the same class names them.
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

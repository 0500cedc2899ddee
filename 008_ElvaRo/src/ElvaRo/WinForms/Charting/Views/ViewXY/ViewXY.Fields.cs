// ViewXY fields that the chart and the view read and no piece of ViewXY declares (008 calls them by
// their scrambled names natqy, natrb, natrc). Named as 016's copy of the same code names them.
namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
    public partial class ViewXY
    {
        internal GraphSegmentInfo m_drawRoundGsdi;
        internal ElvaRo.RenderingDefinitions.RectangleRD m_drawRoundGraphRect;
        internal ElvaRo.RenderingDefinitions.RectangleRD m_drawRoundGraphRectInside;
    }
}

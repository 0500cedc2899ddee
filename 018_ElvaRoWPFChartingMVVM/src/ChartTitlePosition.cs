// ChartTitlePosition, also named tasqb (amwkk = Location, amzke = TextVertAlign, amzkf = TextHorizAlign: CalculateTitlePosition(title,
// ref vertical, ref horizontal) fills them in that order); the chart caches one in m_titlePosition. Location is the engine's point, as
// the title's BatchTextDrawItem takes it.
namespace ElvaRo.WPF.ChartingMVVM
{
    internal class ChartTitlePosition
    {
        internal global::ElvaRo.RenderingDefinitions.PointFloat Location;

        internal Alignment TextVertAlign;

        internal Alignment TextHorizAlign;
    }
}

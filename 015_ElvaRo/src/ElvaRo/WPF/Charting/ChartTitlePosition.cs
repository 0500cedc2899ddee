// ChartTitlePosition: the chart's CalculateTitlePosition and CalculateTitlePositionGDI fill one, and the title
// drawing reads it (cached in m_titlePosition, null when it must be worked out again).
namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// Where the chart title is drawn, and how its text aligns there.
    /// </summary>
    internal class ChartTitlePosition
    {
        /// <summary>Title location.</summary>
        internal PointFloat Location;

        /// <summary>Vertical text alignment.</summary>
        internal Alignment TextVertAlign;

        /// <summary>Horizontal text alignment.</summary>
        internal Alignment TextHorizAlign;
    }
}

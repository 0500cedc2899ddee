// ChartTitlePosition (the chart calls it by a scrambled name): CalculateTitlePosition and CalculateTitlePositionGDI fill one,
// and the title drawing reads it (cached in m_titlePosition, null when it must be worked out again); the fields are those
// that they set.
namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Where the chart title is drawn, and how its text aligns there.
    /// </summary>
    internal class ChartTitlePosition
    {
        /// <summary>Title location.</summary>
        internal RenderingDefinitions.PointFloat Location;

        /// <summary>Vertical text alignment.</summary>
        internal Alignment TextVertAlign;

        /// <summary>Horizontal text alignment.</summary>
        internal Alignment TextHorizAlign;
    }
}

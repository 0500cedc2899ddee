// ChartTitlePosition: joined from 016_ElvaRo/src/WPF/BindableCharting/ChartTitlePosition.cs (the bindable flavour's copy); 008 calls it by a scrambled name and holds none.
// ChartTitlePosition: declared nowhere in the repository. The chart's CalculateTitlePosition and
// CalculateTitlePositionGDI fill one, and the title drawing reads it (cached in m_titlePosition, null
// when it must be worked out again); the fields are those that they set.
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

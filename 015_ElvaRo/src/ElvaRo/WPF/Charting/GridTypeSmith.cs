// GridTypeSmith: joined from 018_ElvaRoWPFChartingMVVM/src/GridTypeSmith.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 015 and 023 hold none.
namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// How to count smith grid lines.
    /// </summary>

    public enum GridTypeSmith
    {
        /// <summary>
        /// Find best grid distance with given line count.
        /// </summary>
        Distance,
        /// <summary>
        /// Set gird line counts.
        /// </summary>
        DivCount
    }
}

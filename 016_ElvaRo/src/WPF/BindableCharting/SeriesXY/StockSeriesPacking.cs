// Joined from 015_ElvaRo/src/ElvaRo/WPF/Charting/SeriesXY/StockSeriesPacking.cs (this flavour holds no copy), adapted to ElvaRo.WPF.BindableCharting.
// StockSeriesPacking: joined from 018_ElvaRoWPFChartingMVVM/src/Enums.2.cs (015 and 023 hold no copy).
namespace ElvaRo.WPF.BindableCharting
{
    /// <summary>
    /// On is 0 and Off is 1, so default(StockSeriesPacking) is On, unlike enums whose zero member
    /// means "off".
    /// </summary>
    public enum StockSeriesPacking : int
    {
        On,
        Off
    }
}

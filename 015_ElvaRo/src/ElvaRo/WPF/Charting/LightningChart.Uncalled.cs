// LightningChart: a member that nothing calls: moved verbatim from LightningChart.cs
// (ChartIsUptodate). No file in 015/023 (nor XAML, nor the programs) calls it, and the chart's rbjam is declared in no part.
// Kept out of the build (exclude.txt); the README names it as an uncalled member on names no part declares.
namespace ElvaRo.WPF.Charting
{
    public sealed partial class LightningChart
    {
        internal bool ChartIsUptodate()
        {
            // rbjam set means the chart still needs an update.
            return !rbjam;
        }

    }
}

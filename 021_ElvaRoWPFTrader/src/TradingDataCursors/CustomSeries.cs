using System.Windows.Media;
using ElvaRo.WPF.Charting.SeriesXY;

namespace ElvaRo.WPF.Trader.TradingDataCursors
{
    /// <summary>
    /// A custom data series that the data cursor tracks when a line collection carries one as its
    /// tag: the cursor asks whether it is grouped and for its sampled x values, y values and line
    /// collections, and gives it the tracked line's colour and value as its title. Only the members the cursor
    /// calls are declared; nothing creates one.
    /// </summary>
    internal class CustomSeries
    {
        private readonly bool group;

        private readonly LineCollectionData solveData = new LineCollectionData();

        internal bool IsGroup()
        {
            return group;
        }

        internal LineCollectionData GetSolveData()
        {
            return solveData;
        }

        internal Color TitleColor;

        internal string Title;

        internal void SetTitle(Color color, string title)
        {
            TitleColor = color;
            Title = title;
        }
    }
}

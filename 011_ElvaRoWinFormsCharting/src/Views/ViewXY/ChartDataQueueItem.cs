// Written from its callers (LineSeriesCursor.cs): declared nowhere in any part; only what they use.
namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
    internal class ChartDataQueueItem
    {
        internal LineSeriesCursor.PositionChangedEventHandler Handler;
        internal object[] Arguments;

        internal ChartDataQueueItem(LineSeriesCursor.PositionChangedEventHandler handler, object[] arguments)
        {
            Handler = handler;
            Arguments = arguments;
        }
    }
}

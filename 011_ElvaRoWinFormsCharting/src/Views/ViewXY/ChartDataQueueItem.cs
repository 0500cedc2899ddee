// Written from its callers (LineSeriesCursor.cs): declared nowhere in any part; only what they use.
namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
    internal class ChartDataQueueItem
    {
        internal PositionChangedEventHandler Handler;
        internal object[] Arguments;

        internal ChartDataQueueItem(PositionChangedEventHandler handler, object[] arguments)
        {
            Handler = handler;
            Arguments = arguments;
        }
    }
}

// BuiltInStrings (DataCursorXY reads it by name): the data cursor's result-table row labels (X, Y, value, colour, and the stock series' date,
// open, low, high, close, volume and transaction rows), from the property names in their plainest form.
namespace ElvaRo.WinForms.Charting.DataCursor
{
    internal static class BuiltInStrings
    {
        internal static string XAsString { get { return "X"; } }
        internal static string YAsString { get { return "Y"; } }
        internal static string ValueAsString { get { return "Value"; } }
        internal static string ColorAsString { get { return "Color"; } }
        internal static string DateTimeAsString { get { return "Date"; } }
        internal static string OpenAsString { get { return "Open"; } }
        internal static string LowAsString { get { return "Low"; } }
        internal static string HighAsString { get { return "High"; } }
        internal static string CloseAsString { get { return "Close"; } }
        internal static string VolumeAsString { get { return "Volume"; } }
        internal static string TransactionAsString { get { return "Transaction"; } }
    }
}

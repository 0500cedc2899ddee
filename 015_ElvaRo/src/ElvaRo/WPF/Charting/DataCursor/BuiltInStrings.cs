// BuiltInStrings: a stand-in, declared in no flavour (015, 018 and 008 DataCursorXY read it by name). It stands for the
// lookup that gave the data cursor's result-table row labels (X, Y, value, colour, and the stock series' date, open, low,
// high, close, volume and transaction rows). That lookup is missing, so each label here is a token made from its own
// name, not a recovered text.
namespace ElvaRo.WPF.Charting.DataCursor
{
    internal static class BuiltInStrings
    {
        private static string Token(string name)
        {
            return "[" + name + "]";
        }

        internal static string XAsString { get { return Token("XAsString"); } }
        internal static string YAsString { get { return Token("YAsString"); } }
        internal static string ValueAsString { get { return Token("ValueAsString"); } }
        internal static string ColorAsString { get { return Token("ColorAsString"); } }
        internal static string DateTimeAsString { get { return Token("DateTimeAsString"); } }
        internal static string OpenAsString { get { return Token("OpenAsString"); } }
        internal static string LowAsString { get { return Token("LowAsString"); } }
        internal static string HighAsString { get { return Token("HighAsString"); } }
        internal static string CloseAsString { get { return Token("CloseAsString"); } }
        internal static string VolumeAsString { get { return Token("VolumeAsString"); } }
        internal static string TransactionAsString { get { return Token("TransactionAsString"); } }
    }
}

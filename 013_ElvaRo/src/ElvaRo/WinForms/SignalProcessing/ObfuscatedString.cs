// Stand-in for the hidden-string lookup that AudioInput calls: it decodes nothing and returns a
// token made from the string's id, unique per id.

namespace ElvaRo.WinForms.SignalProcessing
{
    /// <summary>
    /// Lookup of the hidden strings by id.
    /// </summary>
    internal static class ObfuscatedString
    {
        internal const int StringType_20 = 20;
        internal const int StringType_21 = 21;
        internal const int StringType_22 = 22;
        internal const int StringType_23 = 23;
        internal const int StringType_24 = 24;
        internal const int StringType_25 = 25;
        internal const int StringType_26 = 26;
        internal const int StringType_27 = 27;
        internal const int StringType_28 = 28;
        internal const int StringType_29 = 29;
        internal const int StringType_30 = 30;
        internal const int StringType_31 = 31;
        internal const int StringType_32 = 32;
        internal const int StringType_33 = 33;
        internal const int StringType_34 = 34;
        internal const int StringType_35 = 35;
        internal const int StringType_36 = 36;
        internal const int StringType_37 = 37;
        internal const int StringType_38 = 38;
        internal const int StringType_39 = 39;

        /// <summary>
        /// Returns the token "[id]" in place of the hidden string.
        /// </summary>
        internal static string f_015(int id)
        {
            return "[" + id + "]";
        }
    }
}

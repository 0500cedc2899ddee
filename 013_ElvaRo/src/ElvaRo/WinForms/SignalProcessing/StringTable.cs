// Stand-in for the hidden-string table that SignalGenerator calls: it decodes nothing and returns
// a token made from the id, unique per id.

namespace ElvaRo.WinForms.SignalProcessing
{
    /// <summary>
    /// Lookup of the hidden strings by id.
    /// </summary>
    internal static class StringTable
    {
        /// <summary>
        /// Returns the token "[id]" in place of the hidden string.
        /// </summary>
        internal static string Get(int id)
        {
            return "[" + id + "]";
        }
    }
}

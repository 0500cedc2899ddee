// Stand-in for the hidden-string lookup stkic that the WinForms signal tools call: it decodes nothing and
// returns a token made from the id, unique per id.

/// <summary>
/// Lookup of the hidden strings by id.
/// </summary>
internal static class stkic
{
    /// <summary>
    /// Returns the token "[id]" in place of the hidden string.
    /// </summary>
    internal static string xhmxz(int id)
    {
        return "[" + id + "]";
    }
}

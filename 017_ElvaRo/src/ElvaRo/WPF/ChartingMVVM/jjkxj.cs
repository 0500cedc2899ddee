// Stand-in for the hidden-string lookup jjkxj that the 017 files call: it decodes nothing and
// returns a token made from the id, unique per id.

/// <summary>
/// Lookup of the hidden strings by id.
/// </summary>
internal static class jjkxj
{
    /// <summary>
    /// Returns the token "[id]" in place of the hidden string.
    /// </summary>
    internal static string mudtt(int id)
    {
        return "[" + id + "]";
    }
}

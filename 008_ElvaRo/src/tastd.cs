// Stand-in for the hidden-string lookup tastd: it decodes nothing and returns a token made from the
// id, unique per id.

/// <summary>
/// Lookup of the hidden strings by id.
/// </summary>
internal static class tastd
{
    /// <summary>
    /// Returns the token "[id]" in place of the hidden string.
    /// </summary>
    internal static string anfys(int id)
    {
        return "[" + id + "]";
    }
}

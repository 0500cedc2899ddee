// Stand-in for the hidden-string lookup lhjoe.olsmo that the indicators, drawing tools and the
// chart call. The class itself is missing; this one takes its place. It decodes
// nothing and returns a token made from the id, unique per id.

/// <summary>
/// Lookup of the hidden strings by id.
/// </summary>
internal sealed class lhjoe
{
    /// <summary>
    /// Returns the token "[id]" in place of the hidden string.
    /// </summary>
    public static string olsmo(int key)
    {
        return "[" + key + "]";
    }
}

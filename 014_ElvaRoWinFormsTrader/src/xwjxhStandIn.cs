// Stand-in for the hidden-string lookup xwjxh.xbuyj that the indicators and drawing tools call.
// The decoder in xwjxh.cs needs its encrypted string resource and the stream transform xwjxp,
// which are missing, so it stays out of the build; this class takes its place. It decodes
// nothing and returns a token made from the id, unique per id.

/// <summary>
/// Lookup of the hidden strings by id.
/// </summary>
internal sealed class xwjxh
{
    /// <summary>
    /// Returns the token "[id]" in place of the hidden string.
    /// </summary>
    public static string xbuyj(int key)
    {
        return "[" + key + "]";
    }
}

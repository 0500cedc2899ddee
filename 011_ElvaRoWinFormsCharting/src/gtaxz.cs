// Written from its callers: declared nowhere in any part; only what they use.
/// <summary>
/// A 2D triangle (three corners).
/// </summary>
internal struct gtaxz
{
    internal float cabek;
    internal float cabel;
    internal float cabem;
    internal float caben;
    internal float cabeo;
    internal float cabep;
}

// hhjsx: Triangle2D.IsPointInside.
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

    /// <summary>
    /// Checks whether the point lies strictly inside the triangle.
    /// </summary>
    internal bool hhjsx(float x, float y)
    {
        float side1 = (x - cabek) * (caben - cabel) - (y - cabel) * (cabem - cabek);
        float side2 = (x - cabem) * (cabep - caben) - (y - caben) * (cabeo - cabem);
        float side3 = (x - cabeo) * (cabel - cabep) - (y - cabep) * (cabek - cabeo);
        return side1 * side2 > 0f && side1 * side3 > 0f;
    }
}

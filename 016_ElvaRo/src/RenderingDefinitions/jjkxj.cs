/// <summary>
/// Stand-in for the missing hidden-string lookup that RectangleRD.ToString calls. It decodes
/// nothing: it returns a token made from the id, one per id.
/// </summary>
internal static class jjkxj
{
    internal static string mudtt(int id)
    {
        return "jjkxj." + id;
    }
}

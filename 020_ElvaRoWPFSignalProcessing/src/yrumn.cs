// Stand-in for the missing hidden-string lookup yrumn: it decodes nothing and returns a plain
// token made from its argument, one token per id.
internal static class yrumn
{
    internal static string vblqh(int id)
    {
        return "yrumn." + id;
    }
}

// Stand-in for the missing hidden-string lookup rrtza: it decodes nothing and returns a plain
// token made from its argument, one token per id.
internal static class rrtza
{
	internal static string idezd(int id)
	{
		return "rrtza." + id;
	}
}

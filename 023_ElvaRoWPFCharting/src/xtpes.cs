// Stand-in for the chart's hidden string table (xtpes): it decodes nothing and returns a token made
// from the id, unique per id, wherever the code asks for one of its texts.
internal static class xtpes
{
	internal static string rjwxm(int id)
	{
		return "xtpes#" + id;
	}
}

// Stand-in for the chart's hidden string table (tawgm): it decodes nothing and returns a token made
// from the id, unique per id, wherever the code asks for one of its texts.
internal static class tawgm
{
	internal static string rbqwg(int id)
	{
		return "tawgm#" + id;
	}
}

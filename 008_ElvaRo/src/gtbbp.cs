// Stand-in for the chart's hidden string table (gtbbp): it decodes nothing and returns a token made
// from the id, unique per id, wherever the code asks for one of its texts.
internal static class gtbbp
{
	internal static string ljpln(int id)
	{
		return "gtbbp#" + id;
	}
}

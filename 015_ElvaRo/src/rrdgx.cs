// Stand-in for the chart's hidden string table (rrdgx): it decodes nothing and returns a token made
// from the id, unique per id, wherever the code asks for one of its texts.
internal static class rrdgx
{
	internal static string krfxo(int id)
	{
		return "rrdgx#" + id;
	}
}

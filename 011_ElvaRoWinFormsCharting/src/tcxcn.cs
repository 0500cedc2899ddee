// Stand-in for the chart's hidden string table (tcxcn): it decodes nothing and returns a token made
// from the id, unique per id, wherever the code asks for one of its texts.
internal static class tcxcn
{
	internal static string pwimw(int id)
	{
		return "tcxcn#" + id;
	}
}

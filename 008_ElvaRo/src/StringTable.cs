// Stand-in for the chart's hidden string table (StringTable): it decodes nothing and returns a token
// made from the id, unique per id, wherever the code asks for one of its texts.
internal static class StringTable
{
	internal static string Get(int id)
	{
		return "StringTable#" + id;
	}

	internal static string GetString(int id)
	{
		return "StringTable#" + id;
	}
}

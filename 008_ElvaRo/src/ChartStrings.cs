// Stand-in for the chart's hidden string table (ChartStrings): it decodes nothing and returns a token
// made from the id, unique per id, wherever the code asks for one of its texts.
internal static class ChartStrings
{
	internal static string Get(int id)
	{
		return "ChartStrings#" + id;
	}
}

// Stand-in for the chart's hidden string table (ChartStrings): it decodes nothing and returns a token
// made from the id, unique per id, wherever the code asks for one of its texts. The token is the id
// written as a "#RRGGBB" text, because most of the table's callers (the themes) read it as a colour
// with ChartTools.ConvertFromString; texts show the token as it is.
internal static class ChartStrings
{
	internal static string Get(int id)
	{
		return "#" + id.ToString("X6");
	}
}

// Stand-in for the chart's hidden string lookup (LocalizationManager, called by PieSlice.CreateTitle):
// it decodes nothing and returns a token made from the id, unique per id, wherever the code asks for one of its texts.
internal static class LocalizationManager
{
	internal static string GetString(int id)
	{
		return "LocalizationManager#" + id;
	}
}

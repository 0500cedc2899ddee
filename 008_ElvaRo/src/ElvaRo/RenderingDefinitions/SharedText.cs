/*
 * Holds one default text, fetched once from the gtbbp.ljpln lookup when the class is first used.
 */
namespace ElvaRo.RenderingDefinitions
{
	internal static class SharedText
	{
		internal static string DefaultText = gtbbp.ljpln(24279);
	}
}

// Stand-in for the hidden-string table StringTable that the chart's files call: it
// decodes nothing and returns a token made from the id, unique per id.

namespace ElvaRo.WPF.BindableCharting
{
	/// <summary>
	/// Lookup of the hidden strings by id.
	/// </summary>
	internal static class StringTable
	{
		internal static string Get(int id) { return "[" + id + "]"; }
	}
}

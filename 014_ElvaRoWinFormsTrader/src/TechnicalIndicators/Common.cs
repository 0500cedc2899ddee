// Stand-in for the hidden-string lookup Common.AllStr(table, index) that StochasticMomentumIndex
// calls; its table is missing. It decodes nothing and returns a token made from its arguments,
// unique per table and index. It stands in this namespace so that the indicators' `Common`
// finds it before the ElvaRo.Common namespace.

namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
	/// <summary>
	/// Lookup of the hidden strings by table and index.
	/// </summary>
	internal static class Common
	{
		/// <summary>
		/// Returns the token "[table:index]" in place of the hidden string.
		/// </summary>
		public static string AllStr(ulong table, int index)
		{
			return "[" + table.ToString("X") + ":" + index + "]";
		}
	}
}

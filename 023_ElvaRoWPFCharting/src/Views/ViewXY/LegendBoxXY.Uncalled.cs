// LegendBoxXY: a member that nothing reads or writes: the category-data field, moved verbatim
// from LegendBoxXY.cs. Its type DCategory is declared in no part and no file in any part names the field. Kept out of the
// build (exclude.txt); the README names it as an uncalled member on names no part declares.
using System;

namespace ElvaRo.WPF.Charting.Views.ViewXY
{
	public partial class LegendBoxXY
		: LegendBoxBase
	{
		/// <summary>
		/// Not serialized; the category data has to be rebuilt after deserialization.
		/// </summary>
		[NonSerialized] internal DCategory m_categoryData;
	}
}

/*
 * Serializable List of LineSeriesCursor items; it inherits everything from List<T>.
 */
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using System.Collections.Generic;

namespace ElvaRo.WPF.ChartingMVVM
{
	[System.Serializable]
	public class LineSeriesCursorList : List<LineSeriesCursor>
	{
	}
}

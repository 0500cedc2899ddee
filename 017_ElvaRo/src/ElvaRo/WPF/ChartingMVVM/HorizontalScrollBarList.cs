/*
 * Serializable List of HorizontalScrollBar items; all behaviour comes from List<T>.
 */
using System.Collections.Generic;

namespace ElvaRo.WPF.ChartingMVVM
{
	[System.Serializable]
	public class HorizontalScrollBarList : List<HorizontalScrollBar>
	{
	}
}

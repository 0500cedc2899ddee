/*
 * Serializable List of PieSlice items, with no members beyond List<T>.
 */
using ElvaRo.WPF.ChartingMVVM.Views.ViewPie3D;
using System.Collections.Generic;

namespace ElvaRo.WPF.ChartingMVVM
{
	[System.Serializable]
	public class PieSliceList : List<PieSlice>
	{
	}
}

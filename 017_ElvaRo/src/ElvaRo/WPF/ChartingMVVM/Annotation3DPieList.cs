/*
 * Serializable List of Annotation3DPie items; all behaviour comes from List<T>.
 */
using ElvaRo.WPF.ChartingMVVM.Annotations;
using System.Collections.Generic;

namespace ElvaRo.WPF.ChartingMVVM
{
	[System.Serializable]
	public class Annotation3DPieList : List<Annotation3DPie>
	{
	}
}

/*
 * Serializable List of AnnotationXY items, adding nothing to List<T>.
 */
using ElvaRo.WPF.ChartingMVVM.Annotations;
using System.Collections.Generic;

namespace ElvaRo.WPF.ChartingMVVM
{
	[System.Serializable]
	public class AnnotationXYList : List<AnnotationXY>
	{
	}
}

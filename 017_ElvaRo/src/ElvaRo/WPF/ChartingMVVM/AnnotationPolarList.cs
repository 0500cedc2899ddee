/*
 * Serializable List of AnnotationPolar items, with no members beyond List<T>.
 */
using ElvaRo.WPF.ChartingMVVM.Annotations;
using System.Collections.Generic;

namespace ElvaRo.WPF.ChartingMVVM
{
	[System.Serializable]
	public class AnnotationPolarList : List<AnnotationPolar>
	{
	}
}

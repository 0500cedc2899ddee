/*
 * Serializable List of AnnotationSmith items; it inherits everything from List<T>.
 */
using ElvaRo.WPF.ChartingMVVM.Annotations;
using System.Collections.Generic;

namespace ElvaRo.WPF.ChartingMVVM
{
	[System.Serializable]
	public class AnnotationSmithList : List<AnnotationSmith>
	{
	}
}

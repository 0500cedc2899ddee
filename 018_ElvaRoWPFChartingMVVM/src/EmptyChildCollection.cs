/*
 * Provides one shared read-only list per node type, wrapping a newly created child collection.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ElvaRo.WPF.ChartingMVVM
{
	internal static class EmptyChildCollection<T> where T : ChartNode
	{
		/// <summary>
		/// Static, so it is built once per T; writes through this wrapper throw
		/// NotSupportedException.
		/// </summary>
		internal static readonly IList<T> Empty = new ReadOnlyCollection<T>(new ChildObjectCollection<T>());
	}
}

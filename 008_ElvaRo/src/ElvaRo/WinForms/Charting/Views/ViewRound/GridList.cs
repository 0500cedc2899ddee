// GridList: used by ViewRoundBase.GetAnnotations and its users, ViewPolarBase (which names it TypedListEnumerable, with
// m_bReverse) and ViewSmithBase (which names it GenericContainers.OuterContainer, with RemoveNulls).
using System.Collections;
using System.Collections.Generic;

namespace ElvaRo.WinForms.Charting.Views.ViewRound
{
	/// <summary>
	/// Read-only pass over a view's list of items, in order or in reverse, optionally skipping
	/// null entries. Without a list it yields nothing.
	/// </summary>
	internal class GridList<T> : IEnumerable<T> where T : class
	{
		private readonly IReadOnlyList<T> m_list;

		/// <summary>
		/// The items are passed from the last to the first.
		/// </summary>
		internal bool m_bReverse;

		/// <summary>
		/// Null entries are skipped.
		/// </summary>
		internal bool RemoveNulls;

		internal GridList()
			: this(null)
		{
		}

		internal GridList(IReadOnlyList<T> list)
		{
			m_list = list;
		}

		public IEnumerator<T> GetEnumerator()
		{
			if (m_list == null)
			{
				yield break;
			}
			int count = m_list.Count;
			for (int i = 0; i < count; i++)
			{
				T item = m_list[m_bReverse ? count - 1 - i : i];
				if (item == null && RemoveNulls)
				{
					continue;
				}
				yield return item;
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}

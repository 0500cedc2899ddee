/*
 * Groups several lists so that EnumeratorLevelList can enumerate them in order as one sequence,
 * optionally reversed. Add or AddRange registers lists. GetEnumerator copies the registered lists
 * into an array, together with the current Reversed flag. Later Add calls or flag changes
 * therefore leave an enumerator already handed out unchanged, though changes to the contents of
 * the lists still show. ClearOwn empties the inner lists themselves. ClearOwnMembers first
 * disposes their disposable elements.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace ElvaRo.WinForms.Charting.Collections
{
	class LevelCollectionsBaseAll : System.Collections.IEnumerable, IDisposable
	{
		protected bool m_bReversed = false;
		protected List<System.Collections.IList> m_listListLists = new List<System.Collections.IList>();

		public LevelCollectionsBaseAll()
		{
		}

		public LevelCollectionsBaseAll(System.Collections.IList list)
		{
			// A null list is stored as given; the enumerator skips null levels.
			m_listListLists.Add(list);
		}

		public void Dispose()
		{
			Dispose(true);
		}

		public void Add(System.Collections.IList list)
		{
			// Add ignores null lists, but AddRange adds every entry of the collection as it
			// stands.
			if (list == null)
			{
				return;
			}
			m_listListLists.Add(list);
		}

		public void AddRange(IEnumerable<System.Collections.IList> collection)
		{
			if (collection == null)
			{
				return;
			}
			m_listListLists.AddRange(collection);
		}

		private void Dispose(bool disposing)
		{
			if (disposing)
			{
				m_listListLists.Clear();
			}
			m_listListLists = null;
		}

		public void ClearOwn()
		{
			if (m_listListLists == null)
			{
				return;
			}

			// Clears the inner lists themselves, so other holders of those lists see them emptied
			// as well.
			foreach (System.Collections.IList list in m_listListLists)
			{
				if (list != null)
				{
					list.Clear();
				}
			}
			m_listListLists.Clear();
		}

		public void ClearOwnMembers()
		{
			System.Collections.IEnumerator enumerator = GetEnumerator();
			// Elements are disposed while the lists still hold them, and ClearOwn empties the
			// lists afterwards.
			while (enumerator.MoveNext())
			{
				object oMember = enumerator.Current;
				if (oMember is IDisposable)
				{
					(oMember as IDisposable).Dispose();
				}
			}
			ClearOwn();
		}

		/// <summary>
		/// Read when GetEnumerator runs, so it must be set before enumeration starts.
		/// </summary>
		public bool Reversed
		{
			get
			{
				return m_bReversed;
			}
			set
			{
				m_bReversed = value;
			}
		}
		#region IEnumerable Members

		public System.Collections.IEnumerator GetEnumerator()
		{
			return new EnumeratorLevelList(m_listListLists.ToArray(), m_bReversed);
		}

		#endregion
	}

	class LevelCollectionsAll<TType>:
		LevelCollectionsBaseAll,
		System.Collections.Generic.IEnumerable<TType>
	{
		public LevelCollectionsAll() : base()
		{
		}

		public LevelCollectionsAll(System.Collections.IList list) : base(list)
		{
		}

		#region IEnumerable<TType> Members

		System.Collections.Generic.IEnumerator<TType> System.Collections.Generic.IEnumerable<TType>.GetEnumerator()
		{
			return new EnumeratorLevelList<TType>(m_listListLists.ToArray(), m_bReversed);
		}

		#endregion
	}

}

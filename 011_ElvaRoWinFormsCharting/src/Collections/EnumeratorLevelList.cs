/*
 * Walks the elements of an array of lists as one flat sequence, from front to back or from back to
 * front. Its state is a level (which list), an index within that list and that list's count.
 * MoveNext moves the index and, when a list is used up, searches for the next level that is
 * neither null nor empty. For the lists [A,B], null and [C], forward order gives A, B, C and
 * reversed order gives C, B, A.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace ElvaRo.WinForms.Charting.Collections
{
	class EnumeratorLevelList:System.Collections.IEnumerator
	{
		#region private fields
		protected IList[] m_arrayLists;
		private bool m_bReversed = false;
		/// <summary>
		/// True once nothing is left to read: after the last element, after Dispose, or when the
		/// list array is null.
		/// </summary>
		protected bool m_bIsDestructed = false;
		/// <summary>
		/// Index into m_arrayLists; -1 means no level has been chosen yet.
		/// </summary>
		protected int iLevel = -1;
		/// <summary>
		/// Count of the list at iLevel, used as the bound for iCurrentIndex.
		/// </summary>
		private int iMaxLevel = -1;
		protected int iCurrentIndex = -1;
		#endregion

		public EnumeratorLevelList(IList[] collectionsLevel, bool reversed = false)
		{
			m_bReversed = reversed;
			m_arrayLists = collectionsLevel;
			// Reset leaves the enumerator finished at once if the array given is null.
			Reset();
		}

		public EnumeratorLevelList(IList list, bool reversed = false)
		{
			m_bReversed = reversed;
			m_arrayLists = new IList[] { list };
			Reset();
		}

		public void Dispose()
		{
			Dispose(true);
		}

		private void Dispose(bool disposing)
		{
			if (disposing)
			{
				Reset();
			}
			m_arrayLists = null;
			m_bIsDestructed = true;
		}
		
		public void Reset()
		{
			iLevel = -1;
			iMaxLevel = -1;
			iCurrentIndex = -1;
			// With a null array, MoveNext returns false instead of indexing null.
			m_bIsDestructed = m_arrayLists == null;
		}

		public bool MoveNext()
		{
			if (m_bIsDestructed)
			{
				return false;
			}

			if (m_bReversed)
			{
				// Steps down within the current list. On the first call the index is -1, so
				// control falls through to choose the last non-empty level.
				if (iCurrentIndex > 0 && iMaxLevel > 0)
				{
					iCurrentIndex--;
				}
				else
				{
					if (iLevel < 0)
					{
						// Starts one past the end so that the pre-decrement in the loop lands on
						// the last level.
						iLevel = m_arrayLists.Length;
					}

					iMaxLevel = 0;

					// skip empty arrays
					for (--iLevel; iLevel >= 0; --iLevel)
					{
						iMaxLevel = 0;
						if (m_arrayLists[iLevel] != null)
						{
							iMaxLevel = m_arrayLists[iLevel].Count;
						}
						if (0 < iMaxLevel)
						{
							break;
						}
					}

					if (0 >= iMaxLevel)
					{
						// empty
						m_bIsDestructed = true;
						return false;
					}
					// Reverse order starts each newly chosen list at its last element.
					iCurrentIndex = iMaxLevel - 1;
				}
			}
			else
			{
				// iMaxLevel is -1 on the first call, so this fails and the search for the first
				// non-empty level runs.
				if (iCurrentIndex < iMaxLevel - 1 && iMaxLevel > 0)
				{
					iCurrentIndex++;
				}
				else
				{
					iCurrentIndex = 0;
					iMaxLevel = 0;
					// skip empty arrays
					for (++iLevel; iLevel < m_arrayLists.Length; ++iLevel)
					{
						iMaxLevel = 0;
						if (m_arrayLists[iLevel] != null)
						{
							iMaxLevel = m_arrayLists[iLevel].Count;
						}
						if (0 < iMaxLevel)
						{
							break;
						}
					}

					// The loop runs until iLevel equals Length only when no non-empty list
					// remains.
					if (0 >= iMaxLevel || iLevel >= m_arrayLists.Length)
					{
						// empty
						m_bIsDestructed = true;
						return false;
					}
				}
			}

			return true;
		}

		public object Current
		{
			get
			{
				if (m_bIsDestructed)
				{
					throw new InvalidOperationException("Tried to read element beyond the limits.");
				}
				// iLevel picks the list and iCurrentIndex picks the element within it.
				return m_arrayLists[iLevel][iCurrentIndex];
			}
		}

	}
}

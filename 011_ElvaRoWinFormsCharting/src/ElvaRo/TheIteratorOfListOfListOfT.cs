/*
 * Adds a typed Current to the base enumerator, which holds the lists and the list and item
 * indices. Current reads the item at those indices.
 */
using System;


using System.Collections;

using System.Collections.Generic;



namespace ElvaRo
{
    internal class TheIteratorOfListOfListOfT<T> : TheIteratorOfListOfListBase, IEnumerator<T> {
		#region "IEnumerator" implementation:

		public TheIteratorOfListOfListOfT(IList[] theList, Boolean isReverse = false) :base(theList, isReverse) {
		}

		public TheIteratorOfListOfListOfT(IList theListItems, Boolean isReverse = false) :base(theListItems, isReverse) {
		}

		public T Current {
			get {
				// Once disposed, Current throws instead of reading the lists.
				if (m_bDisposed) {
					throw new InvalidOperationException(StringTable.GetString(41626));
				}
				// The cast to T throws if the stored item is of another type.
				return (T)m_lists[m_iListIndex][m_iItemIndex];
			}
		}
		#endregion
	}

}

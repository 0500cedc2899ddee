// MultiList: the chart's cursor passes walk the block-series lists with it (LanneRen.GraphicsAndCursors names it ConcurrentDrawEnumerable<T>,
// ViewRoundBase jjktp<T>).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ElvaRo.WPF.ChartingMVVM
{
    //Some kind of type collection conteiner to be able to iterate together throug differrent types
    //used to give multiple data objects in one data object definition
    internal class MultiList : IEnumerable, IDisposable
    {
        /// <summary>
        /// Lists are enumerated in the order they were added. A null entry is treated as an empty
        /// list by the enumerator.
        /// </summary>
        protected List<IList> m_List = new List<IList>();

        protected bool m_bReverseOrder = false;

        public MultiList()
        {
        }

        /// <summary>
        /// Unlike Add, this constructor does not filter out a null list.
        /// </summary>
        public MultiList(IList list)
        {
            m_List.Add(list);
        }

        public void Dispose()
        {
            Dispose(true);
        }

        public void Add(IList ListItem)
        {
            if (ListItem != null)
                m_List.Add(ListItem);
        }

        public void Add(IEnumerable<IList> collection)
        {
            if (collection != null)
                m_List.AddRange(collection);
        }

        /// <summary>
        /// After this m_List is null, so ClearLists returns at once and GetEnumerator cannot be
        /// used.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_List.Clear();
            }
            m_List = null;
        }

        public void ClearLists()
        {
            if (m_List == null)
                return;
            // Clears the caller's lists themselves, not just this container's references to them.
            foreach (IList item in m_List)
            {
                item.Clear();
            }
            m_List.Clear();
        }

        /// <summary>
        /// Disposes every element of every list, in the current ReverseOrder, before the lists are
        /// emptied. Clearing first would leave nothing to dispose.
        /// </summary>
        public void TryDisposeAndClearLists()
        {
            var itor = this.GetEnumerator();
            while (itor.MoveNext())
            {
                object item = itor.Current;
                if ((item as IDisposable) != null)
                {
                    (item as IDisposable).Dispose();
                }
            }
            ClearLists();
        }

        public bool ReverseOrder
        {
            get
            {
                return this.m_bReverseOrder;
            }
            set
            {
                this.m_bReverseOrder = value;
            }
        }
        #region IEnumerable Members

        public IEnumerator GetEnumerator()
        {
            // Copies the array of lists, so lists added later don't join a running enumeration.
            // The contents of the lists are not copied.
            return new MultiListEnumerator(m_List.ToArray(), m_bReverseOrder);
        }

        #endregion
    }

    //Some kind of type collection conteiner to be able to iterate together throug differrent types
    //used to give multiple data objects in one data object definition
    internal class MultiList<T> : MultiList, IEnumerable<T>
    {
        #region IEnumerable<T> Members

        public MultiList() : base()
        {
        }

        public MultiList(IList list) : base(list)
        {
        }

        /// <summary>
        /// This is explicit, so foreach over a MultiList&lt;T&gt; variable binds to the public
        /// GetEnumerator and yields object. LINQ and IEnumerable&lt;T&gt; callers reach this one.
        /// </summary>
        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            return new MultiListEnumerator<T>(m_List.ToArray(), m_bReverseOrder);
        }
        #endregion
    }

    //Enumerator for the container MultiList<T>
    internal class MultiListEnumerator : IEnumerator

    {
        protected IList[] m_Lists;

        /// <summary>
        /// m_iCurrentCount is the size of the current list, read when that list was entered. When
        /// all three fields are -1, MoveNext has not run yet.
        /// </summary>
        private int m_iCurrentCount = -1;
        protected int m_iCurrentListInd = -1;

        protected int m_iCurrentInd = -1;
        protected bool m_bEnded;

        private bool m_bReverseOrder;

        public MultiListEnumerator(IList[] lists, bool ReverseOrder = false)
        {
            m_bReverseOrder = ReverseOrder;
            m_Lists = lists;
            Reset();
        }

        public MultiListEnumerator(IList container, bool ReverseOrder = false)
        {
            m_bReverseOrder = ReverseOrder;
            m_Lists = new IList[1] { container };
            Reset();
        }

        /// <summary>
        /// This public Dispose also fulfils IDisposable for MultiListEnumerator&lt;T&gt;.
        /// </summary>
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
            m_Lists = null;
            m_bEnded = true;
        }

        #region IEnumerator Members
        public void Reset()
        {
            m_iCurrentCount = -1;
            m_iCurrentListInd = -1;
            m_iCurrentInd = -1;
            // With no lists the enumeration is over from the start, as it is after Dispose.
            m_bEnded = m_Lists == null;
        }


        public bool MoveNext()
        {
            if (m_bEnded)
                return false;

            if (!m_bReverseOrder)
            {
                // Forward order steps within the current list up to its last index, then looks for
                // the next non-empty list.
                if (m_iCurrentInd < m_iCurrentCount - 1 && m_iCurrentCount > 0)
                {
                    m_iCurrentInd++;
                }
                else
                {
                    //Move to the next list in the MultiList
                    m_iCurrentInd = 0;
                    m_iCurrentCount = 0;
                    // Skips null and empty lists. For example, lists [a,b], [], null, [c] give a,
                    // b, c forwards and c, b, a in reverse.
                    while (true)
                    {
                        m_iCurrentListInd++;
                        if (m_iCurrentListInd >= m_Lists.Length)
                            break;
                        m_iCurrentCount = 0;
                        if (m_Lists[m_iCurrentListInd] != null)
                            m_iCurrentCount = m_Lists[m_iCurrentListInd].Count;
                        if (m_iCurrentCount > 0)
                            break;
                    }

                    if (m_iCurrentCount <= 0 || m_iCurrentListInd >= m_Lists.Length)
                    {
                        // Once ended, MoveNext keeps returning false until Reset.
                        m_bEnded = true;
                        return false;
                    }
                }
            }
            else
            {
                if (m_iCurrentInd > 0 && m_iCurrentCount > 0)
                {
                    m_iCurrentInd--;
                }
                else
                {
                    //Move to the previous list in the MultiList or recalculate if m_iCurrentListInd is still -1
                    if (m_iCurrentListInd < 0)
                        m_iCurrentListInd = m_Lists.Length;
                    m_iCurrentCount = 0;
                    while (true)
                    {
                        m_iCurrentListInd--;
                        if (m_iCurrentListInd < 0)
                            break;
                        m_iCurrentCount = 0;
                        if (m_Lists[m_iCurrentListInd] != null)
                            m_iCurrentCount = m_Lists[m_iCurrentListInd].Count;
                        if (m_iCurrentCount > 0)
                            break;
                    }
                    if (m_iCurrentCount <= 0)
                    {
                        m_bEnded = true;
                        return false;
                    }
                    // Reverse order starts each list at its last element.
                    m_iCurrentInd = m_iCurrentCount - 1;
                }
            }

            return true;
        }

        public object Current
        {
            get
            {
                if (m_bEnded)
                    throw new InvalidOperationException("No more elements in the list");
                // Only valid after MoveNext has returned true. Before that both indices are -1.
                return this.m_Lists[m_iCurrentListInd][m_iCurrentInd];
            }
        }
        #endregion
    }

    internal class MultiListEnumerator<T> : MultiListEnumerator, IEnumerator<T>

    {
        public MultiListEnumerator(IList[] lists, bool ReverseOrder = false)
            : base(lists, ReverseOrder)
        {
        }

        public MultiListEnumerator(IList Container, bool ReverseOrder = false)
            : base(Container, ReverseOrder)
        {
        }

        #region IEnumerator<T> Members

        /// <summary>
        /// Hides the object Current of the base class. Both read the same position.
        /// </summary>
        public T Current
        {
            get
            {
                if (m_bEnded)
                    throw new InvalidOperationException("No more elements in the list");
                // An element that is not a T throws InvalidCastException here.
                return (T)this.m_Lists[m_iCurrentListInd][m_iCurrentInd];
            }
        }

        #endregion
    }
}

// MultiListEnumerator, MultiListEnumerator<T>: joined from 016_ElvaRo/src/WPF/BindableCharting/MultiList.cs (first commit),
// the two enumerators that ViewPolarBase names (GetEventMarkers, enumSeries); declared in no 008 or 011 piece.
using System;
using System.Collections;
using System.Collections.Generic;

namespace ElvaRo.WinForms.Charting
{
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

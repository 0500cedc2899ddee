/*
 * Walks an array of IList as one sequence, either from the first item of the first list forward or
 * from the last item of the last list backward. m_iListIndex and m_iItemIndex locate the current
 * item, and m_iCurrentCount caches that list's Count. Null and empty lists are skipped. Once
 * m_bFinished is set, MoveNext returns false and Current throws. The generic subclass adds a cast
 * of each item to T.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Enumerates the items of several lists in sequence, forward or backward.
/// </summary>
internal class ListArrayEnumerator : IEnumerator
{
    internal IList[] m_lists;
    internal bool m_bFinished;
    private bool m_bReverse;
    private int m_iCurrentCount = -1;
    internal int m_iListIndex = -1;
    internal int m_iItemIndex = -1;

    public ListArrayEnumerator(IList[] lists, bool reverse = false)
    {
        m_bReverse = reverse;
        m_lists = lists;
        Reset();
    }

    public ListArrayEnumerator(IList list, bool reverse = false)
    {
        m_bReverse = reverse;
        m_lists = new IList[] { list };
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
        // After disposal the enumerator is finished for good, because a later Reset finds no
        // lists.
        m_lists = null;
        m_bFinished = true;
    }

    public void Reset()
    {
        m_iCurrentCount = -1;
        m_iListIndex = -1;
        m_iItemIndex = -1;
        // A null list array means the enumeration is finished straight away.
        m_bFinished = m_lists == null;
    }

    public bool MoveNext()
    {
        if (m_bFinished)
        {
            return false;
        }
        if (m_bReverse)
        {
            // Going backward, the index steps down within the current list until it reaches item
            // 0.
            if (m_iItemIndex > 0 && m_iCurrentCount > 0)
            {
                m_iItemIndex--;
            }
            else
            {
                if (m_iListIndex < 0)
                {
                    // On the first backward move the search starts just past the last list.
                    m_iListIndex = m_lists.Length;
                }
                m_iCurrentCount = 0;
                // Find the previous non-empty list.
                while (--m_iListIndex >= 0)
                {
                    m_iCurrentCount = 0;
                    if (m_lists[m_iListIndex] != null)
                    {
                        m_iCurrentCount = m_lists[m_iListIndex].Count;
                    }
                    if (m_iCurrentCount > 0)
                    {
                        break;
                    }
                }
                if (m_iCurrentCount <= 0)
                {
                    m_bFinished = true;
                    return false;
                }
                // Example: with lists [a,b], [] and [c], a backward walk yields c, b, a, and then
                // the next move returns false.
                m_iItemIndex = m_iCurrentCount - 1;
            }
        }
        else if (m_iItemIndex < m_iCurrentCount - 1 && m_iCurrentCount > 0 && m_iItemIndex < m_lists[m_iListIndex].Count - 1)
        {
            // Forward steps also check the list's live Count, so a list that shrank moves on
            // instead of indexing past its end.
            m_iItemIndex++;
        }
        else
        {
            // Example: with lists [a,b], null and [c], a forward walk yields a, b, c and then
            // finishes.
            m_iItemIndex = 0;
            m_iCurrentCount = 0;
            // Find the next non-empty list.
            while (++m_iListIndex < m_lists.Length)
            {
                m_iCurrentCount = 0;
                if (m_lists[m_iListIndex] != null)
                {
                    m_iCurrentCount = m_lists[m_iListIndex].Count;
                }
                if (m_iCurrentCount > 0)
                {
                    break;
                }
            }
            // The walk ends when no non-empty list remains after the current one.
            if (m_iCurrentCount <= 0 || m_iListIndex >= m_lists.Length)
            {
                m_bFinished = true;
                return false;
            }
        }
        return true;
    }

    public object Current
    {
        get
        {
            if (m_bFinished)
            {
                throw new InvalidOperationException();
            }
            return m_lists[m_iListIndex][m_iItemIndex];
        }
    }
}

/// <summary>
/// Typed enumerator over the items of several lists.
/// </summary>
internal class ListArrayEnumerator<T> : ListArrayEnumerator, IEnumerator<T>, IDisposable, IEnumerator
{
    public ListArrayEnumerator(IList[] lists, bool reverse = false) : base(lists, reverse)
    {
    }

    public ListArrayEnumerator(IList list, bool reverse = false) : base(list, reverse)
    {
    }

    /// <summary>
    /// Hides the base Current. A caller that uses the non-generic IEnumerator still gets the base
    /// object version.
    /// </summary>
    public new T Current
    {
        get
        {
            if (m_bFinished)
            {
                throw new InvalidOperationException();
            }
            // Throws InvalidCastException if an item is not a T.
            return (T)m_lists[m_iListIndex][m_iItemIndex];
        }
    }
}

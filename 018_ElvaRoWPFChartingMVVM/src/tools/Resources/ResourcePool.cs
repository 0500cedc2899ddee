/*
 * Keeps reference-counted PooledResource items in numbered slots of a growable array. Add places
 * an item in a recorded free slot or after the highest used one. AddReference and Release move the
 * item's count up and down, and Release disposes it and frees the slot when the count reaches
 * zero. Every public method takes a spin lock through TryLock. When the lock cannot be had in
 * time, the method does nothing and returns -1, 0 or default.
 */
using System;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Windows.Controls;
using WPFMedia3D = System.Windows.Media.Media3D;
using System.Windows.Media.Animation;
using SharpDX;


namespace ElvaRo.WPF.ChartingMVVM.tools.Resources
{
    internal class ResourcePool<T> where T :
      PooledResource
    {
        /// <summary>
        /// Holds the slots, with null marking an empty one.
        /// </summary>
        private T[] m_items;

        /// <summary>
        /// Holds the highest slot handed out so far, or the highest occupied slot after ReleaseAll,
        /// and -1 when there is none.
        /// </summary>
        private int m_lastIndex =
          -1;

        /// <summary>
        /// Tracks the array length, which grows by five whenever m_lastIndex reaches it.
        /// </summary>
        private int m_capacity = 10;

        protected static bool s_flag;

        /// <summary>
        /// Lists empty slots below m_lastIndex that Add may reuse. Entries can go stale, so Add
        /// checks each one before using it.
        /// </summary>
        private System.Collections.Generic.List<int> m_freeIndexes;

        /// <summary>
        /// Kept as a mutable field because SpinLock is a struct, and a copied lock would be taken
        /// on the copy.
        /// </summary>
        private System.Threading.SpinLock m_lock;

        public uint Tag;

        public ResourcePool()
        {
            m_items = new T[m_capacity];
            m_freeIndexes = new System.Collections.Generic.List<int>(10);
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                ReleaseAll(true);
            }
            m_freeIndexes = null;
            m_items = null;
        }

        public void Dispose()
        {
            // Take yourself off the Finalization queue 
            // to prevent finalization code for this object
            // from executing a second time.
            GC.SuppressFinalize(this);

            Dispose(true);
        }

        /// <summary>
        /// Makes attempts + 1 tries, waiting up to 1 ms each, so the default gives six tries. An
        /// exception from TryEnter counts as a failed try. Unlock must only follow a true result.
        /// </summary>
        private bool TryLock(int attempts =
          5)
        {
            bool lockTaken =
              false;
            for (;
              0 <=
              attempts; attempts--)
            {
                try
                {
                    m_lock.TryEnter(1, ref lockTaken);
                    if (lockTaken ==
                      true)
                    {
                        return lockTaken;
                    }
                }
                catch
                {
                }
            }
            return lockTaken;
        }

        private void Unlock()
        {
            m_lock.Exit();
        }

        /// <summary>
        /// Drops one reference from every item and disposes those at zero, or all of them when
        /// force is set. The free list and next index are rebuilt around the items that remain.
        /// </summary>
        public int ReleaseAll(bool force = false)
        {
            int releasedCount = 0;
            // Releases nothing and returns 0 when the lock is not taken.
            if (TryLock())
            {
                for (int i = 0; i < m_items.Length; i++)
                {
                    if ((object)m_items[i] != null)
                    {
                        m_items[i].ReferenceCount--;
                        if (m_items[i].ReferenceCount <= 0 || force)
                        {
                            m_items[i].Dispose();
                            m_items[i] = default(T);
                            releasedCount++;
                        }
                    }
                }
                // For example, with items left in slots 0, 2 and 5, m_lastIndex becomes 5 and the
                // free list becomes 1, 3, 4.
                m_freeIndexes.Clear();
                m_lastIndex = -1;
                for (int i = 0; i < m_items.Length; i++)
                {
                    if ((object)m_items[i] != null)
                    {
                        m_lastIndex = i;
                    }
                }
                for (int i = 0; i < m_lastIndex; i++)
                {
                    if ((object)m_items[i] == null)
                    {
                        m_freeIndexes.Add(i);
                    }
                }
                Unlock();
                return releasedCount;
            }
            return 0;
        }

        public int Add(T item, bool allowDuplicate = true)
        {
            if (!allowDuplicate)
            {
                // IndexOf matches with Equals. On a match the stored item's count goes up and no
                // new slot is used.
                int existingIndex =
                  IndexOf(item);
                if (0 <=
                  existingIndex)
                {
                    AddReference(existingIndex);
                    return existingIndex;
                }
            }

            if (TryLock())
            {
                int index =
                  m_lastIndex +
                  1;
                bool found =
                  false;
                int j = 0;
                // Takes free entries from the front, removing each one, until an entry names a
                // null slot, so entries naming occupied slots are dropped. If none qualifies, the
                // item goes after m_lastIndex.
                while (0 <
                  m_freeIndexes.Count && j < m_freeIndexes.Count)
                {
                    index = m_freeIndexes[j];
                    m_freeIndexes.RemoveAt(j);
                    if ((object)m_items[index] == null || ((object)m_items[index] as tasot).amtvz) {
                        if ((object)m_items[index] == null) {
                            found = true;
                            break;
                        }
                    }
                }
                if (!found)
                {
                    m_lastIndex = ++m_lastIndex;
                    index = m_lastIndex;
                }
                // Grows when the new last index no longer fits: capacity 10 with m_lastIndex 10
                // gives capacity 15.
                if (m_capacity <= m_lastIndex)
                {
                    m_capacity += 5;
                    Array.Resize(ref m_items, m_capacity);
                }
                // Both branches store the item, replacing whatever the chosen slot held.
                if ((object)m_items[index] == null || ((object)m_items[index] as tasot).amtvz)
                {
                    m_items[index] = item;
                }
                else
                {
                    m_items[index] = item;
                }
                // Each Add counts one reference and records the slot on the item, so an item added
                // twice keeps the later slot in PoolIndex.
                item.ReferenceCount++;
                item.PoolIndex = index;
                Unlock();
                return index;
            }
            return -1;
        }

        /// <summary>
        /// Ignores negative indexes and empty slots. A negative count lowers the reference count.
        /// </summary>
        public void AddReference(int index, int count =
          1)
        {
            if (TryLock())
            {
                if (0 <= index && m_items[index] != null)
                {
                    m_items[index].ReferenceCount += count;
                }
                Unlock();
            }
        }

        /// <param name="index">0 or higher</param>
        public T Get(int index)
        {
            if (index < 0)
            {
                return default(T);
            }

            if (TryLock())
            {
                // A slot whose item was disposed elsewhere is emptied and put on the free list
                // when read, and default is returned.
                if ((object)m_items[index] != null && m_items[index].IsDisposed)
                {
                    m_freeIndexes.Add(index);
                    m_items[index] = default(T);
                    Unlock();
                    return default(T);
                }
                Unlock();
                return m_items[index];
            }
            return default(T);
        }

        public int IndexOf(T item)
        {
            // Null and disposed items are never found; otherwise the first slot whose item Equals
            // the argument wins.
            if ((object)item == null ||
              item.IsDisposed)
            {
                return -1;
            }
            int foundIndex = -1;
            if (TryLock())
            {
                for (int i = 0; i < m_items.Length; i++)
                {
                    if ((object)m_items[i] !=
                      null &&
                      m_items[i].Equals(item))
                    {
                        foundIndex = i;
                        break;
                    }
                }
                Unlock();
            }
            return foundIndex;
        }

        /// <summary>
        /// Also sets the caller's variable to -1, so the same variable cannot release the slot a
        /// second time.
        /// </summary>
        public void Release(ref int index)
        {
            Release(index);
            index =
              -1;
        }

        public void Release(int index)
        {
            // Negative indexes, a disposed pool and empty slots return before the lock is taken.
            if (index <
              0)
            {
                return;
            }
            if (m_items == null)
            {
                return;
            }
            if ((object)m_items[index] == null)
            {
                return;
            }

            if (TryLock())
            {
                if ((object)m_items[index] != null)
                {
                    PooledResource resource = (PooledResource)m_items[index];
                    resource.ReferenceCount -= 1;

                    // The count after the drop decides the outcome. Above zero keeps the item.
                    // Zero disposes it and frees the slot. Below zero empties the slot without
                    // disposing the item or listing the slot as free.
                    if (m_items[index].ReferenceCount < 0)
                    {
                        m_items[index] = default(T);
                    }
                    else if (m_items[index].ReferenceCount == 0)
                    {
                        T item =
                          m_items[index];
                        m_items[index] = default(T);
                        if (!item.IsDisposed)
                        {
                            item.Dispose();
                        }

                        // The Contains check keeps duplicate entries off the free list.
                        if (!m_freeIndexes.Contains(index))
                        {
                            m_freeIndexes.Add(index);
                        }
                    }
                }
                Unlock();
            }
        }


    }

}

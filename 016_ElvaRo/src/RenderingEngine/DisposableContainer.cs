using System;
using System.Collections.Generic;
using System.Threading;


namespace ElvaRo.RenderingEngine
{
    /// <summary>
    /// DisposableItem is a item with variable reference counting.
    /// Reference counting is usually used within object like DXContainer, not in public scope. 
    /// </summary>
    internal abstract class DisposableItem : IDisposable
    {
        /// <summary>
        /// Reference counting is automatically increased and decreased when holder container adds,frees or deletes items.
        /// </summary>
        public int RefCount = 0;

        /// <summary>
        /// Item identity, this is related to container stored location.
        /// </summary>
        public int ID = -1;

        bool m_bIsDisposed = false;
        bool m_bIsDisposing = false;

        /// <summary>
        /// Public constructors
        /// </summary>
        public DisposableItem()
        {
        }

      /// <summary>
      /// Only set by Dispose(bool), which derived classes reach through base.
      /// </summary>
      public bool IsDisposed
        {
            get { return m_bIsDisposed; }
        }

        public bool IsDisposing
        {
            get { return m_bIsDisposing; }
        }

        /// <summary>
        /// Releases all resources used by this DisposableItem
        /// </summary>
        public void Dispose()
        {
            // A re-entrant call while the first dispose is still running returns early; calls
            // after it has finished run Dispose(false) again.
            if (m_bIsDisposing)
            {
                if (!m_bIsDisposed)
                    return;

                Dispose(false);
                return;
            }

            m_bIsDisposing = true;

            //Prevent destructor call
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        /// <summary>
        /// Releases unmanaged and optionally managed resources.
        /// </summary>
        /// <param name="disposing">True if managed resources should be disposed; otherwise, false.</param>
        protected virtual void Dispose(bool disposing)
        {
            m_bIsDisposed = true;
            // Disposal resets the count so container bookkeeping no longer holds this item.
            RefCount = 0;
        }
    }

    /// <summary>
    /// Disposable container of DisposableItems
    /// </summary>
    internal class DisposableContainer<T> where T : DisposableItem
    {

        public DisposableContainer()
        {
            m_aItems = new T[m_iSize];
            m_listFreeLocations = new List<int>(10);
        }

        public void Dispose()
        {
            // Prevent destructor call
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        /// <summary>
        /// Releases unmanaged and managed resources of items inside this Container.
        /// </summary>
        /// <param name="disposing">True if the items should be freed</param>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                FreeItems(true);
            }

            m_listFreeLocations = null;
            m_aItems = null;
        }

        /// <summary>
        /// Tries the lock up to delay+1 times at 1 ms each; on false the caller must skip the work
        /// and must not call Exit.
        /// </summary>
        bool GetAccessToItems(int delay = 5)
        {
            bool bAccess = false;

            for (; 0 <= delay; delay--)
            {
                try
                {
                    // SpinLock is a struct held in a non-readonly field, so it is used in place,
                    // not as a copy.
                    m_spinLock.TryEnter(1, ref bAccess);

                    if (bAccess )
                        return bAccess;
                }
                catch
                {
    
                }
            }

            return bAccess;
        }

        void ReleaseAccessToItems()
        {
           m_spinLock.Exit();
        }

        /// <summary>
        /// Frees "unused" items, and resets whole container.
        /// </summary>
        /// <param name="force">Force all to be disposed, even if usage count is more than 0</param>
        /// <returns>Disposed item count. </returns>
        public int FreeItems(bool force = false)
        {
            int nDisposedCount = 0;

            if (GetAccessToItems())
            {
                for (int i = 0; i < m_aItems.Length; i++)
                {
                    if (m_aItems[i] != null)
                    {
                        // Each free call drops one reference; only items reaching zero are
                        // disposed unless forced.
                        m_aItems[i].RefCount--;

                        if ((m_aItems[i].RefCount <= 0) | force)
                        {
                            m_aItems[i].Dispose();
                            m_aItems[i] = default(T);

                            nDisposedCount++;
                        }
                    }
                }

                // The free list and the last index are rebuilt around the surviving items, which
                // keep their slots.
                m_listFreeLocations.Clear();

                m_iLastIndex = -1;
                for (int i = 0; i < m_aItems.Length; i++)
                    if (m_aItems[i] != null)
                        m_iLastIndex = i;
                for (int i = 0; i < m_iLastIndex; i++)
                    if (m_aItems[i] == null)
                        m_listFreeLocations.Add(i);

                ReleaseAccessToItems();

                return nDisposedCount;
            }
            return 0;
        }


        /// <summary>
        /// Adds item to this container.
        /// </summary>
        /// <param name="item">Desired item to store</param>
        /// <param name="AssumeNew">If true new item id is always returned.
        /// If false old item's id is returned in case it was already stored.</param>
        /// <returns>New or old id value of the item.</returns>
        public int AddItem(T item, bool AssumeNew = true)
        {
            if (!AssumeNew)
            {
                // Reuses an existing entry by adding a reference instead of storing the item
                // twice.
                int oldID = GetID(item);
                // Check if the item's already stored and return the ID if it is
                if (oldID >= 0)
                {
                    AddRef(oldID, 1);
                    return oldID;
                }
            }

            if (GetAccessToItems())
            {
                int bi = m_iLastIndex + 1;

                bool bFoundEmptySpot = false;
                int bu = 0;

                // Free indices are taken from the front; a slot still holding a disposed item is
                // dropped from the list but not reused.
                while (0 < m_listFreeLocations.Count && bu < m_listFreeLocations.Count)
                {
                    //Try find item location from free locations
                    bi = m_listFreeLocations[bu];
                    m_listFreeLocations.RemoveAt(bu);

                    // The cast assumes T is a TextureUVBase; other item types give null here and
                    // throw.
                    if (m_aItems[bi] == null || (m_aItems[bi] as TextureUVBase).IsDisposed)
                    {
                        //Immediate disposal happen in this point, so location is just deleted, not assigned with item
                        if (m_aItems[bi] == null)
                        {
                            bFoundEmptySpot = true;
                            break;
                        }
                    }
                }

                if (!bFoundEmptySpot)
                {
                    // No free slot, so the item is appended after the last used index.
                    bi = ++m_iLastIndex;
                }

                //Resize item array if needed
                if (m_iSize <= m_iLastIndex)
                {
                    m_iSize += 5;
                    Array.Resize(ref m_aItems, m_iSize);
                }

                if (m_aItems[bi] == null || (m_aItems[bi] as TextureUVBase).IsDisposed)
                {//Add new item to the container
                    m_aItems[bi] = item;
                }
                else
                {
                    m_aItems[bi] = item;
                }

                //Increase reference count
                m_aItems[bi].RefCount++;

                //Save index to item
                m_aItems[bi].ID = bi;

                ReleaseAccessToItems();

                return bi;
            }

            // -1 means the lock could not be taken and nothing was stored.
            return -1;
        }

        /// <summary>
        /// Adds reference to item so that item at id is not disposed if 
        /// FreeItems() function is called.
        /// </summary>
        /// <param name="id">identity value. Negative values are not accepted, and therefore corresponding
        /// item will not be changed</param>
        public void AddRef(int id, int count = 1)
        {
            if (GetAccessToItems())
            {
                // Ids past the array end are not checked and throw.
                if (0 <= id)
                {
                    if (m_aItems[id] != null)
                        m_aItems[id].RefCount += count;
                }

                ReleaseAccessToItems();

                
            }
        }

        public T GetItem(int id)
        {
            //Unset ID
            if (id < 0)
                return null;

            if (GetAccessToItems())
            {
                // Disposed items are removed lazily when read, and their slot is recycled.
                if (m_aItems[id] != null && m_aItems[id].IsDisposed)
                {
                    m_listFreeLocations.Add(id);
                    m_aItems[id] = null;
                    ReleaseAccessToItems();
                    return null;
                }

                ReleaseAccessToItems();

                // The slot is read after the lock is released, so another thread may change it in
                // between.
                return m_aItems[id];
            }


            return null;
        }

        public int GetID(T item)
        {
            if (item == null || item.IsDisposed)
                return -1;

            int pos = -1;

            if (GetAccessToItems())
            {

                //Find again
                for (int i = 0; i < m_aItems.Length; i++)
                {
                    if (m_aItems[i] == null)
                        continue;

                    // Equals is compared item by item; overriding Equals in T changes how
                    // duplicates are found.
                    if (m_aItems[i].Equals(item))
                    {
                        pos = i;
                        break;
                    }
                }

                ReleaseAccessToItems();
            }

            return pos;
        }

        //Allows set of null assignments
        public void DisposeItem(ref int id)
        {
                DisposeItem(id);

                // The id becomes -1 only once the slot is empty.
                if (GetItem(id) == null)
                    id = -1;
        }

        public void DisposeItem(int id)
        {
            if (id < 0)
                return;

            if (m_aItems == null)
                return;

            // Checked before the lock as a quick exit and again under the lock.
            if (m_aItems[id] == null)
                return;

            if (GetAccessToItems())
            {

                if (m_aItems[id] != null)
                {
                    DisposableItem itm = m_aItems[id];

                    // A count going below zero marks a stray release; the slot is cleared without
                    // disposing the item.
                    if (--itm.RefCount < 0)
                    {//Just remove invalid assignments
                        m_aItems[id] = null;
                    }
                    else if (m_aItems[id].RefCount == 0)
                    {//Remove item from container and add it's id to free ids container

                        T tmp = m_aItems[id];
                        m_aItems[id] = null;

                        if (!tmp.IsDisposed)
                            tmp.Dispose();

                        // Guarded so an index is never listed twice, which would let two adds
                        // share one slot.
                        if (!m_listFreeLocations.Contains(id))
                            m_listFreeLocations.Add(id);
                    }
                    else
                    {//Reference counting already handled above
                    }
                }

                ReleaseAccessToItems();
            }
        }

        //Private members
        private T[] m_aItems;
        private int m_iSize = 10;
        private int m_iLastIndex = -1;

        protected static bool bAllowDangeroseAsserts = false;

        List<int> m_listFreeLocations = null;

        SpinLock m_spinLock = new SpinLock();

        public uint m_uiFrame = 0;
    }
}

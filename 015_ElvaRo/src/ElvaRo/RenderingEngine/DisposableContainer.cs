using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using SharpDX;

namespace ElvaRo.RenderingEngine
{
    /// <summary>
    /// Keeps items in a growable slot array under a spin lock. The slot index is the item ID, and
    /// freed slots are reused before the array grows.
    /// </summary>
    internal class DisposableContainer<T> where T:DisposableItem
    {
        private T[] m_aItems;

        private int m_iLastIndex = -1;
        private int m_iSize = 10;

        private List<int> m_listFreeLocations = null;
        /// <summary>
        /// With SpinLock(true), entering twice from one thread throws, so these methods must not
        /// call each other while holding the lock.
        /// </summary>
        private SpinLock m_spinLock = new SpinLock(true);

        public uint m_uiFrame = 0;

        protected static bool bAllowDangeroseAsserts = false;

        public DisposableContainer()
        {
            m_aItems = new T[m_iSize];
            m_listFreeLocations = new List<int>(10);
        }
        private void Dispose(Boolean disposing)
        {
            if (disposing)
            {
                FreeItems(true);
            }

            m_listFreeLocations = null;
            m_aItems = null;
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
            Dispose(true);
        }


        /// <summary>
        /// Acquire access to item list / locations
        /// Returns true on success, false on failure / timeout
        /// 
        /// The delay parameter is the number of additional 1 ms attempts to make!
        /// 
        /// </summary>
        /// <returns></returns>
        private bool GetAccessToItems(int delay = 5)
        {
            // Makes delay + 1 attempts of 1 ms each, so the default of 5 waits about 6 ms before
            // giving up.
            bool bLock = false;
            while (0 <= delay)
            {
                try
                {
                    m_spinLock.TryEnter(1, ref bLock);
                    if (bLock)
                        break;
                }
                catch {
                }
                delay--;
            }

            return bLock;
        }

        /// <summary>
        /// Release the lock to items 
        /// </summary>
        private void ReleaseAccessToItems()
        {
            m_spinLock.Exit();
        }


        /// <summary>
        /// disposes all items in the array, used when array is distorted or to force clear items.
        /// Force switch will immediately clear and dispose of all items!
        /// </summary>
        /// <param name="force"></param>
        /// <returns></returns>
        public int FreeItems(bool force = false)
        {
            int count = 0;

            // Every item loses one reference here. Only items that reach 0, or all items when
            // force is set, are disposed. The free list and the last index are rebuilt around the
            // surviving items, which keep their slots.
            bool LockReceived = GetAccessToItems(5);
            if (LockReceived)
            {
                for (int i = 0; i < m_aItems.Length; i++)
                {
                    if (m_aItems[i] != null)
                    {
                        m_aItems[i].RefCount--;
                        if (m_aItems[i].RefCount <= 0 | force)
                        {
                            m_aItems[i].Dispose();
                            m_aItems[i] = null;
                            count++;
                        }
                    }
                }
                m_listFreeLocations.Clear();
                m_iLastIndex = -1;
                for (int i = 0; i < m_aItems.Length; i++)
                    if (m_aItems[i] != null)
                        m_iLastIndex = i;
                for (int i = 0; i < m_iLastIndex; i++)
                    if (m_aItems[i] == null)
                        m_listFreeLocations.Add(i);

                ReleaseAccessToItems();
                return count;
            }
            else
                return 0;
        }


        /// <summary>
        /// add item to used buffer, return id
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public int AddItem(T item, bool AssumeNew = true)
        {
            bool LockReceived;

            // GetID takes and releases the lock on its own, so another thread can add the same
            // item between the check and the insert below.
            if (!AssumeNew)
            {
                // make sure it doesn't already exist - if ever a more permanent solution is needed!
                int fid = GetID(item);
                if (fid >= 0)
                {
                    AddRef(fid);
                    return fid;
                }
            }

            // When the lock is not received, -1 is returned and the item is not stored.
            LockReceived = GetAccessToItems(5);
            if (LockReceived)
            {
                int newindex = m_iLastIndex + 1;
                bool newone = false;
                int i = 0;
                while (0 < m_listFreeLocations.Count && i < m_listFreeLocations.Count)
                {
                    newindex = m_listFreeLocations[i];
                    m_listFreeLocations.RemoveAt(i);
                    // Every slot in the array must hold a TextureUVBase. A slot that holds
                    // something else throws a NullReferenceException here.
                    if (m_aItems[newindex] != null && !(m_aItems[newindex] as TextureUVBase).IsDisposed)
                        continue; // still in use - skip it
                    if (m_aItems[newindex] == null)
                    {
                        // good to be used!
                        newone = true;
                        break;
                    }
                }

                if (!newone)
                {
                    // When no free slot is usable, the array grows by 5 slots at a time, starting
                    // from 10.
                    newindex = ++m_iLastIndex;

                    if (m_iSize <= m_iLastIndex)
                    {
                        m_iSize += 5;
                        Array.Resize(ref m_aItems, m_iSize);
                    }
                }

                // Either branch overwrites the slot, so the item that was there is dropped without
                // being disposed.
                if (m_aItems[newindex] == null || (m_aItems[newindex] as TextureUVBase).IsDisposed)
                    m_aItems[newindex] = item;
                else
                {
                    m_aItems[newindex] = item;
                }

                item.RefCount++;
                item.ID = newindex;

                ReleaseAccessToItems();
                return (newindex);

            }
            else
                return (-1);
        }

        /// <summary>
        /// add reference to a given id
        /// </summary>
        /// <param name="id"></param>
        public void AddRef(int id, int count = 1)
        {
            bool LockReceived = GetAccessToItems(5);
            if (LockReceived)
            {
                // An id past the array end throws while the lock is held, and that lock is never
                // released.
                if (id >=0)
                {
                    if (m_aItems[id] != null)
                        m_aItems[id].RefCount += count;
                }
                ReleaseAccessToItems();
            }
        }

        /// <summary>
        /// returns item reference, if the referenced item was disposed, returns null
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public T GetItem(int id)
        {
            if (id >= 0 )
            {
                bool LockReceived = GetAccessToItems(5);
                if (LockReceived)
                {
                    // A disposed item is removed lazily when someone reads it, and its slot goes
                    // back to the free list.
                    if (m_aItems[id] != null && m_aItems[id].IsDisposed)
                    {
                        m_listFreeLocations.Add(id);
                        m_aItems[id] = null;
                        ReleaseAccessToItems();
                        return null;
                    }
                    else
                    {
                        ReleaseAccessToItems();
                        return m_aItems[id];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// find item id in referenced buffer by equality comparison!
        /// (Not very fast for big volumes!)
        /// If enough time is not available, returns -1
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public int GetID(T item)
        {
            if (item == null || item.IsDisposed)
                return -1;

            int id = -1;
            // locking time suore for successfull search!
            bool LockReceived = GetAccessToItems(5);
            if (LockReceived)
            {
                for (int i = 0; i < m_aItems.Length; i++)
                {
                    if (m_aItems[i] != null)
                    {
                        // The search uses Equals, so a type that overrides it can match a
                        // different instance. The scan goes through the whole array.
                        if (m_aItems[i].Equals(item))
                        {
                            id = i;
                            break;
                        }
                    }
                }
                ReleaseAccessToItems();
            }
            return id;
        }



        /// <summary>
        /// Removes one reference, and if number of referenced objects = 0,
        /// disposes of object.
        /// </summary>
        public void DisposeItem(ref int id)
        {
            // The id is reset only when the slot is empty after the release. An item that still
            // has references keeps its id.
            DisposeItem(id);
            if (GetItem(id) == null)
                id = -1;
        }
        public void DisposeItem(int id)
        {
            if (id < 0)
                return;
            if (m_aItems == null)
                return;
            // This check is made without the lock, and it is repeated after the lock is taken.
            if (m_aItems[id] == null)
                return;

            bool LockReceived = GetAccessToItems(5);
            if (LockReceived)
            {
                if (m_aItems[id] != null)
                {
                    int newreference;
                    // A count below zero only clears the slot, without disposing the item or
                    // freeing the slot for reuse.
                    if ((newreference = --(m_aItems[id] as DisposableItem).RefCount) < 0)
                        m_aItems[id] = null;
                    else
                        if (m_aItems[id].RefCount == 0)
                        {
                            var item = m_aItems[id];
                            m_aItems[id] = null;

                            if (!item.IsDisposed)
                            {
                                item.Dispose();
                            }
                            // delete it or rather move it to a delete queue
                            if (m_listFreeLocations.Contains(id))
                            {
                                // ERROR!! should not!
                            }
                            else
                                m_listFreeLocations.Add(id);
                        }
                }
                ReleaseAccessToItems();
            }
        }
    }
}

/*
 * Keeps reference-counted disposable objects in a growable array guarded by a SpinLock, and hands
 * out slot indexes that callers use later to fetch, re-reference or release an object.
 * PooledObject supplies the reference count, the slot index it was stored under and a
 * disposing/disposed state. SpinLockPool<T> raises the count in addData and mutInternalBufferLock
 * and lowers it in removeData; once the count reaches zero it disposes the object and recycles the
 * slot through removedIndexes. Each pool operation tries a few times to take the lock and, if it
 * cannot, returns a neutral result (-1, default, 0 or nothing) without doing the work.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;

namespace ElvaRo.RenderingEngineV3
{
    /// <summary>
    /// Basic object requirements on SpinLock pooling.
    /// </summary>
    internal abstract class PooledObject : IDisposable
    {

        // Disposed flag
        private bool disposed = false;
        /// <summary>
        /// Set before the real cleanup runs, so a Dispose call made while that cleanup is in
        /// progress can tell it is nested.
        /// </summary>
        private bool disposing = false;

        /// <summary>Total reference count to this object. When the count is 0 - equal or less - the object is free to be removed from the container and disposed.</summary>
        public int referenceCount;
        /// <summary>Internal reference ID within binded SpinLockPool</summary>
        public int referenceID = -1;

        public PooledObject()
        {
        }

        /// <summary>Is this object currently disposed?</summary>
        public bool isDisposed { get { return this.disposed; } }
        /// <summary>Is this object currently disposing?</summary>
        public bool isDisposing { get { return this.disposing; } }

        //Implement IDisposable.
        public void Dispose()
        {
            // A repeat call returns at once while the first call is still running (disposing set,
            // disposed not yet set); after the first call has completed, a repeat call reruns only
            // Dispose(false).
            if (this.disposing)
            {
                if (!this.disposed)
                    return;
                this.Dispose(false);
            }
            else
            {
                // Marked before Dispose(true) so that a nested Dispose coming from inside the
                // cleanup takes the early-return path.
                disposing = true;
                // Take yourself off the Finalization queue.
                System.GC.SuppressFinalize(this);
                // Clean up managed and unmanaged resources.
                this.Dispose(true);
            }
        }
        /// <summary>Dispose-method, the actual disposing call.</summary>
        protected virtual void Dispose(bool disposing)
        {
            // Overrides add their own cleanup; this base part flags the object as disposed and
            // clears its reference count.
            this.disposed = true;
            this.referenceCount = 0;
        }
    }

    internal class SpinLockPool<T> where T: PooledObject
    {
        /// <summary>
        /// Slots are addressed by the indexes addData returns; an empty slot holds null.
        /// </summary>
        T[] list;
        protected static bool displayDebugMessages;
        /// <summary>
        /// Indexes of freed slots, which addData tries before appending past latestIndex.
        /// </summary>
        private List<int> removedIndexes;
        /// <summary>
        /// SpinLock is a mutable struct, so it must stay a non-readonly field; a copy would be a
        /// separate lock.
        /// </summary>
        private SpinLock spinLock;

        public uint processedCount;

        /// <summary>
        /// Highest slot index in use; -1 when nothing has been stored.
        /// </summary>
        private int latestIndex = -1;
        /// <summary>
        /// Current array length, grown by 5 whenever addData moves past it.
        /// </summary>
        private int containerSize = 10;


        public SpinLockPool()
        {
            this.list = new T[containerSize];
            removedIndexes = new List<int>(containerSize);
        }

        /// <summary>
        /// A forced removeAllData disposes every stored object whatever its count; afterwards list
        /// and removedIndexes are null.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if(disposing)
            {
                removeAllData(true);
            }

            removedIndexes = null;
            list = null;
        }
        public void Dispose()
        {
            GC.SuppressFinalize(this);
            this.Dispose(true);
        }

        /// <summary>
        /// Makes up to numOfTries+1 attempts (6 by default, because the loop runs down to 0), each
        /// waiting at most 1 ms. An exception from TryEnter is swallowed and counts as a failed
        /// attempt. A true result means the lock is held, and the caller must call releaseSpinLock.
        /// </summary>
        private bool trySpinLock(int numOfTries = 5)
        {
            bool hasLock = false;

            for (; 0 <= numOfTries; numOfTries--)
            {
                try
                {
                    spinLock.TryEnter(1, ref hasLock);

                    if (hasLock)
                    {
                        return hasLock;
                    }

                }
                catch
                {

                }
            }

            return hasLock;
        }
        private void releaseSpinLock()
        {
            spinLock.Exit();
        }


        /// <summary>Forces all data to be removed..</summary>
        public int removeAllData(bool forced = false)
        {
            int removed = 0;

            if (trySpinLock())
            {
                for (int i = 0; i < list.Length; i++)
                {
                    if (list[i] != null)
                    {
                        list[i].referenceCount--;
                        if (list[i].referenceCount <= 0 || forced)
                        {
                            list[i].Dispose();
                            list[i] = default(T);
                            removed++;
                        }
                    }
                }

                // Rebuilds the free list from the remaining objects: latestIndex becomes the last
                // occupied slot and every empty slot before it is listed. For example, occupied
                // slots 1 and 4 give latestIndex 4 and a free list of 0, 2, 3.
                removedIndexes.Clear();
                latestIndex = -1;
                for (int i = 0; i < list.Length; i++)
                {
                    if (list[i] != null)
                    {
                        for (int j = latestIndex + 1; j < i; j++)
                            removedIndexes.Add(j);
                        latestIndex = i;
                    }
                }

                releaseSpinLock();
                return removed;
            }

            return 0;
        }

        /// <summary>
        /// With forceContinuous false, an object already in the pool is not stored again; its count
        /// is raised and its existing index returned, with the lookup and the increment each taking
        /// the lock separately. Otherwise the object goes into the first listed free slot that is
        /// null, or else the slot after latestIndex. Its count is incremented and referenceID is
        /// set to the slot. Returns -1 if the lock cannot be taken.
        /// </summary>
        public int addData(T data, bool forceContinuous = true)
        {
            if (!forceContinuous)
            {
                int pos = findDataIndex(data);
                if (0 <= pos)
                {
                    mutInternalBufferLock(pos, 1);
                    return pos;
                }
            }

            if (trySpinLock())
            {
                int dataIndex = latestIndex + 1;
                bool shouldAdd = false;
                int i2 = 0; //  iteration limiter..
                // Takes entries from the front of the free list until one names a null slot; i2
                // stays 0 because RemoveAt shifts the list, and entries whose slot is occupied are
                // dropped along the way.
                while (0 < removedIndexes.Count && i2 < removedIndexes.Count)
                {
                    dataIndex = removedIndexes[i2];
                    removedIndexes.RemoveAt(i2);

                    if (list[dataIndex] == null || ((object)list[dataIndex] as TextureBlock).isDisposed)
                    {
                        if (list[dataIndex] == null) // not disposed.
                        {
                            shouldAdd = true;
                            break;
                        }
                    }
                }

                // No null free slot was found, so the object is appended after the highest used
                // index.
                if (shouldAdd == false)
                {
                    dataIndex = ++latestIndex;
                }

                // Grows in steps of 5; for example, with the initial 10 slots, latestIndex
                // reaching 10 resizes the array to 15.
                if (containerSize <= latestIndex)
                {
                    containerSize += 5;
                    Array.Resize(ref list, containerSize);
                }

                if (list[dataIndex] == null || ((object)list[dataIndex] as TextureBlock).isDisposed)
                {
                    list[dataIndex] = data;
                }
                else
                {
                    list[dataIndex] = data;
                }
                // The pool's own reference is counted, so one removeData after one addData brings
                // the count to 0 and frees the slot.
                data.referenceCount++;
                data.referenceID = dataIndex;

                releaseSpinLock();

                return dataIndex;
            }

            return -1;
        }

        /// <summary>
        /// Adds modifier to the count of the object at indexRef (a negative modifier lowers it) and
        /// ignores an empty slot or a negative index. It never disposes, even if the count falls to
        /// 0.
        /// </summary>
        public void mutInternalBufferLock(int indexRef, int modifier = 1)
        {
            if (trySpinLock())
            {
                if (0 <= indexRef)
                {
                    if (list[indexRef] != null)
                        list[indexRef].referenceCount+= modifier;
                }
                releaseSpinLock();
            }
        }

        /// <summary>
        /// Returns default for a negative index, for a failed lock, or for an object that has been
        /// disposed elsewhere. In that last case the slot is also cleared and added to the free
        /// list, so disposal done outside the pool is picked up here.
        /// </summary>
        public T getData(int index)
        {
            if (index < 0)
                return default(T);

            if (trySpinLock())
            {
                if (list[index] != null && list[index].isDisposed)
                {
                    removedIndexes.Add(index);
                    list[index] = default(T);
                    releaseSpinLock();
                    return default(T);
                }
                else
                {
                    releaseSpinLock();
                    return list[index];
                }
            }

            return default(T);
        }

        /// <summary>
        /// Linear search with Equals. A null or disposed argument returns -1 without locking, and
        /// -1 is also returned when no slot matches or the lock fails.
        /// </summary>
        public int findDataIndex(T data)
        {
            if (data == null)
                return -1;
            if (data.isDisposed)
                return -1;

            int i = -1;

            if (trySpinLock())
            {
                for (int x = 0; x < list.Length; x++)
                {
                    if (list[x] != null)
                    {
                        if (list[x].Equals(data))
                        {
                            i = x;
                            break;
                        }
                    }
                }
                releaseSpinLock();
            }

            return i;
        }

        /// <summary>Removes reference link from container if reference count drops to 0 or negative.</summary>
        public void removeData(ref int indexRef)
        {
            // Afterwards, if the slot reads empty, indexRef is set to -1 so the caller's handle no
            // longer names a freed slot.
            removeData(indexRef);
            if (getData(indexRef) == null)
                indexRef = -1;
        }
        /// <summary>Removes reference link from container if reference count drops to 0 or negative.</summary>
        public void removeData(int index)
        {
            if (index < 0)
                return;
            if (list == null)
                return;
            // A quick exit before locking; the slot is checked again under the lock in case it was
            // cleared in between.
            if (list[index] == null) // Index already released..
                return;



            if (trySpinLock())
            {
                if (list[index] != null)
                {
                    list[index].referenceCount--;
                    if (list[index].referenceCount < 0)
                    {
                        list[index] = default(T);
                    }
                    else if (list[index].referenceCount == 0)
                    {
                        T res = list[index];
                        list[index] = default(T);

                        if (!res.isDisposed)
                            res.Dispose();
                        if (!removedIndexes.Contains(index))
                            removedIndexes.Add(index);

                    }
                }
                releaseSpinLock();
            }

        }

    }
}

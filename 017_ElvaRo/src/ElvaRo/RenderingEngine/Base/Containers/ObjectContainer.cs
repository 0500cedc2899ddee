/*
 * Keeps reference-counted items in a growable array so that each one is addressed by a stable
 * integer index. Add puts an item in the first recorded free slot that is still empty, or appends
 * it after MaxIndex. The removal and cleanup paths lower RefCount, dispose items that reach zero
 * and return their slots to the free list. ObjectArray, FreeSlots and MaxIndex are shared state
 * guarded by one SpinLock taken through LockIt. When the lock can't be had, methods give up and
 * return -1, 0 or null instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace ElvaRo.RenderingEngine.Base.Containers {

    internal class ObjectContainer<T> where T : ObjectContainerItem {

        /// <summary>
        /// Data array.
        /// </summary>
        private T[] ObjectArray;

        protected static bool DisposeOnDestructor;

        /// <summary>
        /// Free indexes stored.
        /// </summary>
        private List<int> FreeSlots;

        /// <summary>
        /// Lock for overwrite method.
        /// </summary>
        private SpinLock LockList;

        /// <summary>
        /// Highest index handed out or still occupied; -1 means nothing is held, so the next append
        /// lands at 0.
        /// </summary>
        private int MaxIndex = -1;

        /// <summary>
        /// Mirrors ObjectArray.Length; it starts at 10 and grows in steps of 5 in Add.
        /// </summary>
        private int Capacity = 10;

        public uint Version = 0;

        public ObjectContainer() {
            ObjectArray = new T[Capacity];
            FreeSlots = new List<int>(10);
        }

        private void Dispose(bool disposing)
        {
            if (disposing) {
                DisposeStaticMemebers(true);
            }
            FreeSlots = null;
            ObjectArray = null;
        }

        /// <summary>
        /// Disposes every held item whatever its RefCount, then drops the array and the free list,
        /// so the container holds no storage afterwards.
        /// </summary>
        public void Dispose()
        {
            System.GC.SuppressFinalize(this);
            Dispose(true);
        }

        /// <summary>
        /// Makes timeout + 1 attempts that each wait up to one millisecond, so the default of 5
        /// gives six tries. Exceptions from TryEnter are swallowed and the attempt is retried.
        /// Callers call UnlockIt only when true came back.
        /// </summary>
        private bool LockIt(int timeout = 5)
        {
            bool taken = false;
            for (; 0 <= timeout; timeout--) {
                try {
                    LockList.TryEnter(1, ref taken);
                    if (taken == true) {
                        break;
                    }
                }
                catch {
                }
            }
            return taken;
        }

        private void UnlockIt()
        {
            LockList.Exit();
        }

        /// <summary>
        /// Lowers each item's count by one and disposes the items that reach zero, or every item
        /// when force is true. Free slots and MaxIndex are rebuilt around the items that survive.
        /// </summary>
        public int DisposeStaticMemebers(bool force = false)
        {
            int cleared = 0;
            if (LockIt()) {
                for (int i = 0; i < ObjectArray.Length; i++) {
                    if (ObjectArray[i] != null) {
                        // Every item that survives also loses one count, so a call acts as one
                        // release for each held item.
                        ObjectArray[i].RefCount--;
                        if (ObjectArray[i].RefCount <= 0 || force) {
                            ObjectArray[i].Dispose();
                            ObjectArray[i] = default(T);
                            cleared++;
                        }
                    }
                }
                // Free slots are rebuilt from scratch: MaxIndex becomes the highest occupied slot
                // and only the holes below it are listed. Example: counts 1,2,1,3 in slots 0–3
                // leave the items in slots 1 and 3, with MaxIndex 3 and free slots {0, 2}.
                FreeSlots.Clear();
                MaxIndex = -1;
                for (int i = 0; i < ObjectArray.Length; i++) {
                    if (ObjectArray[i] != null) {
                        MaxIndex = i;
                    }
                }
                for (int i = 0; i < MaxIndex; i++) {
                    if (ObjectArray[i] == null) {
                        FreeSlots.Add(i);
                    }
                }
                UnlockIt();
                return cleared;
            }
            else {
                // The lock was not taken, so nothing is released and 0 is reported.
                return 0;
            }
        }

        public int Add(T newItem, bool useFreeSlots = true)
        {
            int dataIndex;
            // With useFreeSlots false, an item already held (matched by Equals) is not stored
            // twice; its count is raised and its existing index is returned.
            if (useFreeSlots == false) {
                dataIndex = FindIndex(newItem);
                if (dataIndex >= 0) {
                    IncreaseRef(dataIndex);
                    return dataIndex;
                }
            }
            if (LockIt()) {
                dataIndex = MaxIndex + 1;
                bool dataIndexFound = false;
                uint iterate = 0;
                // RemoveAt shifts the list, so iterate stays 0 and each pass takes the next
                // recorded slot. Slots found occupied, disposed or not, are dropped from the list
                // and skipped.
                while (0 < FreeSlots.Count && iterate < FreeSlots.Count) {
                    dataIndex = FreeSlots[(int)iterate];
                    //Remove index from free space.
                    FreeSlots.RemoveAt((int)iterate);
                    //Check that the index is acctually free
                    if (ObjectArray[dataIndex] == null || ObjectArray[dataIndex].Disposed) {
                        if (ObjectArray[dataIndex] == null) {
                            dataIndexFound = true;
                            break;
                        }
                    }
                }
                //Find free spot which can be immediatly put to use.
                if (dataIndexFound == false) {
                    // No usable free slot was found, so the item is appended after the highest
                    // index.
                    dataIndex = ++MaxIndex;
                }
                //Handle to DataContainer size.
                if (Capacity <= MaxIndex) {
                    Capacity += 5;
                    Array.Resize(ref ObjectArray, Capacity);
                }
                //Add to DataArray.
                if (ObjectArray[dataIndex] == null || ObjectArray[dataIndex].Disposed) {
                    ObjectArray[dataIndex] = newItem;
                }
                else {
                    ObjectArray[dataIndex] = newItem;
                }
                // The container's own reference counts as one. The stored Index is the value to
                // pass to GetAt and the removal methods.
                newItem.RefCount += 1;
                newItem.Index = dataIndex;
                UnlockIt();
                return dataIndex;
            }
            else {
                // -1 means the lock could not be taken and the item was not stored.
                return -1;
            }
        }

        /// <summary>
        /// A negative index or an empty slot is ignored without notice; count is added to RefCount
        /// as given.
        /// </summary>
        public void IncreaseRef(int index, int count = 1)
        {
            if (LockIt()) {
                if (index >= 0) {
                    if (ObjectArray[index] != null) {
                        ObjectArray[index].RefCount += count;
                    }
                }
                UnlockIt();
            }
        }

        /// <summary>
        /// Returns null for a negative index, an empty slot or a failed lock. An item found
        /// Disposed is evicted here and its slot recorded as free, so disposal done outside the
        /// container is picked up on the next read.
        /// </summary>
        public T GetAt(int index)
        {
            if (index < 0) {
                return null;
            }
            if (LockIt()) {
                if (ObjectArray[index] != null) {
                    if (ObjectArray[index].Disposed) {
                        FreeSlots.Add(index);
                        ObjectArray[index] = null;
                        UnlockIt();
                        return null;
                    }
                }
                UnlockIt();
                return ObjectArray[index];
            }
            return null;
        }

        public int FindIndex(T newItem)
        {

            if (newItem == null) {
                return -1;
            }
            // A disposed item counts as absent and no scan is made; otherwise the first slot whose
            // item Equals newItem wins.
            if (newItem.Disposed) {
                return -1;
            }
            int dataIndex = -1;
            if (LockIt()) {
                for (int i = 0; i < ObjectArray.Length; i++) {
                    if (ObjectArray[i] != null) {
                        if (ObjectArray[i].Equals(newItem)) {
                            dataIndex = i;
                            break;
                        }
                    }
                }
                UnlockIt();
            }
            return dataIndex;
        }

        /// <summary>
        /// Removes object at the given index from the container.
        /// </summary>
        /// <param name="index">Index of the object to be removed; set to -1 when the object is gone.</param>
        public void RemoveUsingItem(ref int index)
        {
            // Reads the slot back after the removal. index becomes -1 when the slot is now empty,
            // and stays as it was while other references keep the item there.
            RemoveUsingIndex(index);
            if (GetAt(index) == null) {
                index = -1;
            }
        }

        /// <summary>
        /// Removes object at the given index from the container.
        /// </summary>
        /// <param name="index">Index of the object to be removed.</param>
        public void RemoveUsingIndex(int index)
        {
            // These early checks run before the lock is taken; the slot is checked again under the
            // lock.
            if (index < 0) {
                return;
            }
            if (ObjectArray == null) {
                return;
            }
            if (ObjectArray[index] == null) {
                return;
            }
            if (LockIt()) {
                if (ObjectArray[index] != null) {
                    ObjectContainerItem tempFDI = (ObjectContainerItem)ObjectArray[index];
                    // After the decrement, a count below zero empties the slot without disposing
                    // the item or recording the slot as free. Exactly zero disposes the item
                    // unless it is already disposed and records the slot once. Above zero leaves
                    // the item in place.
                    tempFDI.RefCount--;
                    if (ObjectArray[index].RefCount < 0) {
                        ObjectArray[index] = null;
                    }
                    else if (ObjectArray[index].RefCount == 0) {
                        ObjectContainerItem toDispose = ObjectArray[index];
                        ObjectArray[index] = null;
                        if (toDispose.Disposed == false) {
                            toDispose.Dispose();
                        }
                        if (FreeSlots.Contains(index) == false) {
                            FreeSlots.Add(index);
                        }
                    }
                }
                UnlockIt();
            }
        }

    }
}

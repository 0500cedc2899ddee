/*
 * Keeps reference-counted pool items in a growable array and hands out each item's slot index as
 * its handle. Add puts an item into a freed slot or past the last used one and raises its count.
 * Give looks an index up, IncreaseCount raises a count, and RemoveRef or Free lowers it and
 * disposes the item at zero. Clear drops one reference from every item at once. Every operation
 * that reads or changes the array first takes a SpinLock through Lock and gives up if it cannot
 * get it; in that case Add returns -1, Clear returns 0 and Give returns default.
 */
using System;
using System.Collections.Generic;
using System.Threading;

class BufferPool<BufType> where BufType : PoolItem {
	private BufType[] items;
	internal static bool sharedFlag;
	private List<int> freeIndices;
	private SpinLock spinLock;
	public uint tag;
	private bool isRemoving;
	private int lastIndex = -1;
	/// <summary>
	/// Starting slot count; Add raises it in steps of five.
	/// </summary>
	private int capacity = 10;
	public BufferPool() {
		items = new BufType[capacity];
		freeIndices = new List<int>(10);
	}
	private void DisposeRoutine(bool isDisposing) {
		if (isDisposing)
			Clear(true);
		freeIndices = null;
		items = null;
	}
	public void Dispose() {
		GC.SuppressFinalize(this);
		DisposeRoutine(true);
	}
	/// <summary>
	/// Makes at most six attempts (repeats runs from 5 down to 0), each a TryEnter with a 1 ms
	/// timeout, and swallows any exception so the next attempt follows. When the current thread
	/// already holds the lock, the loop does not run and false is returned.
	/// </summary>
	private bool Lock(int repeats = 5) {
		bool taken = false;
		for (; 0 <= repeats && !spinLock.IsHeldByCurrentThread; repeats--) {
			try {
				spinLock.TryEnter(1, ref taken);
				if (taken)
					break;
			} catch {
			}
		}
		return taken;
	}
	private void Unlock() {
		if (!spinLock.IsHeld)
			return;
		if (spinLock.IsHeldByCurrentThread)
			spinLock.Exit();
	}
	/// <summary>
	/// Drops one reference from every item and disposes those reaching zero, or all of them when
	/// force is set; the free list and lastIndex are rebuilt from the surviving items, so the next
	/// Add takes an empty slot or one past the last surviving item.
	/// </summary>
	public int Clear(bool force = false) {
		int removedCount = 0;
		if (Lock(5)) {
			for (int ix = 0; ix < items.Length; ix++) {
				if (items[ix] != null) {
					items[ix].entryCount--;
					if (items[ix].entryCount <= 0 || force) {
						items[ix].Dispose();
						items[ix] = default(BufType);
						removedCount++;
					}
				}
			}
			freeIndices.Clear();
			lastIndex = -1;
			for (int ix = 0; ix < items.Length; ix++) {
				if (items[ix] != null)
					lastIndex = ix;
			}
			for (int ix = 0; ix < lastIndex; ix++) {
				if (items[ix] == null)
					freeIndices.Add(ix);
			}
			Unlock();
			return removedCount;
		}
		return 0;
	}
	public int Add(BufType item, bool isFirst = true) {
		// A repeated add of an item that is already pooled only bumps its count and returns its
		// existing slot.
		if (!isFirst) {
			int nIx = IndexOf(item);
			if (0 <= nIx) {
				IncreaseCount(nIx);
				return nIx;
			}
		}
		if (Lock(5)) {
			int itemIx = lastIndex + 1;
			bool usedReused = false;
			int reuseIx = 0;
			// Pops free indices from the front until one names an empty slot; popped indices whose
			// slot is occupied are dropped from the list.
			while (0 < freeIndices.Count && reuseIx < freeIndices.Count) {
				itemIx = freeIndices[reuseIx];
				freeIndices.RemoveAt(reuseIx);
				if (items[itemIx] == null || items[itemIx].IsDisposed) {
					if (items[itemIx] == null) {
						usedReused = true;
						break;
					}
				}
			}
			if (!usedReused)
				itemIx = ++lastIndex;
			// Grows by five slots once lastIndex reaches capacity: with capacity 10 and lastIndex
			// 10, the array is resized to 15.
			if (capacity <= lastIndex) {
				capacity += 5;
				Array.Resize(ref items, capacity);
			}
			if (items[itemIx] != null && !items[itemIx].IsDisposed) {
				items[itemIx] = item;
			} else
				items[itemIx] = item;
			// The item records its own slot, and each add counts as one reference.
			item.entryCount++;
			item.arrayIx = itemIx;
			Unlock();
			return itemIx;
		}
		return -1;
	}
	public void IncreaseCount(int ix, int count = 1) {
		if (Lock(5)) {
			if (0 <= ix && items[ix] != null)
				items[ix].entryCount += count; 
			Unlock();
		}
	}
	public BufType Give(int ix) {
		if (ix < 0)
			return default(BufType);
		if (Lock(5)) {
			// A slot holding a disposed item is emptied and listed as free, so the caller gets
			// default instead of a dead item.
			if (items[ix] != null && items[ix].IsDisposed) {
				freeIndices.Add(ix);
				items[ix] = default(BufType);
				Unlock();
				return default(BufType);
			}
			Unlock();
			return items[ix];
		}
		return default(BufType);
	}
	/// <summary>
	/// Finds the slot by Equals; returns -1 for a null or disposed item, an item that is not
	/// pooled, or a lock that cannot be taken.
	/// </summary>
	public int IndexOf(BufType item) {
		if (item == null || item.IsDisposed)
			return -1;
		int retIndex = -1;
		if (Lock(5)) {
			for (int i = 0; i < items.Length; i++) {
				if (items[i] != null && items[i].Equals(item)) {
					retIndex = i;
					break;
				}
			}
			Unlock();
		}
		return retIndex;
	}
	/// <summary>
	/// Example: an item added once has count 1; Free drops it to 0, disposes it and empties the
	/// slot, Give then returns null and the caller's index becomes -1.
	/// </summary>
	public void Free(ref int ix) {
		RemoveRef(ix);
		if (Give(ix) == null)
			ix = -1;
	}
	public void RemoveRef(int ix) {
		if (ix < 0)
			return;
		if (items == null)
			return;
		if (items[ix] == null)
			return;
		// Proceeds only when the lock is taken.
		if (Lock(5)) {
			isRemoving = true;
			if (items[ix] != null) {
				items[ix].entryCount--;
				// A count below zero clears the slot without disposing the item or listing the
				// slot as free.
				if (items[ix].entryCount < 0)
					items[ix] = default(BufType);
				else if (items[ix].entryCount == 0) {
					// At zero the item is removed, disposed unless already disposed, and its slot
					// is listed as free once for Add to reuse.
					BufType item = items[ix];
					items[ix] = default(BufType);
					if (!item.IsDisposed)
						item.Dispose();
					if (!freeIndices.Contains(ix))
						freeIndices.Add(ix);
				}
			}
			Unlock();
			isRemoving = false;
		}
	}
}

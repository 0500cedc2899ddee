/*
 * Pools SharpDX Direct3D 11 buffers so a render item's vertex data can go into a native buffer
 * that is reused across frames. EnsureBuffer sizes an item's buffer through Acquire, which
 * binary-searches freeBuffers (kept sorted by capacity) for a reusable entry or creates one, and
 * through Release, which returns entries to that list. Entries stay in freeBuffers while handed
 * out, flagged InUse. The cleanup passes, run from SetFrame, RequestCleanup and the timer tick,
 * drop such entries or destroy ones idle longer than maxIdleFrames. Acquire, the cleanup passes
 * and the add and remove helpers work on freeBuffers under spinLock, and currentFrame stamps every
 * acquire, release and upload.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

internal class BufferPool : IDisposable, System.Windows.IWeakEventListener
{
    internal BufferPool(gtaqm engine)
    {
        // owner holds the engine through gtaqs; Dispose clears adkjz again, and EnsureBuffer and
        // ScheduleCleanup check owner.IsAlive before using it.
        this.owner.adkjz = engine;
        // The timer is bound to engine.sbnyt, so its ticks run on that dispatcher's thread, the
        // same dispatcher ScheduleCleanup posts to.
        this.cleanupTimer = new System.Windows.Threading.DispatcherTimer(System.Windows.Threading.DispatcherPriority.Normal, engine.sbnyt);
        // TimeSpan counts 100 ns ticks, 10,000 per millisecond, so 500 ms becomes 5,000,000 ticks.
        this.cleanupTimer.Interval = new TimeSpan((long)(10000 * BufferPool.TimerIntervalMs));
        // Subscribing through the weak event manager keeps the timer from holding the pool alive;
        // ticks arrive in ReceiveWeakEvent.
        TimerTickEventManager.AddListener(this.cleanupTimer, this);
    }

    public void Dispose()
    {
        GC.SuppressFinalize(this);
        this.Dispose(true);
    }

    protected virtual void Dispose(bool disposing)
    {
        // The disposing field is set on entry and never cleared, so a second call, even one made
        // while the first is still running, returns at once; ReceiveWeakEvent and CleanupUnused
        // also check it to ignore late work.
        if (this.disposed || this.disposing)
        {
            return;
        }
        this.disposing = true;
        if (disposing)
        {
            // The timer is copied to a local because the delegate may run later on the dispatcher,
            // after cleanupTimer has been set to null below.
            System.Windows.Threading.DispatcherTimer inner = this.cleanupTimer;
            if (inner != null)
            {
                var dispatcher = inner.Dispatcher;
                Action a = delegate ()
                {
                    inner.Stop();
                    TimerTickEventManager.RemoveListener(inner, this);
                };
                // Unhooking happens on the timer's dispatcher: directly when already on its
                // thread, queued at Send priority from other threads while shutdown has not
                // started, and not at all once shutdown has finished.
                if (dispatcher != null && !dispatcher.HasShutdownFinished)
                {
                    if (dispatcher.CheckAccess())
                    {
                        a();
                    }
                    else if (!dispatcher.HasShutdownStarted)
                    {
                        dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, a);
                    }
                }
            }
            if (this.reusedIndices != null)
            {
                this.reusedIndices.Clear();
            }
        }
        // With false ReleaseAll returns at once, so only the references are dropped below.
        this.ReleaseAll(disposing);
        this.cleanupTimer = null;
        this.freeBuffers = null;
        if (this.owner != null)
        {
            this.owner.adkjz = null;
        }
        this.reusedIndices = null;
        this.disposed = true;
    }

    /// <summary>
    /// Destroys every entry still in freeBuffers, including entries still handed out, together with
    /// its native buffer, and counts each as dfmfz in both statistics before emptying the list.
    /// isPooled is cleared first so the entry no longer counts as pooled.
    /// </summary>
    private void ReleaseAll(bool disposing)
    {
        if (!disposing || this.freeBuffers == null)
        {
            return;
        }
        bool flag = false;
        this.spinLock.Enter(ref flag);
        try
        {
            foreach (PooledBuffer pooledBuffer in this.freeBuffers)
            {
                if (pooledBuffer != null)
                {
                    pooledBuffer.isPooled = false;
                    pooledBuffer.Destroy(true);
                    this.frameStatistics.dfmfz += 1L;
                    this.totalStatistics.dfmfz += 1L;
                }
            }
            this.freeBuffers.Clear();
            this.listChanged = true;
        }
        finally
        {
            if (flag)
            {
                this.spinLock.Exit(false);
            }
        }
    }

    internal bool IsDisposed
    {
        get
        {
            return this.disposed;
        }
    }

    internal gtatl TotalStatistics
    {
        get
        {
            return this.totalStatistics;
        }
    }

    internal gtatl FrameStatistics
    {
        get
        {
            return this.frameStatistics;
        }
    }

    /// <summary>
    /// Snapshots the list under spinLock: kqsih counts entries flagged InUse, kqsij counts entries
    /// whose last upload is at least staleFrames old, kqsii is the entry count and kqsig is the
    /// remainder not in use. Example: at frame 100 with the default 40, an entry last uploaded at
    /// frame 60 or earlier, or never (-1), counts toward kqsij.
    /// </summary>
    internal gtatm GetUsage(long staleFrames = 40L)
    {
        bool flag = false;
        gtatm result = default(gtatm);
        this.spinLock.Enter(ref flag);
        if (!flag)
        {
            return result;
        }
        try
        {
            foreach (PooledBuffer pooledBuffer in this.freeBuffers)
            {
                if (pooledBuffer.InUse)
                {
                    result.kqsih++;
                }
                if (pooledBuffer.LastUploadFrame <= (long)(ulong)this.currentFrame - staleFrames)
                {
                    result.kqsij++;
                }
            }
            result.kqsii = this.freeBuffers.Count;
        }
        finally
        {
            this.spinLock.Exit(false);
        }
        flag = false;
        result.kqsig = result.kqsii - result.kqsih;
        return result;
    }

    internal long CurrentFrame
    {
        get
        {
            // The uint frame counter is widened to long, so values stay in 0..4294967295.
            return (long)((ulong)this.currentFrame);
        }
    }

    /// <summary>
    /// An entry qualifies if it is not handed out, was not acquired during the current frame and
    /// has the requested stride. An entry without a native buffer qualifies regardless of these,
    /// because Acquire then creates a fresh buffer for it.
    /// </summary>
    private bool IsReusable(PooledBuffer buffer, int stride)
    {
        return (!buffer.InUse && buffer.AcquiredFrame != this.currentFrame && buffer.Stride == stride) || !buffer.HasBuffer;
    }

    /// <summary>
    /// Returns null for a non-positive size or stride. In Pooled mode it binary-searches the first
    /// sortedCount entries of freeBuffers, kept in ascending capacity, for a reusable entry of at
    /// least size bytes; in other modes, or when nothing fits, it creates a new PooledBuffer. A
    /// chosen entry stays in freeBuffers, marked acquired in currentFrame.
    /// </summary>
    internal PooledBuffer Acquire(BufferSettings settings, int size, int stride, bool unused = false)
    {
        PooledBuffer pooledBuffer = null;
        if (size <= 0 || stride <= 0)
        {
            return null;
        }
        bool flag = false;
        if (this.mode == BufferPool.PoolMode.Pooled)
        {
            flag = false;
            this.spinLock.Enter(ref flag);
            if (flag)
            {
                try
                {
                    int found = -1;
                    // Removals shrink the list below sortedCount and make positions stale, so the
                    // list is re-sorted first; entries appended since the last sort lie past
                    // sortedCount and are not searched.
                    if (this.freeBuffers.Count < this.sortedCount)
                    {
                        this.SortBuffers();
                    }
                    int low = 0;
                    int high = this.sortedCount - 1;
                    while (0 < this.sortedCount)
                    {
                        // Example: capacities 64, 128, 256, 512 and size 200. Middle 1 (128) is
                        // too small, so low becomes 1; middle 2 (256) is larger, so high becomes 2
                        // and found is 2 if that entry is reusable; low + 1 == high then ends the
                        // loop.
                        int middle = low + (high - low) / 2;
                        PooledBuffer candidate = this.freeBuffers[middle];
                        // Too small: low moves up. When low and high become neighbours, high is
                        // the only remaining candidate and is checked directly.
                        if (candidate.Capacity < size)
                        {
                            low = middle;
                            if (high == low)
                            {
                                break;
                            }
                            if (low + 1 != high)
                            {
                                continue;
                            }
                            candidate = this.freeBuffers[high];
                            if (size <= candidate.Capacity && this.IsReusable(candidate, stride))
                            {
                                found = high;
                            }
                            break;
                        }
                        // Larger than needed: the entry is remembered if reusable and the search
                        // keeps narrowing toward smaller capacities.
                        if (size < candidate.Capacity)
                        {
                            high = middle;
                            if (this.IsReusable(candidate, stride))
                            {
                                found = high;
                            }
                            if (high == low || low + 1 == high)
                            {
                                break;
                            }
                            continue;
                        }
                        // Exact capacity: the backward loop walks the run of equal capacities to
                        // the lowest reusable index. If none of them is reusable, the forward loop
                        // takes the first reusable entry after middle, whose capacity is equal or
                        // larger.
                        if (this.IsReusable(candidate, stride))
                        {
                            found = middle;
                        }
                        for (int i = middle - 1; i >= 0; i--)
                        {
                            candidate = this.freeBuffers[i];
                            if (size > candidate.Capacity)
                            {
                                break;
                            }
                            if (this.IsReusable(candidate, stride))
                            {
                                found = i;
                            }
                        }
                        if (found >= 0)
                        {
                            break;
                        }
                        while (++middle < this.sortedCount)
                        {
                            if (this.IsReusable(this.freeBuffers[middle], stride))
                            {
                                found = middle;
                                break;
                            }
                        }
                        break;
                    }
                    if (0 <= found)
                    {
                        pooledBuffer = this.freeBuffers[found];
                    }
                    if (pooledBuffer != null)
                    {
                        pooledBuffer.MarkAcquired(this.currentFrame);
                        // Indices of reused entries are recorded only while listChanged is set;
                        // CleanupUnused reads them.
                        if (this.listChanged)
                        {
                            this.reusedIndices.Add(found);
                        }
                    }
                }
                finally
                {
                    this.spinLock.Exit(false);
                    flag = false;
                }
            }
        }
        // There are three outcomes, each counted in both statistics. A reused slot without a
        // native buffer gets a new buffer (dfmfv). No match yields a new PooledBuffer, created
        // already in use (dfmft). A reused slot with its buffer intact counts dfmfx and dfmfv.
        if (pooledBuffer != null && !pooledBuffer.HasBuffer)
        {
            SharpDX.Direct3D11.Buffer buffer = this.CreateBuffer(settings, size, stride);
            // Replace disposes any old native buffer and takes the new one's capacity.
            pooledBuffer.Replace(buffer, size, (long)((ulong)this.currentFrame));
            this.totalStatistics.dfmfv += 1L;
            this.frameStatistics.dfmfv += 1L;
        }
        else if (pooledBuffer == null)
        {
            SharpDX.Direct3D11.Buffer buffer2 = this.CreateBuffer(settings, size, stride);
            pooledBuffer = new PooledBuffer(this, buffer2, stride);
            this.totalStatistics.dfmft += 1L;
            this.frameStatistics.dfmft += 1L;
        }
        else
        {
            this.totalStatistics.dfmfx += 1L;
            this.totalStatistics.dfmfv += 1L;
            this.frameStatistics.dfmfx += 1L;
            this.frameStatistics.dfmfv += 1L;
        }
        return pooledBuffer;
    }

    /// <summary>
    /// Gives item a vertex buffer of at least elementCount * elementSize bytes and uploads the item
    /// into it, returning false for a null item, a dead owner or a non-positive size. A buffer that
    /// is big enough and still holds a native buffer is kept; a smaller one is released and a new
    /// one is acquired with stride elementSize. Example: 100 elements of 12 bytes need 1200, so a
    /// 1024-byte buffer is released and 1200 bytes are acquired.
    /// </summary>
    internal bool EnsureBuffer(RenderItem item, bool unused = false)
    {
        if (item == null || !this.owner.IsAlive)
        {
            return false;
        }
        int num = item.elementCount * item.elementSize;
        if (num <= 0)
        {
            return false;
        }
        PooledBuffer pooledBuffer = item.vertexBuffer;
        // With pooling disabled, the item's buffer is taken out of the list and destroyed on every
        // call, so each call acquires a new one.
        if (this.mode == BufferPool.PoolMode.Disabled)
        {
            if (pooledBuffer != null)
            {
                this.RemoveFromPool(pooledBuffer);
                pooledBuffer.Destroy(true);
                this.frameStatistics.dfmfz += 1L;
                this.totalStatistics.dfmfz += 1L;
            }
            pooledBuffer = null;
        }
        if (pooledBuffer != null)
        {
            if (pooledBuffer.Capacity >= num && pooledBuffer.HasBuffer)
            {
                this.totalStatistics.dfmfw += 1L;
                this.frameStatistics.dfmfw += 1L;
                this.totalStatistics.dfmfv += 1L;
                this.frameStatistics.dfmfv += 1L;
            }
            else
            {
                if (PooledBuffer.DebugTracking && !pooledBuffer.IsDisposed)
                {
                    pooledBuffer.Owner = null;
                }
                // An entry that has already lost its native buffer is dropped rather than
                // released.
                if (!pooledBuffer.HasBuffer)
                {
                    pooledBuffer = null;
                }
                else
                {
                    this.Release(pooledBuffer);
                }
                item.vertexBuffer = null;
                pooledBuffer = null;
            }
        }
        if (pooledBuffer == null)
        {
            // Both the local and item.vertexBuffer receive the acquired entry.
            pooledBuffer = (item.vertexBuffer = this.Acquire(BufferSettings.DynamicVertexBuffer, num, item.elementSize, false));
            if (PooledBuffer.DebugTracking)
            {
                pooledBuffer.Owner = item;
            }
        }
        // dfmga counts a second upload into the same buffer within one frame.
        if (pooledBuffer.LastUploadFrame == (long)((ulong)this.currentFrame))
        {
            this.frameStatistics.dfmga += 1L;
            this.totalStatistics.dfmga += 1L;
        }
        gtaqm engine = this.owner.adkjz;
        // The upload through gtaqm.ceiez is skipped when gtaqm.fcwkc is 2 or 3; the buffer is
        // still stamped as uploaded and counted.
        if (gtaqm.fcwkc != 2 && gtaqm.fcwkc != 3)
        {
            gtaqm.ceiez(engine.fcwax, pooledBuffer.NativeBuffer, item);
        }
        pooledBuffer.MarkUploaded((long)((ulong)this.currentFrame));
        this.totalStatistics.dfmfy += 1L;
        this.frameStatistics.dfmfy += 1L;
        item.wscaf = false;
        if (pooledBuffer != null)
        {
            // requestedSize records the bytes this item needs, which may be less than Capacity.
            pooledBuffer.requestedSize = num;
        }
        return true;
    }

    /// <summary>
    /// Creates the native buffer with owner.adkjz.fcwbx as the SharpDX device argument, the flags
    /// from settings and stride as the structure byte stride; a zero size or stride returns null
    /// without counting.
    /// </summary>
    private SharpDX.Direct3D11.Buffer CreateBuffer(BufferSettings settings, int size, int stride)
    {
        if (size == 0 || stride == 0)
        {
            return null;
        }
        this.totalStatistics.dfmfu += 1L;
        this.frameStatistics.dfmfu += 1L;
        return new SharpDX.Direct3D11.Buffer(this.owner.adkjz.fcwbx, size, settings.usage, settings.bindFlags, settings.cpuAccessFlags, settings.optionFlags, stride);
    }

    /// <summary>
    /// Only ticks from this pool's own timer are handled; once disposal has started, every event is
    /// reported as handled and ignored.
    /// </summary>
    bool System.Windows.IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
    {
        if (this.disposing)
        {
            return true;
        }
        if (sender == this.cleanupTimer)
        {
            this.OnTimerTick();
            return true;
        }
        return false;
    }

    /// <summary>
    /// When DebugTracking is set, each tick first breaks into the debugger. The idle sweep runs
    /// only if cleanupOptions includes Timer, which is the default.
    /// </summary>
    internal void OnTimerTick()
    {
        if (PooledBuffer.DebugTracking)
        {
            this.BreakForDebugging();
        }
        if (this.cleanupOptions.HasFlag(BufferPool.CleanupOptions.Timer))
        {
            this.RemoveIdleBuffers();
        }
    }

    private void BreakForDebugging()
    {
        Debugger.Break();
    }

    /// <summary>
    /// Waits at most 50 ms for spinLock and skips this tick if the lock stays held. The walk runs
    /// from the end so RemoveAt does not shift entries still to be visited. Example: at frame 20
    /// with the default 5, an entry last marked used at frame 14 (6 frames ago) is taken out; one
    /// used at frame 15 stays. Handed-out entries only leave the list; idle ones are destroyed.
    /// </summary>
    private void RemoveIdleBuffers()
    {
        bool flag = false;
        this.spinLock.TryEnter(50, ref flag);
        if (!flag)
        {
            return;
        }
        try
        {
            for (int i = this.freeBuffers.Count - 1; i >= 0; i--)
            {
                PooledBuffer pooledBuffer = this.freeBuffers[i];
                if (pooledBuffer.AcquiredFrame != this.currentFrame && pooledBuffer.FramesSinceUse((long)((ulong)this.currentFrame)) > (long)((ulong)this.maxIdleFrames))
                {
                    if (pooledBuffer.InUse)
                    {
                        this.RemoveFromPoolAt(i);
                    }
                    else
                    {
                        this.DestroyAt(i);
                    }
                }
            }
        }
        finally
        {
            this.spinLock.Exit(false);
        }
    }

    /// <summary>
    /// Runs CleanupUnused now, or posts it to the engine's dispatcher when asynchronous is set and
    /// that dispatcher exists; nothing happens once owner is no longer alive.
    /// </summary>
    private void ScheduleCleanup(bool asynchronous)
    {
        if (!this.owner.IsAlive)
        {
            return;
        }
        if (asynchronous && this.owner.adkjz != null && this.owner.adkjz.sbnyt != null)
        {
            Action caller = CleanupUnused;
            this.owner.adkjz.sbnyt.BeginInvoke(caller);
            return;
        }
        CleanupUnused();
    }

    private void CleanupUnused()
    {
        if (this.disposing)
        {
            return;
        }
        bool flag = false;
        this.spinLock.Enter(ref flag);
        if (!flag)
        {
            return;
        }
        try
        {
            // The recorded indices are used only when listChanged is false. Sorted and walked from
            // the highest down, each RemoveAt leaves the lower indices still to be visited
            // pointing at the same entries; entries there that are still handed out leave the
            // list.
            if (!this.listChanged)
            {
                int count = this.freeBuffers.Count;
                this.reusedIndices.Sort();
                for (int i = this.reusedIndices.Count - 1; i >= 0; i--)
                {
                    int index = this.reusedIndices[i];
                    if (index >= count)
                    {
                        break;
                    }
                    if (this.freeBuffers[index].InUse)
                    {
                        this.RemoveFromPoolAt(index);
                    }
                }
            }
            // Frame has the value 3, so HasFlag(Frame) holds only when both the Timer and
            // Immediate bits are set; with the default Timer alone, this pass is skipped.
            if (this.cleanupOptions.HasFlag(BufferPool.CleanupOptions.Frame))
            {
                for (int j = this.freeBuffers.Count - 1; j >= 0; j--)
                {
                    if (this.freeBuffers[j].FramesSinceUse((long)((ulong)this.currentFrame)) > (long)((ulong)this.maxIdleFrames))
                    {
                        this.DestroyAt(j);
                    }
                }
            }
            // Both the reuse record and the change flag are reset after every pass, whichever
            // branch ran.
            this.reusedIndices.Clear();
            this.listChanged = false;
        }
        finally
        {
            this.spinLock.Exit(false);
        }
    }

    /// <summary>
    /// Sorts the whole list by ascending capacity and records sortedCount, the prefix Acquire
    /// searches; Acquire calls it while holding spinLock. List.Sort is not stable, so entries of
    /// equal capacity may change order.
    /// </summary>
    internal void SortBuffers()
    {
        if (this.comparer == null)
        {
            this.comparer = new BufferPool.SizeComparer();
        }
        if (this.freeBuffers != null)
        {
            this.freeBuffers.Sort(this.comparer);
            this.sortedCount = this.freeBuffers.Count;
        }
    }

    /// <summary>
    /// The caller must hold spinLock. The entry is read before RemoveFromPoolAt shifts the list,
    /// then destroyed with its native buffer.
    /// </summary>
    private void DestroyAt(int index)
    {
        PooledBuffer pooledBuffer = this.freeBuffers[index];
        this.RemoveFromPoolAt(index);
        pooledBuffer.Destroy(true);
        this.frameStatistics.dfmfz += 1L;
        this.totalStatistics.dfmfz += 1L;
    }

    /// <summary>
    /// Marks the entry released at currentFrame. In Pooled mode it is added to freeBuffers unless
    /// it is still listed there from its acquisition; in the other modes the entry and its native
    /// buffer are destroyed.
    /// </summary>
    internal void Release(PooledBuffer buffer)
    {
        buffer.MarkReleased((long)((ulong)this.currentFrame));
        if (this.mode == BufferPool.PoolMode.Pooled)
        {
            if (!buffer.isPooled)
            {
                this.AddToPool(buffer);
                return;
            }
        }
        else
        {
            buffer.Destroy(true);
            this.frameStatistics.dfmfz += 1L;
            this.totalStatistics.dfmfz += 1L;
        }
    }

    /// <summary>
    /// Takes the lock and removes the entry by reference with a linear search; an entry not flagged
    /// isPooled is left alone.
    /// </summary>
    private void RemoveFromPool(PooledBuffer buffer)
    {
        bool flag = false;
        this.spinLock.Enter(ref flag);
        if (!flag)
        {
            return;
        }
        try
        {
            if (buffer.isPooled)
            {
                this.freeBuffers.Remove(buffer);
                this.listChanged = true;
                buffer.isPooled = false;
            }
        }
        finally
        {
            this.spinLock.Exit(false);
        }
    }

    /// <summary>
    /// Unlike RemoveFromPool this takes no lock, so it is only called from code already holding
    /// spinLock.
    /// </summary>
    private void RemoveFromPoolAt(int index)
    {
        PooledBuffer pooledBuffer = this.freeBuffers[index];
        if (pooledBuffer.isPooled)
        {
            pooledBuffer.isPooled = false;
            this.listChanged = true;
            this.freeBuffers.RemoveAt(index);
        }
    }

    /// <summary>
    /// Appends the entry unsorted, so it joins the searched range only after the next SortBuffers;
    /// dfmgb is counted even when the entry was already pooled.
    /// </summary>
    private void AddToPool(PooledBuffer buffer)
    {
        bool flag = false;
        this.spinLock.Enter(ref flag);
        if (!flag)
        {
            return;
        }
        try
        {
            if (!buffer.isPooled && !buffer.isPooled)
            {
                this.freeBuffers.Add(buffer);
                buffer.isPooled = true;
            }
        }
        finally
        {
            this.spinLock.Exit(false);
        }
        this.totalStatistics.dfmgb += 1L;
        this.frameStatistics.dfmgb += 1L;
    }

    /// <summary>
    /// Stores the frame and posts a cleanup to the engine dispatcher; SetFrame later compares
    /// pendingFrame with currentFrame.
    /// </summary>
    internal void RequestCleanup(uint frame)
    {
        this.pendingFrame = frame;
        this.ScheduleCleanup(true);
    }

    /// <summary>
    /// If pendingFrame differs from the frame being left, a cleanup runs synchronously before
    /// currentFrame advances, so that cleanup still sees the old frame number.
    /// </summary>
    internal void SetFrame(uint frame)
    {
        if (this.pendingFrame != this.currentFrame)
        {
            this.ScheduleCleanup(false);
        }
        this.currentFrame = frame;
        this.frameStatistics.hedyv();
    }

    private static readonly int TimerIntervalMs = 500;

    /// <summary>
    /// Length of the prefix of freeBuffers sorted by capacity at the last SortBuffers.
    /// </summary>
    private int sortedCount;

    /// <summary>
    /// Set whenever an entry leaves or is cleared from freeBuffers; CleanupUnused resets it.
    /// </summary>
    private bool listChanged;

    /// <summary>
    /// Frame number stamped onto entries; SetFrame sets it.
    /// </summary>
    private uint currentFrame;

    /// <summary>
    /// Has no initializer, so it starts as Pooled, the enum's zero value.
    /// </summary>
    private BufferPool.PoolMode mode;

    private bool disposed;

    private bool disposing;

    [NonSerialized]
    private System.Windows.Threading.DispatcherTimer cleanupTimer;

    private uint pendingFrame;

    [NonSerialized]
    private gtatl totalStatistics;

    [NonSerialized]
    private gtatl frameStatistics;

    private BufferPool.SizeComparer comparer;

    [NonSerialized]
    private gtaqs<gtaqm> owner = new gtaqs<gtaqm>(null);

    [NonSerialized]
    private List<PooledBuffer> freeBuffers = new List<PooledBuffer>();

    /// <summary>
    /// SpinLock is a mutable struct used in place through this field; copying it to a local or
    /// making the field readonly would lock a copy. Owner tracking (true) makes re-entry from the
    /// holding thread throw, so code run under the lock calls the At helpers, which take no lock.
    /// </summary>
    private SpinLock spinLock = new SpinLock(true);

    /// <summary>
    /// Indices into freeBuffers recorded by Acquire and consumed by CleanupUnused.
    /// </summary>
    private List<int> reusedIndices = new List<int>();

    /// <summary>
    /// Frames an entry may go unused before a cleanup pass takes it out.
    /// </summary>
    private uint maxIdleFrames = 5u;

    private BufferPool.CleanupOptions cleanupOptions = BufferPool.CleanupOptions.Timer;

    internal enum PoolMode
    {
        Pooled,
        Shared,
        Disabled
    }

    [Flags]
    internal enum CleanupOptions
    {
        None = 0,
        Timer = 1,
        Immediate = 2,
        Frame = 3
    }

    /// <summary>
    /// Orders entries by Capacity alone; stride and state play no part.
    /// </summary>
    private class SizeComparer : Comparer<PooledBuffer>
    {
        public override int Compare(PooledBuffer x, PooledBuffer y)
        {
            if (x.Capacity < y.Capacity)
            {
                return -1;
            }
            if (x.Capacity == y.Capacity)
            {
                return 0;
            }
            return 1;
        }
    }
}

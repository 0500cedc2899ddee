/*
 * Keeps a pool of Direct3D 11 dynamic buffers for one device, handing out entries whose capacity
 * fits a request and freeing entries that sit idle. Callers bracket each frame with BeginFrame and
 * EndFrame, which set currentFrame, the clock for every idle and reuse test, and run or queue a
 * Cleanup pass. Upload keeps a source's current entry while it still fits; otherwise it returns
 * that entry and calls Acquire, which binary-searches the capacity-sorted list or creates a new
 * buffer. Entries rejoin the list through Return, and a DispatcherTimer observed through
 * TimerTickEventManager frees entries idle longer than maxIdleFrames. poolLock guards
 * pooledBuffers, and the private RemoveAt and ReleaseAt expect the caller to hold it already.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using SharpDX;
using SharpDX.Direct3D11;
using Buffer = SharpDX.Direct3D11.Buffer;

namespace WelveLio
{
  internal class BufferPool : IDisposable, IWeakEventListener
  {
    private PoolMode mode;
    /// <summary>
    /// Set whenever an entry leaves pooledBuffers and cleared at the end of each Cleanup; Acquire
    /// records acquired indexes only while it is set.
    /// </summary>
    private bool listChanged;
    private uint currentFrame;
    /// <summary>
    /// Length of the prefix of pooledBuffers that SortBySize last ordered by capacity; Acquire
    /// searches only this prefix, so entries appended later by Add stay outside the search until
    /// the next sort.
    /// </summary>
    private int sortedCount;
    /// <summary>
    /// Created with thread-owner tracking, so a thread that enters it again while already holding
    /// it gets a LockRecursionException rather than spinning forever.
    /// </summary>
    private SpinLock poolLock = new SpinLock(true);
    [NonSerialized]
    private DispatcherTimer cleanupTimer;
    [NonSerialized]
    private lneup<lneuj> deviceRef = new lneup<lneuj>((lneuj) null);
    private static readonly int CleanupIntervalMs = 500;
    private bool disposed = false;
    private bool shuttingDown = false;
    [NonSerialized]
    private List<PooledBuffer> pooledBuffers = new List<PooledBuffer>();
    private List<int> acquiredIndexes = new List<int>();
    /// <summary>
    /// An entry is freed once FramesSinceUse exceeds this, so with 5 it needs 6 or more frames
    /// without use.
    /// </summary>
    private uint maxIdleFrames = 5;
    private CleanupFlags cleanupFlags = CleanupFlags.Timer;
    private uint lastEndedFrame;
    [NonSerialized]
    private lnexi totalStats;
    [NonSerialized]
    private lnexi frameStats;
    private SizeComparer sizeComparer;

    internal BufferPool(lneuj device)
    {
      this.deviceRef.wgebk = device;
      this.cleanupTimer = new DispatcherTimer(DispatcherPriority.Normal, device.wgduy);
      // A TimeSpan tick is 100 ns, so 10000 ticks make a millisecond and 500 ms becomes 5,000,000
      // ticks.
      this.cleanupTimer.Interval = new TimeSpan((long) (10000 * BufferPool.CleanupIntervalMs));
      // Registered as a weak listener, so the timer's Tick does not keep this pool alive; the
      // timer is not started here.
      TimerTickEventManager.AddListener((object) this.cleanupTimer, (IWeakEventListener) this);
    }

    public void Dispose()
    {
      GC.SuppressFinalize((object) this);
      this.Dispose(true);
    }

    protected virtual void Dispose(bool disposing)
    {
      // Set first so that timer ticks and deferred Cleanup calls arriving during teardown return
      // without touching the list.
      this.shuttingDown = true;
      bool canRelease = true;
      if (disposing)
      {
        TimerTickEventManager.RemoveListener((object) this.cleanupTimer, (IWeakEventListener) this);
        this.cleanupTimer.Stop();
        this.deviceRef.wgebk = (lneuj) null;
        this.acquiredIndexes.Clear();
        bool lockTaken = false;
        int timeoutMs = 2000;
        TimeSpan fromMilliseconds = TimeSpan.FromMilliseconds((double) timeoutMs);
        // The 2-second TryEnter only probes whether the lock can be had; on success it is released
        // at once and the full teardown below runs, otherwise ReleaseAll runs and the method
        // returns without nulling fields or setting disposed.
        this.poolLock.TryEnter(fromMilliseconds, ref lockTaken);
        if (lockTaken)
        {
          this.poolLock.Exit(false);
        }
        else
        {
          this.ReleaseAll(disposing);
          canRelease = false;
        }
      }
      if (!canRelease)
        return;
      this.ReleaseAll(disposing);
      // Once disposed is set, PooledBuffer.Dispose sees IsDisposed and releases its own buffer
      // instead of returning it here.
      this.cleanupTimer = (DispatcherTimer) null;
      this.pooledBuffers = (List<PooledBuffer>) null;
      this.deviceRef = (lneup<lneuj>) null;
      this.disposed = true;
      this.acquiredIndexes = (List<int>) null;
    }

    private void ReleaseAll(bool disposing)
    {
      if (disposing)
      {
        bool lockTaken = false;
        this.poolLock.Enter(ref lockTaken);
        lnfeh.wgitq(lockTaken, lnfgj.wgnyh(40477));
        if (!lockTaken)
          return;
        try
        {
          if (this.pooledBuffers != null)
          {
            foreach (PooledBuffer entry in this.pooledBuffers)
            {
              // InPool is cleared before Release(true) disposes the native buffer; each release
              // counts once in wgero of both statistics.
              entry.InPool = false;
              entry.Release(true);
              ++this.frameStats.wgero;
              ++this.totalStats.wgero;
            }
            this.pooledBuffers.Clear();
            this.listChanged = true;
            this.pooledBuffers = (List<PooledBuffer>) null;
          }
        }
        finally
        {
          this.poolLock.Exit(false);
        }
      }
      // Reached even when disposing is false, dropping the list reference without releasing any
      // entry.
      this.pooledBuffers = (List<PooledBuffer>) null;
    }

    internal bool IsDisposed => this.disposed;

    internal lnexi TotalStatistics => this.totalStats;

    internal lnexi FrameStatistics => this.frameStats;

    /// <summary>
    /// Counts entries in use into wgczv and entries whose last write is at least idleFrames old
    /// into wgert, then derives wgczp as total minus in use. With currentFrame 100 and the default
    /// 40, an entry last written at frame 60 counts as idle and one written at 61 does not.
    /// </summary>
    internal lnexj GetUsage(long idleFrames = 40)
    {
      bool lockTaken = false;
      lnexj usage = new lnexj();
      this.poolLock.Enter(ref lockTaken);
      if (!lockTaken)
        return usage;
      try
      {
        foreach (PooledBuffer entry in this.pooledBuffers)
        {
          if (entry.IsInUse)
            ++usage.wgczv;
          if (entry.LastWriteFrame <= (long) this.currentFrame - idleFrames)
            ++usage.wgert;
        }
        usage.wgers += this.pooledBuffers.Count;
      }
      finally
      {
        this.poolLock.Exit(false);
      }
      usage.wgczp = usage.wgers - usage.wgczv;
      return usage;
    }

    internal long CurrentFrame => (long) this.currentFrame;

    /// <summary>
    /// Because &amp;&amp; binds tighter than ||, an entry with no native buffer is reusable
    /// whatever its stride or in-use state; otherwise it must be free, not acquired in the current
    /// frame, and match the stride.
    /// </summary>
    private bool IsReusable(PooledBuffer entry, int stride) => !entry.IsInUse && (int) entry.AcquiredFrame != (int) this.currentFrame && entry.Stride == stride || !entry.HasBuffer;

    internal PooledBuffer Acquire(
      BufferSettings settings,
      int size,
      int stride,
      bool unused = false)
    {
      PooledBuffer found = (PooledBuffer) null;
      // A non-positive size or stride returns null before the lock is taken or any statistic
      // changes.
      if (size <= 0 || stride <= 0)
        return (PooledBuffer) null;
      bool lockTaken = false;
      // Only Pooled mode searches the list; in Retained and Disabled mode every call creates a new
      // buffer.
      if (this.mode == PoolMode.Pooled)
      {
        lockTaken = false;
        this.poolLock.Enter(ref lockTaken);
        if (lockTaken)
        {
          try
          {
            int foundIndex = -1;
            // A count below sortedCount means entries were removed since the last sort, so the
            // list is re-sorted before the search can index past its end.
            if (this.pooledBuffers.Count < this.sortedCount)
              this.SortBySize();
            // Binary search over capacity. With capacities 64, 128, 256, 512 and size 200: index 1
            // (128) is too small so low becomes 1, index 2 (256) fits so high becomes 2 and is
            // kept as the candidate, and low and high are then adjacent so the loop stops with
            // 256.
            int low = 0;
            int high = this.sortedCount - 1;
            while (0 < this.sortedCount)
            {
              int index = low + (high - low) / 2;
              PooledBuffer entry = this.pooledBuffers[index];
              // A larger capacity fits, so it becomes the candidate if reusable; as high only
              // moves down, any later candidate is smaller.
              if (size < entry.Capacity)
              {
                high = index;
                if (this.IsReusable(entry, stride))
                  foundIndex = high;
                if (low != high)
                {
                  if (low + 1 != high)
                    continue;
                  break;
                }
                break;
              }
              // Too small, so the search moves up; when low and high become adjacent, high is the
              // last entry left to test.
              if (size > entry.Capacity)
              {
                low = index;
                if (low != high)
                {
                  if (low + 1 != high)
                    continue;
                  entry = this.pooledBuffers[high];
                  if (size <= entry.Capacity && this.IsReusable(entry, stride))
                  {
                    foundIndex = high;
                    break;
                  }
                  break;
                }
                break;
              }
              // Exact capacity match.
              if (this.IsReusable(entry, stride))
                foundIndex = index;
              // The list is in ascending order, so entries to the left with capacity still at
              // least size have the same capacity; the loop keeps the lowest reusable index and
              // stops at the first smaller entry.
              for (int lowerIndex = index - 1; 0 <= lowerIndex; --lowerIndex)
              {
                entry = this.pooledBuffers[lowerIndex];
                if (size <= entry.Capacity)
                {
                  if (this.IsReusable(entry, stride))
                    foundIndex = lowerIndex;
                }
                else
                  break;
              }
              // When no exact-size entry is reusable, the first reusable entry further right wins,
              // which is the smallest larger capacity on offer.
              if (foundIndex < 0)
              {
                while ((index = index + 1) < this.sortedCount)
                {
                  entry = this.pooledBuffers[index];
                  if (this.IsReusable(entry, stride))
                  {
                    foundIndex = index;
                    break;
                  }
                }
              }
              break;
            }
            if (0 <= foundIndex)
              found = this.pooledBuffers[foundIndex];
            if (found != null)
            {
              // Stamping the acquire frame makes IsReusable refuse this entry for the rest of the
              // frame, even if it is returned meanwhile.
              found.MarkAcquired(this.currentFrame);
              if (this.listChanged)
                this.acquiredIndexes.Add(foundIndex);
            }
          }
          finally
          {
            this.poolLock.Exit(false);
          }
        }
      }
      // A reused entry with no native buffer keeps its wrapper and gets a new buffer through
      // Replace, counted in wgerk.
      if (found != null && !found.HasBuffer)
      {
        Buffer buffer = this.CreateBuffer(settings, size, stride);
        found.Replace(buffer, size, (long) this.currentFrame);
        ++this.totalStats.wgerk;
        this.frameStats.wgerk += 1;
      }
      else if (found == null)
      {
        // A new wrapper starts in use and stays outside pooledBuffers until Return adds it.
        Buffer buffer = this.CreateBuffer(settings, size, stride);
        found = new PooledBuffer(this, buffer, stride);
        ++this.totalStats.wgeri;
        ++this.frameStats.wgeri;
      }
      else
      {
        ++this.totalStats.wgerm;
        ++this.totalStats.wgerk;
        ++this.frameStats.wgerm;
        this.frameStats.wgerk += 1;
      }
      return found;
    }

    internal bool Upload(lneuc source, bool unused = false)
    {
      if (source == null || !this.deviceRef.IsAlive)
        return false;
      // Byte size is wgdbk times wgdbm, and wgdbm is passed on as the stride; for example 100 and
      // 12 give a 1200-byte buffer with stride 12.
      int size = source.wgdbk * source.wgdbm;
      if (size <= 0)
        return false;
      PooledBuffer entry = source.wgcyo;
      // With pooling disabled the source's entry is taken out of the list and released, so a fresh
      // buffer is always acquired below.
      if (this.mode == PoolMode.Disabled)
      {
        if (entry != null)
        {
          this.Remove(entry);
          entry.Release();
          ++this.frameStats.wgero;
          ++this.totalStats.wgero;
        }
        entry = (PooledBuffer) null;
      }
      // An entry that is too small or has lost its buffer is detached from the source; one that
      // still has a buffer goes back to the pool for others to use.
      if (entry != null && (entry.Capacity < size || !entry.HasBuffer))
      {
        if (PooledBuffer.TrackOwners && !entry.IsDisposed)
          entry.Owner = (lneuc) null;
        if (!entry.HasBuffer)
          entry = (PooledBuffer) null;
        else
          this.Return(entry);
        source.wgcyo = (PooledBuffer) null;
        entry = (PooledBuffer) null;
      }
      else if (entry != null)
      {
        ++this.totalStats.wgerl;
        ++this.frameStats.wgerl;
        ++this.totalStats.wgerk;
        ++this.frameStats.wgerk;
      }
      if (entry == null)
      {
        // Acquire returns the entry already marked in use, and it is stored on the source so the
        // next Upload can reuse it.
        entry = source.wgcyo = this.Acquire(BufferSettings.DynamicVertex, size, source.wgdbm, false);
        if (PooledBuffer.TrackOwners)
          entry.Owner = source;
      }
      // A second write to the same entry within one frame is counted in wgerp.
      if (entry.LastWriteFrame == (long) this.currentFrame)
      {
        ++this.frameStats.wgerp;
        ++this.totalStats.wgerp;
      }
      lneuj device = this.deviceRef.wgebk;
      // lneuj.wgdmx selects what is written: case 2 first converts wgdbu to the type wgdbt, and
      // the dynamic casts make the overload of UpdateCpuWritableBuffer be chosen at run time from
      // the value's actual type.
      if (lneuj.wgdmx == 2)
      {
        object data = Convert.ChangeType(source.wgdbu, source.wgdbt);
        lneuj.UpdateCpuWritableBuffer(device.wgdey, entry.NativeBuffer, (dynamic) data);
      }
      else if (lneuj.wgdmx == 3)
        lneuj.UpdateCpuWritableBuffer(device.wgdey, entry.NativeBuffer, (dynamic) source.wgdbs);
      else
        lneuj.UpdateCpuWritableBuffer(device.wgdey, entry.NativeBuffer, source);
      // The write frame is stamped after the upload, and GetUsage compares against it.
      entry.MarkWritten((long) this.currentFrame);
      ++this.totalStats.wgern;
      ++this.frameStats.wgern;
      source.wgfrq = false;
      if (entry != null)
        entry.UsedSize = size;
      return true;
    }

    /// <summary>
    /// Counts each native buffer creation in wgerj; the final argument is the structure byte stride
    /// of the SharpDX Buffer constructor.
    /// </summary>
    private Buffer CreateBuffer(BufferSettings settings, int size, int stride)
    {
      if (size == 0 || stride == 0)
        return (Buffer) null;
      ++this.totalStats.wgerj;
      ++this.frameStats.wgerj;
      return new Buffer(this.deviceRef.wgebk.wgdfy, size, settings.Usage, settings.Bind, settings.CpuAccess, settings.Options, stride);
    }

    bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
    {
      // Returning false for another sender tells the weak event manager the event was not handled;
      // during shutdown ticks are accepted but ignored.
      if (sender != this.cleanupTimer)
        return false;
      if (this.shuttingDown)
        return true;
      this.OnTimerTick();
      return true;
    }

    internal void OnTimerTick()
    {
      // PooledBuffer.TrackOwners is a static readonly false, so the debugger break occurs only if
      // that value is set to true.
      if (PooledBuffer.TrackOwners)
        this.BreakIntoDebugger();
      // The default cleanupFlags value of Timer passes this test; PerFrame contains the Timer bit
      // as well.
      if (!this.cleanupFlags.HasFlag((Enum) CleanupFlags.Timer))
        return;
      this.ReleaseIdleBuffers();
    }

    private void BreakIntoDebugger()
    {
      Debugger.Break();
    }

    private void ReleaseIdleBuffers()
    {
      bool lockTaken = false;
      // Waits at most 50 ms for the lock and skips this tick if it is busy; the next tick comes
      // 500 ms later.
      this.poolLock.TryEnter(50, ref lockTaken);
      if (!lockTaken)
        return;
      try
      {
        PooledBuffer entry;
        // Walking backwards keeps indexes not yet visited valid when RemoveAt shifts the list.
        for (int index = this.pooledBuffers.Count - 1; index >= 0; --index)
        {
          entry = this.pooledBuffers[index];
          // With currentFrame 20 an entry last used at frame 14 gives 6, above 5, so it is freed;
          // an entry never used has lastUseFrame -1 and gives 21.
          if ((long) entry.AcquiredFrame != (long) this.currentFrame && entry.FramesSinceUse((long) this.currentFrame) > (long) this.maxIdleFrames)
          {
            // A free entry is unlinked and its buffer disposed; an entry still in use is only
            // unlinked, so its holder keeps a working buffer.
            if (!entry.IsInUse)
              this.ReleaseAt(index);
            else
              this.RemoveAt(index);
          }
        }
      }
      finally
      {
        this.poolLock.Exit(false);
      }
    }

    private void ScheduleCleanup(bool deferred)
    {
      if (!this.deviceRef.IsAlive)
        return;
      // Deferred cleanup is queued with BeginInvoke on wgduy, the same dispatcher the timer was
      // created on, and runs after the current work; otherwise it runs at once on the calling
      // thread.
      if (deferred && this.deviceRef.wgebk != null && this.deviceRef.wgebk.wgduy != null)
        this.deviceRef.wgebk.wgduy.BeginInvoke((Delegate) (Action) (() => this.Cleanup()));
      else
        this.Cleanup();
    }

    private void Cleanup()
    {
      if (this.shuttingDown)
        return;
      bool lockTaken = false;
      this.poolLock.Enter(ref lockTaken);
      if (!lockTaken)
        return;
      try
      {
        // Recorded indexes are used only when listChanged is false, that is when no removal since
        // the last pass has shifted positions.
        if (!this.listChanged)
        {
          int count = this.pooledBuffers.Count;
          // Sorting and then walking from the highest index means each RemoveAt leaves the smaller
          // indexes still to visit unchanged.
          this.acquiredIndexes.Sort();
          for (int index = this.acquiredIndexes.Count - 1; index >= 0; --index)
          {
            int acquiredIndex = this.acquiredIndexes[index];
            if (acquiredIndex < count)
            {
              if (this.pooledBuffers[acquiredIndex].IsInUse)
                this.RemoveAt(acquiredIndex);
            }
            else
              break;
          }
        }
        // PerFrame is 3, the Timer and Immediate bits together, so this pass runs only when both
        // bits are set; the default Timer value alone does not qualify.
        if (this.cleanupFlags.HasFlag((Enum) CleanupFlags.PerFrame))
        {
          for (int index = this.pooledBuffers.Count - 1; index >= 0; --index)
          {
            // Unlike the timer pass, this one calls ReleaseAt without checking the in-use state or
            // the acquire frame.
            if (this.pooledBuffers[index].FramesSinceUse((long) this.currentFrame) > (long) this.maxIdleFrames)
              this.ReleaseAt(index);
          }
        }
        this.acquiredIndexes.Clear();
        this.listChanged = false;
      }
      finally
      {
        this.poolLock.Exit(false);
      }
    }

    /// <summary>
    /// Acquire also calls this while holding poolLock; the comparer is created on first use.
    /// </summary>
    internal void SortBySize()
    {
      if (this.sizeComparer == null)
        this.sizeComparer = new BufferPool.SizeComparer();
      if (this.pooledBuffers == null)
        return;
      this.pooledBuffers.Sort((IComparer<PooledBuffer>) this.sizeComparer);
      this.sortedCount = this.pooledBuffers.Count;
    }

    /// <summary>
    /// Expects poolLock held; Release and the wgero counts run even when RemoveAt finds the entry
    /// already out of the pool.
    /// </summary>
    private void ReleaseAt(int index)
    {
      PooledBuffer entry = this.pooledBuffers[index];
      this.RemoveAt(index);
      entry.Release();
      ++this.frameStats.wgero;
      ++this.totalStats.wgero;
    }

    /// <summary>
    /// MarkReturned clears the in-use flag and owner first; in Pooled mode the entry is added once,
    /// and in Retained and Disabled mode it is released at once.
    /// </summary>
    internal void Return(PooledBuffer entry)
    {
      entry.MarkReturned((long) this.currentFrame);
      if (this.mode == PoolMode.Pooled)
      {
        if (entry.InPool)
          return;
        this.Add(entry);
      }
      else
      {
        entry.Release();
        ++this.frameStats.wgero;
        ++this.totalStats.wgero;
      }
    }

    private void Remove(PooledBuffer entry)
    {
      bool lockTaken = false;
      this.poolLock.Enter(ref lockTaken);
      if (!lockTaken)
        return;
      try
      {
        if (!entry.InPool)
          return;
        this.pooledBuffers.Remove(entry);
        this.listChanged = true;
        entry.InPool = false;
      }
      finally
      {
        this.poolLock.Exit(false);
      }
    }

    /// <summary>
    /// Takes no lock, so callers must already hold poolLock; an entry not marked InPool is left in
    /// place.
    /// </summary>
    private void RemoveAt(int index)
    {
      PooledBuffer entry = this.pooledBuffers[index];
      if (!entry.InPool)
        return;
      entry.InPool = false;
      this.listChanged = true;
      this.pooledBuffers.RemoveAt(index);
    }

    /// <summary>
    /// Statistics count every call that gets the lock, including calls for an entry that is already
    /// pooled.
    /// </summary>
    private void Add(PooledBuffer entry)
    {
      bool lockTaken = false;
      this.poolLock.Enter(ref lockTaken);
      if (!lockTaken)
        return;
      try
      {
        if (!entry.InPool)
        {
          this.pooledBuffers.Add(entry);
          entry.InPool = true;
        }
      }
      finally
      {
        this.poolLock.Exit(false);
      }
      ++this.totalStats.wgerq;
      ++this.frameStats.wgerq;
    }

    internal void EndFrame(uint frame)
    {
      // Records the frame and queues a Cleanup on the dispatcher rather than running it inline.
      this.lastEndedFrame = frame;
      this.ScheduleCleanup(true);
    }

    internal void BeginFrame(uint frame)
    {
      // If the previous frame never reached EndFrame, cleanup runs synchronously before
      // currentFrame advances, so idle ages are measured against the old frame. After EndFrame(7)
      // with currentFrame 7, BeginFrame(8) skips this step.
      if (this.lastEndedFrame != this.currentFrame)
        this.ScheduleCleanup(false);
      this.currentFrame = frame;
      this.frameStats.wgerr();
    }

    /// <summary>
    /// Orders entries by ascending capacity and reports equal capacities as 0; List.Sort is
    /// unstable, so entries with the same capacity may change places.
    /// </summary>
    private class SizeComparer : Comparer<PooledBuffer>
    {
      public override int Compare(PooledBuffer x, PooledBuffer y)
      {
        if (x.Capacity < y.Capacity)
          return -1;
        return x.Capacity != y.Capacity ? 1 : 0;
      }
    }

    [Flags]
    internal enum CleanupFlags
    {
      None = 0,
      Timer = 1,
      Immediate = 2,
      PerFrame = 3,
    }

    /// <summary>
    /// Pooled is 0, the default value of the mode field, so a new pool searches and reuses entries.
    /// </summary>
    internal enum PoolMode
    {
      Pooled,
      Retained,
      Disabled,
    }
  }
}

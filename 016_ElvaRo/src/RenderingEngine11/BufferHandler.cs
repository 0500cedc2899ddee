/*
 * Pools Direct3D 11 buffers for one rendering engine so vertex data can reuse GPU memory across
 * frames instead of allocating a buffer on every update. UpdateVertexBuffer keeps a draw data's
 * own buffer while it is big enough. Otherwise it hands the old one to FreeBuffer and asks
 * GetFreeBuffer for the smallest free pooled buffer that fits, creating one when nothing fits.
 * Freed wrappers wait in m_BuffersFree, a list guarded by a SpinLock and sorted by capacity for a
 * binary search. MarkFrameStarting and MarkFrameEnd advance the frame counter and prune the pool.
 * A 500 ms dispatcher timer disposes pooled buffers not drawn for more than m_uiBufferLifeTime
 * frames.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine11.Diag;
using SharpDX.Direct3D11;

using Buffer = SharpDX.Direct3D11.Buffer;


namespace ElvaRo.RenderingEngine11
{
    /// <summary>
    /// Implements IWeakEventListener so the cleanup timer's ticks reach ReceiveWeakEvent through
    /// DispatcherTickEventManager rather than through a direct event handler.
    /// </summary>
    internal class BufferHandler : IDisposable, System.Windows.IWeakEventListener
    {
        /// <summary>
        /// Set only once Dispose has finished its cleanup; IsDisposed exposes it to wrappers, which
        /// then release their buffers directly instead of returning them here.
        /// </summary>
        protected bool m_bDisposed;
        /// <summary>
        /// Set as the first step of Dispose; timer ticks and queued end-of-frame cleanup check it
        /// and return early, so they stop touching the pool.
        /// </summary>
        protected bool m_bDisposing;
        /// <summary>
        /// Weak reference to the owning engine, whose device and context create and fill the
        /// buffers; UpdateVertexBuffer and EndFrameCleanup check IsAlive before using it.
        /// </summary>
        [NonSerialized]
        protected TypedWeakRef<RenderingEngine11> m_Engine = new TypedWeakRef<RenderingEngine11>(null);
        /// <summary>
        /// Runs on the engine's UpkeepDispatcher, so timed cleanup executes on that dispatcher's
        /// thread and competes with the render side for m_LockBuffersFree.
        /// </summary>
        [NonSerialized]
        protected System.Windows.Threading.DispatcherTimer m_cleanupTimer;

        /// <summary>
        /// Pool of wrappers returned through FreeBuffer. Entries below m_iFreeBufferCount are
        /// sorted ascending by AvailableSize, and later additions sit unsorted after them. A
        /// wrapper handed out by GetFreeBuffer stays in the list, marked reserved and in use, until
        /// EndFrameCleanup or the timed cleanup removes it.
        /// </summary>
        [NonSerialized]
        protected List<BufferWrapper> m_BuffersFree = new List<BufferWrapper>();
        /// <summary>
        /// Owner tracking is on, so re-entering on the holding thread throws LockRecursionException
        /// instead of spinning forever. That is why the helpers called with the lock held
        /// (DisposeWrapper, RemoveWrapperFromFreeBuffers(int), SortFreeBuffers) do not take it
        /// themselves.
        /// </summary>
        protected SpinLock m_LockBuffersFree = new SpinLock(true);
        /// <summary>
        /// Number of leading entries covered by the last sort; the binary search only looks below
        /// it. If removals make the list shorter than this, GetFreeBuffer re-sorts first.
        /// </summary>
        protected int m_iFreeBufferCount = 0;
        /// <summary>
        /// Indexes into m_BuffersFree of wrappers handed out this frame, which EndFrameCleanup uses
        /// to drop still-used wrappers from the pool. Any removal from the pool shifts entries and
        /// makes these indexes stale, which m_bTakenListInvalid records.
        /// </summary>
        protected List<int> m_listTakenIndexes = new List<int>();
        protected bool m_bTakenListInvalid = false;

        /// <summary>
        /// Current frame, set by MarkFrameStarting. Reservations, ages and update stamps are all
        /// measured against it.
        /// </summary>
        protected uint m_uiFrameNumber = 0;
        /// <summary>
        /// Last frame passed to MarkFrameEnd. MarkFrameStarting compares it with m_uiFrameNumber to
        /// detect a frame that ended without cleanup.
        /// </summary>
        protected uint m_uiLastEndFrame;

        protected BufferReuseType m_ReuseType = BufferReuseType.Always;
        /// <summary>
        /// Always pools freed buffers and searches the pool. Any other value skips the pool search
        /// and disposes freed buffers at once. Never also discards a draw data's own buffer on
        /// every update, so Existing only keeps reusing that owned buffer.
        /// </summary>
        internal enum BufferReuseType
        {
            Always,
            Existing,
            Never,
        }

        /// <summary>
        /// Cleanup timer period in milliseconds.
        /// </summary>
        static readonly int m_CleanupInterval = 500;

        /// <summary>
        /// Timed lets the cleanup timer dispose old buffers. AfterFrame equals Timed |
        /// WhenEncountered, so HasFlag(AfterFrame) holds only when both bits are set, and an
        /// AfterFrame value also passes the Timed and WhenEncountered checks.
        /// </summary>
        [Flags]
        internal enum BufferDisposeType
        {
            Never = 0,
            Timed = 0x1,
            WhenEncountered = 2,
            AfterFrame = 3,
        }

        /// <summary>
        /// Measured in frames since the last draw, and Age must exceed it: with 5, a buffer last
        /// drawn in frame 10 becomes disposable in frame 16.
        /// </summary>
        protected uint m_uiBufferLifeTime = 5;
        /// <summary>
        /// The default enables only the timer-driven disposal in CleanupOldBuffers.
        /// </summary>
        protected BufferDisposeType m_BufferDisposeTime = BufferDisposeType.Timed;

        [NonSerialized]
        protected BufferStatistics m_BufferStatsTotal;
        [NonSerialized]
        protected BufferStatistics m_BufferStatsFrame;

        /// <summary>
        /// The timer interval is 10,000 ticks per millisecond × 500 = 5,000,000 ticks. The timer
        /// starts at once, so ticks can arrive before the first frame has begun.
        /// </summary>
        internal BufferHandler(RenderingEngine11 Engine)
        {
            m_Engine.Target = Engine;
            m_cleanupTimer = new System.Windows.Threading.DispatcherTimer(System.Windows.Threading.DispatcherPriority.Normal, Engine.UpkeepDispatcher);
            m_cleanupTimer.Interval = new TimeSpan(TimeSpan.TicksPerMillisecond * m_CleanupInterval);
            DispatcherTickEventManager.AddListener(m_cleanupTimer, this);
            m_cleanupTimer.Start();
        }

        #region IDisposable, ~

        public void Dispose()
        {
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        /// <summary>
        /// With Disposing true, the timer is detached and the engine reference dropped before the
        /// pool is touched. The lock is then probed with a two-second limit. Fields are nulled and
        /// m_bDisposed is set only on the bContinue path.
        /// </summary>
        protected virtual void Dispose(bool Disposing)
        {
            this.m_bDisposing = true;

            bool bContinue = true;

            if (Disposing)
            {
                DispatcherTickEventManager.RemoveListener(m_cleanupTimer, this);
                m_cleanupTimer.Stop();
                m_Engine.Target = null;

                m_listTakenIndexes.Clear();

                //it's more important to exit the program than clean up,
                //so set a failsafe timeout.
                bool LockAcquired = false;
                m_LockBuffersFree.TryEnter(TimeSpan.FromSeconds(2.0d), ref LockAcquired);
                // The lock is released straight away: taking it only confirms that no other thread
                // holds it before CleanupBuffers takes it again.
                if (LockAcquired)
                {
                    m_LockBuffersFree.Exit(false);
                }
                else
                {
                    CleanupBuffers(Disposing);
                    bContinue = false;
                }
            }

            if (bContinue)
            {
                CleanupBuffers(Disposing);

                m_cleanupTimer = null;
                m_BuffersFree = null;
                m_Engine = null;
                m_bDisposed = true;
                m_listTakenIndexes = null;
            }
        }

        /// <summary>
        /// With Disposing true, every pooled wrapper's native buffer is released under the lock.
        /// InFreeList is cleared first so the wrapper no longer counts as pooled, and
        /// m_bTakenListInvalid is set because the recorded indexes now point at nothing. With
        /// Disposing false, only the list reference is dropped and no buffer is disposed.
        /// </summary>
        void CleanupBuffers(bool Disposing)
        {
            if (Disposing)
            {
                bool bLockAcquired = false;
                m_LockBuffersFree.Enter(ref bLockAcquired);
                Asserts.IsTrue(bLockAcquired, "Critical failure on lock operation. Report this incident to Arction.");
                if (!bLockAcquired)
                    return;

                try
                {
                    if (m_BuffersFree != null)
                    {
                        foreach (BufferWrapper wrapper in m_BuffersFree)
                        {
                            wrapper.InFreeList = false;
                            wrapper.ReallyDispose(true);
                            m_BufferStatsFrame.BufferDisposes++;
                            m_BufferStatsTotal.BufferDisposes++;
                        }
                        m_BuffersFree.Clear();
                        m_bTakenListInvalid = true;
                        m_BuffersFree = null;
                    }
                }
                finally
                {
                    m_LockBuffersFree.Exit(false);
                }
            }

            m_BuffersFree = null;
        }

        #endregion

        #region Buffer statistic

        internal bool IsDisposed
        {
            get
            {
                return m_bDisposed;
            }
        }

        internal BufferStatistics BufferStatsTotal
        {
            get
            {
                return m_BufferStatsTotal;
            }
        }

        internal BufferStatistics BufferStatsForFrame
        {
            get
            {
                return m_BufferStatsFrame;
            }
        }

        /// <summary>
        /// Counts pooled wrappers under the lock: InUse are reserved or handed out, Old were last
        /// updated at least FrameLimitOld frames ago, and Free is the rest of the pool.
        /// </summary>
        internal BufferCountStats GetBufferCounts(long FrameLimitOld = 40)
        {
            bool bLockAcquired = false;
            BufferCountStats s;
            s = new BufferCountStats();

            m_LockBuffersFree.Enter(ref bLockAcquired);
            if (!bLockAcquired)
                return s;
            try
            {
                foreach (BufferWrapper wrap in m_BuffersFree)
                {
                    if (wrap.InUse) s.InUse++;
                    // The limit is computed as a long because FrameLimitOld is long. At frame 10
                    // with the default 40 it is -30, and since LastUpdatedFrame is at least -1, no
                    // wrapper counts as old.
                    if (wrap.LastUpdatedFrame <= m_uiFrameNumber - FrameLimitOld) s.Old++;
                }
                s.Total += m_BuffersFree.Count;
            }
            finally
            {
                m_LockBuffersFree.Exit(false);
            }
            bLockAcquired = false;

            s.Free = s.Total - s.InUse;
            return s;
        }

        internal long CurrentFrame
        {
            get
            {
                return m_uiFrameNumber;
            }
        }

        #endregion

        #region Buffer handling

        /// <summary>
        /// A wrapper fits when it is not in use, was not already reserved this frame and has the
        /// requested stride. A wrapper whose buffer is gone matches regardless of those checks,
        /// because GetFreeBuffer then creates a fresh buffer for it.
        /// </summary>
        bool IsBufferFreeToUse(BufferWrapper wrapper, int stride)
        {
            return (!wrapper.InUse && (wrapper.ReservedFrame != m_uiFrameNumber) && ((wrapper.Stride == stride))) || (!wrapper.BufferValid);
        }

        /// <summary>
        /// Returns a wrapper holding at least size bytes, marked in use and reserved for the
        /// current frame, or null for a non-positive size or stride. Under Always, the sorted part
        /// of the pool is binary-searched for the smallest fitting free wrapper. Otherwise, or when
        /// nothing fits, a new buffer and wrapper are created after the lock is released.
        /// </summary>
        internal BufferWrapper GetFreeBuffer(BufferSettings bufferSettings, int size, int stride, bool requireNow = false)
        {
            BufferWrapper wrapper = null;
            if (size <= 0 || stride <= 0)
                return null;

            Queue<int> disposableIndexes = null;
            if (m_BufferDisposeTime.HasFlag(BufferDisposeType.WhenEncountered) && (m_uiBufferLifeTime >= 0))
            {
                disposableIndexes = new Queue<int>();
            }

            bool LockAcquired = false;

            if (m_ReuseType == BufferReuseType.Always)
            {
                LockAcquired = false;
                m_LockBuffersFree.Enter(ref LockAcquired);
                if (LockAcquired)
                {
                    try
                    {
                        int index = -1;
                        // Entries removed since the last sort leave m_iFreeBufferCount past the
                        // end, so the list is re-sorted before the binary search relies on it.
                        // Buffers added since then wait unsorted past m_iFreeBufferCount for the
                        // sort at frame start (StartDrawingFrame).
                        if (m_BuffersFree.Count < m_iFreeBufferCount)
                        {
                            this.SortFreeBuffers();
                        }

                        // left and right bound the search, and index holds the best free candidate
                        // seen so far. Example with capacities 64, 128, 256, 512 and size 200: mid
                        // 1 (128) is too small, so left becomes 1. Mid 2 (256) fits, becomes the
                        // candidate and right becomes 2. The bounds are now adjacent, so the loop
                        // breaks with index 2.
                        int left = 0;
                        int right = m_iFreeBufferCount - 1;
                        while (0 < m_iFreeBufferCount)
                        {
                            int mid = left + ((right - left) / 2);
                            var testWrapper = m_BuffersFree[mid]; ;

                            // Too small: left moves up to mid. Once only left and right remain,
                            // right is the last candidate and is checked directly.
                            if (testWrapper.AvailableSize < size)
                            {
                                left = mid;
                                if (right == left)
                                    break;
                                if ((left + 1) != right) continue;

                                testWrapper = m_BuffersFree[right]; //breaks perfect retrieval in some edge cases, but these will be at the end, so negligible performance lost.
                                if (size <= testWrapper.AvailableSize && IsBufferFreeToUse(testWrapper, stride))
                                {
                                    index = right;
                                    goto fount;
                                }
                                break;
                            }
                            else if (size < testWrapper.AvailableSize)
                            {
                                // Larger than needed: right moves down to mid, which becomes the
                                // candidate if free; a smaller fitting wrapper found later
                                // replaces it.
                                right = mid;
                                if (IsBufferFreeToUse(testWrapper, stride))
                                {
                                    index = right;
                                }
                                if (right == left)
                                    break;
                                if ((left + 1) != right) continue;
                                break;
                            }
                            else
                            {
                                // Exact size: lower neighbours of the same size are scanned and
                                // the lowest-index free one is kept. If none is free, the first
                                // free wrapper above mid is taken, which may be larger.
                                if (IsBufferFreeToUse(testWrapper, stride))
                                {
                                    index = mid;
                                }

                                //look at siblings in case multiple similar size buffers.
                                for (int siblingIndex = mid - 1; 0 <= siblingIndex; siblingIndex--)
                                {
                                    testWrapper = m_BuffersFree[siblingIndex];
                                    if (testWrapper.AvailableSize < size)
                                    {
                                        break;
                                    }
                                    if (IsBufferFreeToUse(testWrapper, stride))
                                    {
                                        index = siblingIndex;
                                    }
                                }
                                if (0 <= index) goto fount;

                                //look at siblings in case multiple similar size buffers.
                                for (int siblingIndex = mid + 1; siblingIndex < m_iFreeBufferCount; siblingIndex++)
                                {
                                    testWrapper = m_BuffersFree[siblingIndex];
                                    if (IsBufferFreeToUse(testWrapper, stride))
                                    {
                                        index = siblingIndex;
                                        goto fount;
                                    }
                                }

                                break;
                            }
                        }
                    // The chosen wrapper stays in m_BuffersFree and is only marked reserved. Later
                    // searches this frame skip it through IsBufferFreeToUse, and end-of-frame
                    // cleanup takes it out of the pool.
                    fount:

                        if (0 <= index) wrapper = m_BuffersFree[index];
                        if (wrapper != null)
                        {
                            wrapper.MarkReserved(m_uiFrameNumber);
                            if (m_bTakenListInvalid)
                                this.m_listTakenIndexes.Add(index);
                        }

                        if ((disposableIndexes != null) && disposableIndexes.Count > 0)
                        {
                            while (disposableIndexes.Count > 0)
                            {
                                int destroyIndex = disposableIndexes.Dequeue();
                                DisposeWrapper(destroyIndex);
                            }
                        }
                    }
                    finally
                    {
                        m_LockBuffersFree.Exit(false);
                    }
                }
            }

            // A pooled wrapper without a buffer gets a new one of exactly size bytes, while it
            // keeps its own stride.
            if (wrapper != null && !wrapper.BufferValid)
            {
                Buffer buffer = CreateBuffer(bufferSettings, size, stride);
                wrapper.SetBuffer(buffer, size, m_uiFrameNumber);
                m_BufferStatsTotal.DescriptorReuses++;
                m_BufferStatsFrame.DescriptorReuses++;
            }
            else if (wrapper == null)
            {
                // Nothing fitted: a brand-new wrapper starts in use and stays outside the pool
                // until FreeBuffer returns it.
                SharpDX.Direct3D11.Buffer buffer = CreateBuffer(bufferSettings, size, stride);
                wrapper = new BufferWrapper(this, buffer, stride);
                m_BufferStatsTotal.CreatedDescriptors++;
                m_BufferStatsFrame.CreatedDescriptors++;
            }
            else
            {
                m_BufferStatsTotal.BufferReuseReAssign++;
                m_BufferStatsTotal.DescriptorReuses++;
                m_BufferStatsFrame.BufferReuseReAssign++;
                m_BufferStatsFrame.DescriptorReuses++;
            }
            return wrapper;
        }

        /// <summary>
        /// Ensures dd.VertexBuffer holds VertexCount × VertexStride bytes and uploads the vertex
        /// data. Returns false for null data, a dead engine or an empty size. Example: 1,000
        /// vertices of stride 12 need 12,000 bytes. An 8,192-byte buffer already owned by dd goes
        /// back through FreeBuffer, and a pooled or new buffer of at least 12,000 bytes replaces
        /// it.
        /// </summary>
        internal bool UpdateVertexBuffer(DrawData11 dd, bool RequireNow = false)
        {
            if (dd == null || (!this.m_Engine.IsAlive))
                return false;

            int size = dd.VertexCount * dd.VertexStride;
            if (size <= 0)
                return false;

            var wrapper = dd.VertexBuffer;

            // Under Never, the owned wrapper is disposed on every call, so a new buffer is created
            // each time.
            if (m_ReuseType == BufferReuseType.Never)
            {
                if (wrapper != null)
                {
                    RemoveWrapperFromFreeBuffers(wrapper);
                    wrapper.ReallyDispose(true);

                    m_BufferStatsFrame.BufferDisposes++;
                    m_BufferStatsTotal.BufferDisposes++;
                }
                wrapper = null;
            }

            if (wrapper != null)
            {
                if (wrapper.AvailableSize < size || !wrapper.BufferValid)
                {
                    if (BufferWrapper.StoreDD && !wrapper.IsDisposed)
                    {
                        wrapper.DD = null;
                    }

                    // A wrapper whose buffer is gone is dropped instead of being returned to the
                    // pool.
                    if (!wrapper.BufferValid)
                    {
                        wrapper = null;
                    }
                    else
                    {
                        FreeBuffer(wrapper);
                    }
                    dd.VertexBuffer = wrapper = null;
                }
                else
                {
                    m_BufferStatsTotal.BufferReuseOld++;
                    m_BufferStatsFrame.BufferReuseOld++;
                    m_BufferStatsTotal.DescriptorReuses++;
                    m_BufferStatsFrame.DescriptorReuses++;
                }
            }


            if (wrapper == null)
            {
                wrapper = dd.VertexBuffer = GetFreeBuffer(BufferSettings.VertexBuffer, size, dd.VertexStride, false);
                if (BufferWrapper.StoreDD)
                    wrapper.DD = dd;
            }


            // DataRequiresUpdating stays true, so a second upload in the same frame is counted as
            // unnecessary but still performed.
            bool DataRequiresUpdating = true;
            if (wrapper.LastUpdatedFrame == m_uiFrameNumber)
            {
                m_BufferStatsFrame.BufferUnnecessaryUpdates++;
                m_BufferStatsTotal.BufferUnnecessaryUpdates++;
            }


            if (DataRequiresUpdating)
            {
                var engine = this.m_Engine.Target;
                // GpuUpdateType selects the upload source. 2 converts dd.ActArr to dd.ActArrType
                // and binds the UpdateCpuWritableBuffer overload at run time through dynamic. 3
                // passes ActiveArrayDynamic. Anything else passes dd itself.
                if (RenderingEngine11.GpuUpdateType == 2)
                {
                    object actArr = dd.ActArr;
                    Type type = dd.ActArrType;
                    dynamic arr = Convert.ChangeType(actArr, type);
                    RenderingEngine11.UpdateCpuWritableBuffer(engine.m_context, wrapper.Buffer, arr);
                }
                else if (RenderingEngine11.GpuUpdateType == 3)
                {
                    RenderingEngine11.UpdateCpuWritableBuffer(engine.m_context, wrapper.Buffer, dd.ActiveArrayDynamic);
                }
                else
                {
                    RenderingEngine11.UpdateCpuWritableBuffer(engine.m_context, wrapper.Buffer, dd);
                }
                engine = null;

                // The frame stamp lets the next upload in the same frame be counted as
                // unnecessary.
                wrapper.MarkUpdated(m_uiFrameNumber);
                m_BufferStatsTotal.BufferUpdates++;
                m_BufferStatsFrame.BufferUpdates++;
                dd.VertexDataDirty = false;
            }

            // m_UsedSize holds the bytes of valid data, which is less than AvailableSize when a
            // larger pooled buffer was chosen.
            if (wrapper != null)
                wrapper.m_UsedSize = size;

            return true;
        }

        /// <summary>
        /// Creates a buffer of exactly Size bytes on the engine's device, using the usage, binding,
        /// CPU access and options from Settings and Stride as the structure byte stride. A zero
        /// size or stride yields null. It relies on the engine still being alive.
        /// </summary>
        private Buffer CreateBuffer(BufferSettings Settings, int Size, int Stride)
        {
            if (Size == 0 || Stride == 0)
                return null;

            m_BufferStatsTotal.CreatedBuffers++;
            m_BufferStatsFrame.CreatedBuffers++;
            return new SharpDX.Direct3D11.Buffer(this.m_Engine.Target.m_device, Size, Settings.ResourceUsage, Settings.Binding, Settings.CpuAccess, Settings.ResourceOptions, Stride);
        }
        #endregion

        #region Cleanup related

        /// <summary>
        /// Handles each cleanup-timer tick and returns true for it, and false for any other sender.
        /// Ticks that arrive while Dispose runs do nothing.
        /// </summary>
        bool System.Windows.IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (sender == m_cleanupTimer)
            {
                if (m_bDisposing) return true;
                CleanupUnnecessaryBuffers();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Timer-driven cleanup: zombie handling runs only when StoreDD is set, and age-based
        /// disposal only when the dispose type includes Timed.
        /// </summary>
        internal void CleanupUnnecessaryBuffers()
        {
            if (BufferWrapper.StoreDD)
            {
                CleanupZombieWrappers();
            }
            if (m_BufferDisposeTime.HasFlag(BufferDisposeType.Timed))
            {
                CleanupOldBuffers();
            }
        }

        void CleanupZombieWrappers()
        {
            Debugger.Break();
        }

        /// <summary>
        /// Removes pooled wrappers not drawn for more than m_uiBufferLifeTime frames, skipping any
        /// reserved this frame. A wrapper still in use is only taken out of the pool, because its
        /// owner holds the buffer; free ones are disposed. If the lock is not free within 50 ms,
        /// this tick is skipped.
        /// </summary>
        void CleanupOldBuffers()
        {
            bool bLockAcquired = false;
            m_LockBuffersFree.TryEnter(50, ref bLockAcquired); //500 timeout causes lag in practice with big dataset sizes
            if (bLockAcquired == false)
                return;
            try
            {
                BufferWrapper wrapper = null;
                // The walk goes backwards so RemoveAt does not shift entries still to be visited.
                // Removals drop Count below m_iFreeBufferCount, so the next GetFreeBuffer
                // re-sorts.
                for (int i = m_BuffersFree.Count - 1; i >= 0; i--)
                {
                    wrapper = m_BuffersFree[i];
                    if (wrapper.ReservedFrame != m_uiFrameNumber && wrapper.Age(m_uiFrameNumber) > this.m_uiBufferLifeTime)
                    {
                        if (wrapper.InUse)
                            RemoveWrapperFromFreeBuffers(i);
                        else
                            DisposeWrapper(i);
                    }
                }
            }
            finally
            {
                m_LockBuffersFree.Exit(false);
            }
        }

        /// <summary>
        /// With async, queues the parameterless overload on the engine's UpkeepDispatcher so the
        /// caller does not wait for the lock; otherwise it runs inline.
        /// </summary>
        void EndFrameCleanup(bool async)
        {
            if (!this.m_Engine.IsAlive)
                return;
            if (async && m_Engine.Target != null && m_Engine.Target.UpkeepDispatcher != null)
            {
                Action act = new Action(EndFrameCleanup);
                m_Engine.Target.UpkeepDispatcher.BeginInvoke(act);
            }
            else
            {
                EndFrameCleanup();
            }
        }

        /// <summary>
        /// Takes wrappers handed out during the frame out of the pool if they are still in use.
        /// When the dispose type includes AfterFrame, it also disposes pooled wrappers older than
        /// the lifetime. The taken list and its invalid flag are then reset for the next frame.
        /// </summary>
        void EndFrameCleanup()
        {
            if (m_bDisposing)
                return;
            bool bLockAcquired = false;
            m_LockBuffersFree.Enter(ref bLockAcquired);
            if (bLockAcquired == false)
                return;
            try
            {
                BufferWrapper wrapper = null;

                if (!m_bTakenListInvalid)
                {
                    int iListCount = m_BuffersFree.Count;
                    // Indexes are sorted ascending and walked from the largest, so each RemoveAt
                    // leaves the smaller indexes still to visit pointing at the same entries. An
                    // index at or past the list length ends the walk.
                    m_listTakenIndexes.Sort();
                    for (int i = m_listTakenIndexes.Count - 1; 0 <= i; i--)
                    {
                        int index = m_listTakenIndexes[i];
                        if (iListCount <= index)
                            break; //then obviously is invalid
                        wrapper = m_BuffersFree[index];
                        if (wrapper.InUse)
                        {
                            RemoveWrapperFromFreeBuffers(index);
                        }
                    }
                }


                if (m_BufferDisposeTime.HasFlag(BufferDisposeType.AfterFrame))
                {
                    for (int i = m_BuffersFree.Count - 1; 0 <= i; i--)
                    {
                        if (m_BuffersFree[i].Age(m_uiFrameNumber) > this.m_uiBufferLifeTime)
                        {
                            DisposeWrapper(i);
                        }
                    }
                }
                m_listTakenIndexes.Clear();
                m_bTakenListInvalid = false;
            }
            finally
            {
                m_LockBuffersFree.Exit(false);
            }
        }

        /// <summary>
        /// Sorts the whole pool by AvailableSize and makes all of it searchable by setting
        /// m_iFreeBufferCount to Count. It must run with m_LockBuffersFree held, as GetFreeBuffer
        /// does. List.Sort is not stable, so wrappers of equal size may change order.
        /// </summary>
        internal void SortFreeBuffers()
        {
            if (m_comparer == null)
            {
                m_comparer = new BufferWrapperComparer();
            }
            if (m_BuffersFree != null)
            {
                m_BuffersFree.Sort(m_comparer);
                m_iFreeBufferCount = m_BuffersFree.Count;
            }
        }

        /// <summary>
        /// The caller holds m_LockBuffersFree. The wrapper is read before removal, because RemoveAt
        /// shifts the entry at index.
        /// </summary>
        void DisposeWrapper(int index)
        {
            BufferWrapper wrapper = m_BuffersFree[index];
            RemoveWrapperFromFreeBuffers(index);
            wrapper.ReallyDispose(true);
            m_BufferStatsFrame.BufferDisposes++;
            m_BufferStatsTotal.BufferDisposes++;
        }

        #endregion

        #region Freeing/pooling on release

        /// <summary>
        /// Marks the wrapper free at the current frame, then pools it under Always or disposes it
        /// at once under any other policy. A wrapper still in the pool from GetFreeBuffer is not
        /// added twice.
        /// </summary>
        internal void FreeBuffer(BufferWrapper Wrapper)
        {
            Wrapper.Free(m_uiFrameNumber);

            if (m_ReuseType == BufferReuseType.Always)
            {
                if (!Wrapper.InFreeList)
                {
                    AddBufferToFreeBuffers(Wrapper);
                }
            }
            else
            {
                Wrapper.ReallyDispose(true);
                m_BufferStatsFrame.BufferDisposes++;
                m_BufferStatsTotal.BufferDisposes++;
            }
        }

        /// <summary>
        /// Removes by reference under the lock, using a linear search, and does nothing for
        /// wrappers that are not pooled. Any removal marks the taken indexes stale.
        /// </summary>
        void RemoveWrapperFromFreeBuffers(BufferWrapper Wrapper)
        {
            bool LockEntered = false;
            m_LockBuffersFree.Enter(ref LockEntered);
            if (!LockEntered)
                return;
            try
            {
                if (Wrapper.InFreeList)
                {
                    m_BuffersFree.Remove(Wrapper);
                    m_bTakenListInvalid = true;
                    Wrapper.InFreeList = false;
                }
            }
            finally
            {
                m_LockBuffersFree.Exit(false);
            }
        }

        /// <summary>
        /// Index-based variant for callers that already hold the lock, such as the cleanup loops
        /// and DisposeWrapper; it takes no lock itself.
        /// </summary>
        void RemoveWrapperFromFreeBuffers(int index)
        {
            BufferWrapper Wrapper = m_BuffersFree[index];
            if (Wrapper.InFreeList)
            {
                Wrapper.InFreeList = false;
                m_bTakenListInvalid = true;
                m_BuffersFree.RemoveAt(index);
            }
        }

        /// <summary>
        /// Appends after the sorted range, so the binary search finds the new entry only after the
        /// pool is sorted again. The freeing statistics are counted even when the wrapper was
        /// already pooled.
        /// </summary>
        void AddBufferToFreeBuffers(BufferWrapper Wrapper)
        {
            bool LockEntered = false;
            m_LockBuffersFree.Enter(ref LockEntered);
            if (!LockEntered)
                return;
            try
            {
                if (!Wrapper.InFreeList && !Wrapper.InFreeList)
                {
                    this.m_BuffersFree.Add(Wrapper);
                    Wrapper.InFreeList = true;
                }
            }
            finally
            {
                m_LockBuffersFree.Exit(false);
            }

            m_BufferStatsTotal.BufferFreeings++;
            m_BufferStatsFrame.BufferFreeings++;
        }
        #endregion

        #region Frame update resolve

        /// <summary>
        /// Created on first sort and reused afterwards.
        /// </summary>
        BufferWrapperComparer m_comparer;
        /// <summary>
        /// Orders wrappers by AvailableSize ascending. Equal sizes compare as 0, so their relative
        /// order after Sort is unspecified.
        /// </summary>
        class BufferWrapperComparer : Comparer<BufferWrapper>
        {
            public override int Compare(BufferWrapper w1, BufferWrapper w2)
            {
                if (w1.AvailableSize < w2.AvailableSize)
                    return -1;
                if (w1.AvailableSize == w2.AvailableSize)
                    return 0;
                return 1;
            }
        }
        /// <summary>
        /// Records the ended frame and queues EndFrameCleanup on the upkeep dispatcher.
        /// </summary>
        internal void MarkFrameEnd(uint FrameNumber)
        {
            m_uiLastEndFrame = FrameNumber;
            this.EndFrameCleanup(true);
        }

        /// <summary>
        /// If the previous frame had no matching MarkFrameEnd, that cleanup runs inline before the
        /// frame number changes, and the per-frame statistics are then reset. Example: after
        /// MarkFrameEnd(7) in frame 7, starting frame 8 skips the inline cleanup.
        /// </summary>
        internal void MarkFrameStarting(uint FrameNumber)
        {
            if (m_uiLastEndFrame != m_uiFrameNumber)
            {
                EndFrameCleanup(false);
            }
            m_uiFrameNumber = FrameNumber;
            this.m_BufferStatsFrame.Clear();
        }
        #endregion
    }
}

/*
 * Wraps one Direct3D 11 buffer with the bookkeeping BufferPool needs: capacity, stride, in-use
 * state, pool membership, and the frames at which the buffer was acquired, written, used and
 * returned. An instance starts in use. Dispose gives it back to its pool through BufferPool.Return
 * while the pool is alive; otherwise Release disposes the native buffer and detaches it. Replace
 * lets the pool put a new native buffer into a reused entry, and the implicit conversions let an
 * instance stand in for a plain SharpDX Buffer in both directions.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Numerics;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Dynamic;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Threading;
using System.ComponentModel.DataAnnotations;
using System.Collections.Concurrent;
using System.Security.Cryptography;

using SharpDX;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using System.Diagnostics.CodeAnalysis;
using Buffer = SharpDX.Direct3D11.Buffer;

namespace WelveLio
{
    internal class PooledBuffer : IDisposable
    {

        private BufferSettings settings = BufferSettings.Default;
        private int useCount;
        private bool isExternal;
        private BufferPool pool;
        private Buffer buffer;
        /// <summary>
        /// Bytes last written by Upload or passed to Replace; it can be below capacity.
        /// </summary>
        internal int UsedSize;
        private int capacity;
        private int stride;
        /// <summary>
        /// While false, the Owner getter returns null, its setter does nothing, and
        /// BufferPool.OnTimerTick skips its debugger break.
        /// </summary>
        internal static readonly bool TrackOwners = false;
        private string debugName = "";
        private volatile bool inUse = false;
        private WeakReference ownerRef = new WeakReference(null);
        private bool disposed = false;
        private bool released = false;
        private long createdFrame = -1;
        private long lastWriteFrame = -1;
        /// <summary>
        /// Updated only by MarkUsed; -1 until the first use, and FramesSinceUse counts from it.
        /// </summary>
        private volatile int lastUseFrame = -1;
        private long returnedFrame = -1;
        /// <summary>
        /// Starts at uint.MaxValue so it matches no current frame until MarkAcquired runs.
        /// </summary>
        private uint acquiredFrame = uint.MaxValue;
        /// <summary>
        /// Set and cleared by BufferPool, true while the entry sits in pooledBuffers.
        /// </summary>
        internal volatile bool InPool = false;
        /// <summary>
        /// Capacity and UsedSize both start at the buffer's SizeInBytes, and the new entry counts
        /// as in use until it is returned.
        /// </summary>
        internal PooledBuffer(BufferPool pool, Buffer buffer, int stride)
        {
            this.pool = pool;
            this.buffer = buffer;
            this.stride = stride;
            if (buffer != null)
            {
                this.UsedSize = buffer.Description.SizeInBytes;
                this.capacity = buffer.Description.SizeInBytes;
            }
            if (this.pool != null)
            {
                this.createdFrame = pool.CurrentFrame;
            }
            inUse = true;
        }
        /// <summary>
        /// An external wrapper has no pool and a stride of -1, so disposing it releases the buffer
        /// directly.
        /// </summary>
        internal static PooledBuffer Wrap(Buffer buffer)
        {
            return new PooledBuffer(null, buffer, -1) { isExternal = true };
        }
        /// <summary>
        /// With disposeBuffer set, the native buffer is disposed while its object is locked; if
        /// wgdei gives no positive count, the pointer first gets an AddRef so that Dispose has a
        /// reference to drop. Without disposeBuffer only the managed reference is cleared.
        /// </summary>
        internal void Release(bool disposeBuffer = true)
        {
            GC.SuppressFinalize(this);
            this.released = true;
            if (disposeBuffer)
            {
                if (this.buffer == null)
                {
                    this.pool = null;
                    disposed = true;
                    inUse = false;
                    this.ownerRef = null;
                    return;
                }
                lock (this.buffer)
                {
                    int refCount = lneui.wgdei(this.buffer);
                    if (0 < refCount)
                    {
                        this.buffer.Dispose();
                    }
                    else
                    {
                        Marshal.AddRef(this.buffer.NativePointer);
                        this.buffer.Dispose();
                    }
                }
            }
            this.pool = null;
            this.buffer = null;
            disposed = true;
            inUse = false;
            this.ownerRef = null;
        }
        public void Dispose()
        {
            this.Dispose(true);
        }
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }
            // While the owning pool is alive, an entry in use goes back through Return and an
            // entry already returned is left alone; disposed stays false, so the pool can hand it
            // out again.
            if (disposing)
            {
                BufferPool owningPool = this.pool;
                if (owningPool != null)
                {
                    if (!owningPool.IsDisposed)
                    {
                        if (!inUse)
                        {
                            return;
                        }
                        owningPool.Return(this);
                        return;
                    }
                }
                // With no pool, or a disposed one, the entry is released and its native buffer
                // disposed.
                inUse = false;
                this.Release();
            }

        }

        /// <summary>
        /// Passes false so the finalizer clears references without disposing the native buffer.
        /// </summary>
        ~PooledBuffer()
        {
            this.Release(false);
        }
        /// <summary>
        /// The owner is held through a WeakReference, so tracking does not keep the source alive.
        /// </summary>
        internal lneuc Owner
        {
            get
            {
                if (TrackOwners && this.ownerRef != null && this.ownerRef.IsAlive)
                {
                    return this.ownerRef.Target as lneuc;
                }
                return null;
            }
            set
            {
                if (!TrackOwners)
                {
                    return;
                }
                this.ownerRef.Target = value;
            }
        }
        internal bool IsInUse
        {
            get
            {
                return this.inUse;
            }
        }
        internal int Capacity
        {
            get
            {
                return this.capacity;
            }
        }
        /// <summary>
        /// Disposes any current native buffer first; capacity comes from the new buffer's
        /// description, and a null buffer leaves the entry free with zero capacity.
        /// </summary>
        internal void Replace(Buffer newBuffer, int size, long frame)
        {
            if (this.buffer != null)
            {
                this.buffer.Dispose();
                this.buffer = null;
            }
            this.buffer = newBuffer;
            if (this.buffer != null)
            {
                this.inUse = true;
                this.capacity = this.buffer.Description.SizeInBytes;
                this.UsedSize = size;
                if (size < this.UsedSize)
                {
                    throw new ArgumentException("New size should not be smaller than old size");
                }
            }
            else
            {
                this.inUse = false;
                this.capacity = 0;
                this.UsedSize = 0;
            }
        }
        internal bool HasBuffer
        {
            get
            {
                return this.buffer != null;
            }
        }
        internal Buffer NativeBuffer
        {
            get
            {
                return this.buffer;
            }
        }
        internal BufferDescription Description
        {
            get
            {
                if (this.buffer == null)
                {
                    return default(BufferDescription);
                }
                return this.buffer.Description;
            }
        }
        internal string DebugName
        {
            get
            {
                return this.debugName;
            }
            set
            {
                this.debugName = value;
                if (this.buffer != null)
                {
                    this.buffer.DebugName = value;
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
        internal long LastWriteFrame
        {
            get
            {
                return this.lastWriteFrame;
            }
        }
        internal long LastUseFrame
        {
            get
            {
                return (long)this.lastUseFrame;
            }
        }
        internal long ReturnedFrame
        {
            get
            {
                return this.returnedFrame;
            }
        }
        internal uint AcquiredFrame
        {
            get
            {
                return this.acquiredFrame;
            }
        }
        internal int Stride
        {
            get
            {
                return this.stride;
            }
        }
        internal bool IsExternal
        {
            get
            {
                return this.isExternal;
            }
        }
        internal int UseCount
        {
            get
            {
                return this.useCount;
            }
        }
        internal void MarkReturned(long frame)
        {
            this.inUse = false;
            this.returnedFrame = frame;
            this.Owner = null;
        }
        internal void MarkAcquired(uint frame)
        {
            this.acquiredFrame = frame;
            this.inUse = true;
        }
        internal void MarkWritten(long frame)
        {
            this.lastWriteFrame = frame;
        }
        /// <summary>
        /// Counts uses within one frame: three calls in frame 7 leave useCount at 3, and the first
        /// call in frame 8 resets it to 1.
        /// </summary>
        internal void MarkUsed()
        {
            if (this.disposed)
            {
                return;
            }
            BufferPool owningPool = this.pool;
            if (owningPool == null || owningPool.IsDisposed)
            {
                return;
            }
            int frame = (int)this.pool.CurrentFrame;
            if (this.lastUseFrame == frame)
            {
                this.useCount++;
            }
            else
            {
                this.useCount = 1;
            }
            this.lastUseFrame = frame;
        }
        /// <summary>
        /// A value of frame minus lastUseFrame; for an entry never used, at frame 10 this gives 11.
        /// </summary>
        internal long FramesSinceUse(long frame)
        {
            return frame - (long)this.lastUseFrame;
        }
        public static implicit operator Buffer(PooledBuffer src)
        {
            if (src == null)
            {
                return null;
            }
            return src.buffer;
        }
        /// <summary>
        /// Each conversion wraps the buffer in a new external PooledBuffer, so two conversions of
        /// the same buffer give two distinct wrappers.
        /// </summary>
        public static implicit operator PooledBuffer(Buffer src)
        {
            if (src == null)
            {
                return null;
            }
            return PooledBuffer.Wrap(src);
        }
    }
}

/*
 * Wraps one SharpDX Direct3D 11 buffer with the bookkeeping BufferPool needs: whether it is handed
 * out (inUse) or listed in the pool (isPooled), its byte capacity and stride, and the frames at
 * which it was acquired, released, uploaded and used. BufferPool sets these through the Mark
 * methods, and Replace swaps the native buffer. Destroy ends the wrapper, while Dispose hands an
 * in-use entry back to its pool or destroys it when no live pool remains. Implicit conversions let
 * a wrapper stand in for a native buffer and let an external buffer be wrapped.
 */
using System;
using System.Runtime.InteropServices;

internal class PooledBuffer : IDisposable
{
    /// <summary>
    /// A new wrapper starts in use, with capacity and requestedSize taken from the buffer's
    /// SizeInBytes; createdFrame is set only when a pool is given.
    /// </summary>
    internal PooledBuffer(BufferPool pool, SharpDX.Direct3D11.Buffer buffer, int stride)
    {
        this.pool = pool;
        this.buffer = buffer;
        this.stride = stride;
        if (this.buffer != null)
        {
            this.requestedSize = buffer.Description.SizeInBytes;
            this.capacity = buffer.Description.SizeInBytes;
        }
        if (this.pool != null)
        {
            this.createdFrame = pool.CurrentFrame;
        }
        this.inUse = true;
    }

    /// <summary>
    /// External buffers get no pool, stride -1 and the isExternal mark.
    /// </summary>
    internal static PooledBuffer FromBuffer(SharpDX.Direct3D11.Buffer buffer)
    {
        return new PooledBuffer(null, buffer, -1)
        {
            isExternal = true
        };
    }

    /// <summary>
    /// Ends the wrapper and drops its pool, buffer and owner references. With disposeBuffer false,
    /// as from the finalizer, the native buffer is not disposed, since in finalization other
    /// objects may already have been finalized.
    /// </summary>
    internal void Destroy(bool disposeBuffer = true)
    {
        GC.SuppressFinalize(this);
        this.isReleased = true;
        if (disposeBuffer)
        {
            SharpDX.Direct3D11.Buffer obj;
            if ((obj = this.buffer) == null)
            {
                this.pool = null;
                this.isDisposed = true;
                this.inUse = false;
                this.ownerReference = null;
                return;
            }
            // The native object is locked while it is disposed. When gtaql.dhdbi returns zero or
            // less, Marshal.AddRef adds one COM reference first, so the release done by Dispose
            // leaves the native count where it was.
            lock (obj)
            {
                if (0 < gtaql.dhdbi(this.buffer))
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
        this.isDisposed = true;
        this.inUse = false;
        this.ownerReference = null;
    }

    public void Dispose()
    {
        this.Dispose(true);
    }

    /// <summary>
    /// An entry still in use goes back to its pool through Release, and one already released is
    /// left as is. With no pool, or a disposed one, the entry is destroyed outright.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (this.isDisposed)
        {
            return;
        }
        if (disposing)
        {
            BufferPool bufferPool = this.pool;
            if (bufferPool == null || bufferPool.IsDisposed)
            {
                this.inUse = false;
                this.Destroy(true);
                return;
            }
            if (!this.inUse)
            {
                return;
            }
            bufferPool.Release(this);
        }
    }

    ~PooledBuffer()
    {
        this.Destroy(false);
    }

    /// <summary>
    /// The owner is kept only when DebugTracking is set, and only through a weak reference, so the
    /// buffer does not keep its item alive; otherwise reads return null and writes are ignored.
    /// </summary>
    internal RenderItem Owner
    {
        get
        {
            if (PooledBuffer.DebugTracking && this.ownerReference != null && this.ownerReference.IsAlive)
            {
                return this.ownerReference.Target as gtaqf;
            }
            return null;
        }
        set
        {
            if (PooledBuffer.DebugTracking)
            {
                this.ownerReference.Target = value;
            }
        }
    }

    internal bool InUse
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
    /// Disposes the current native buffer and adopts the given one. A non-null buffer makes the
    /// entry in use, with capacity from its description; null resets the entry to empty with zero
    /// capacity.
    /// </summary>
    internal void Replace(SharpDX.Direct3D11.Buffer buffer, int size, long frame)
    {
        if (this.buffer != null)
        {
            this.buffer.Dispose();
            this.buffer = null;
        }
        this.buffer = buffer;
        if (this.buffer != null)
        {
            this.inUse = true;
            this.capacity = this.buffer.Description.SizeInBytes;
            this.requestedSize = size;
            if (size < this.requestedSize)
            {
                throw new ArgumentException(gtbbp.ljpln(20104));
            }
            return;
        }
        else
        {
            this.inUse = false;
            this.capacity = 0;
            this.requestedSize = 0;
        }
    }

    internal bool HasBuffer
    {
        get
        {
            return this.buffer != null;
        }
    }

    internal SharpDX.Direct3D11.Buffer NativeBuffer
    {
        get
        {
            return this.buffer;
        }
    }

    internal SharpDX.Direct3D11.BufferDescription Description
    {
        get
        {
            if (this.buffer == null)
            {
                return default(SharpDX.Direct3D11.BufferDescription);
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
            return this.isDisposed;
        }
    }

    internal long LastUploadFrame
    {
        get
        {
            return this.lastUploadFrame;
        }
    }

    internal long LastUseFrame
    {
        get
        {
            return (long)this.lastUseFrame;
        }
    }

    internal long ReleasedFrame
    {
        get
        {
            return this.releasedFrame;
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

    internal int UseCountInFrame
    {
        get
        {
            return this.useCountInFrame;
        }
    }

    internal void MarkReleased(long frame)
    {
        this.inUse = false;
        this.releasedFrame = frame;
        this.Owner = null;
    }

    internal void MarkAcquired(uint frame)
    {
        this.acquiredFrame = frame;
        this.inUse = true;
    }

    internal void MarkUploaded(long frame)
    {
        this.lastUploadFrame = frame;
    }

    /// <summary>
    /// Counts uses per frame while the pool is alive. Example: two calls in frame 7 leave
    /// useCountInFrame at 2, and a call in frame 8 resets it to 1. The frame is truncated to int to
    /// fit the volatile field.
    /// </summary>
    internal void MarkUsed()
    {
        if (this.isDisposed)
        {
            return;
        }
        BufferPool bufferPool = this.pool;
        if (bufferPool == null)
        {
            return;
        }
        if (bufferPool.IsDisposed)
        {
            return;
        }
        int num = (int)bufferPool.CurrentFrame;
        if (this.lastUseFrame == num)
        {
            this.useCountInFrame++;
        }
        else
        {
            this.useCountInFrame = 1;
        }
        this.lastUseFrame = num;
    }

    /// <summary>
    /// Example: lastUseFrame 14 at frame 20 gives 6; an entry never marked used (-1) gives 11 at
    /// frame 10.
    /// </summary>
    internal long FramesSinceUse(long frame)
    {
        return frame - (long)this.lastUseFrame;
    }

    /// <summary>
    /// Yields the wrapped native buffer, which is null after Destroy.
    /// </summary>
    public static implicit operator SharpDX.Direct3D11.Buffer(PooledBuffer src)
    {
        if (src == null)
        {
            return null;
        }
        return src.buffer;
    }

    /// <summary>
    /// Each conversion makes a new external wrapper, so converting the same native buffer twice
    /// gives two distinct objects.
    /// </summary>
    public static implicit operator PooledBuffer(SharpDX.Direct3D11.Buffer src)
    {
        if (src == null)
        {
            return null;
        }
        return PooledBuffer.FromBuffer(src);
    }

    private int useCountInFrame;

    private bool isExternal;

    private BufferPool pool;

    private SharpDX.Direct3D11.Buffer buffer;

    internal int requestedSize;

    private int capacity;

    private int stride;

    private BufferSettings settings = BufferSettings.Default;

    internal static readonly bool DebugTracking;

    private volatile bool inUse;

    private string debugName = "";

    private WeakReference ownerReference = new WeakReference(null);

    private bool isDisposed;

    private bool isReleased;

    private long createdFrame = -1L;

    private long lastUploadFrame = -1L;

    private volatile int lastUseFrame = -1;

    private long releasedFrame = -1L;

    /// <summary>
    /// uint.MaxValue marks never acquired, so IsReusable's same-frame check does not match a fresh
    /// entry for any frame below that value.
    /// </summary>
    private uint acquiredFrame = uint.MaxValue;

    internal volatile bool isPooled;
}

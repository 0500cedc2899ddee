using SharpDX.Direct3D11;
using System;
using System.Runtime.InteropServices;

/// <summary>
/// Hard memory link between gpu memory allocation pool and UI components.
/// Hard here means that memory cannot be released by the system, or memory
/// pool data can't be switched without intervention.
/// </summary>
internal class HeapBufferLink : IDisposable
{
	/// <summary>
	/// Number of times the link was referenced within the same frame.
	/// </summary>
	private int frameReferenceCount;

	/// <summary>
	/// True only for links made by FromBuffer, which have no pool and an element size of -1.
	/// </summary>
	private bool isStandalone;

	/// <summary>
	/// Parent address space pool
	/// </summary>
	private jjkky pool;

	/// <summary>
	/// The actual buffer data.
	/// </summary>
	private SharpDX.Direct3D11.Buffer buffer;

	/// <summary>
	/// Internal buffer length
	/// </summary>
	internal int Length;

	/// <summary>
	/// Byte count in memory block in video memory
	/// </summary>
	private int allocatedBytes;

	/// <summary>
	/// Byte count of one element
	/// </summary>
	private int elementSize;

	/// <summary>
	/// Name for debug purposes.
	/// </summary>
	private string debugName = "";

	/// <summary>
	/// Weak link to the owning object
	/// </summary>
	private WeakReference owner = new WeakReference(null);

	/// <summary>
	/// True if the owning object is tracked.
	/// </summary>
	internal static readonly bool TrackOwner;

	/// <summary>
	/// True if slot is reserved (alloc, recycled)
	/// </summary>
	private volatile bool isReserved;

	/// <summary>
	/// Timestamp when link was created
	/// </summary>
	private long creationTime = -1;

	/// <summary>
	/// Timestamp when link was disposed (memory released)
	/// </summary>
	private long releaseTime = -1;

	/// <summary>
	/// Timestamp of last frame when the link was referenced
	/// </summary>
	private volatile int lastReferencedFrame = -1;

	/// <summary>
	/// Timestamp when memory allocation was forfeitted
	/// </summary>
	private long forfeitTime = -1;

	/// <summary>
	/// Disposal reason
	/// </summary>
	private uint disposalReason = 0xFFFFFFFF;

	/// <summary>
	/// Once set, Dispose returns at once, so a link is released at most once through Dispose.
	/// </summary>
	private bool isDisposed;

	private bool releaseStarted;

	/// <summary>
	/// True if allocation corresponds to current system buffer version.
	/// </summary>
	internal volatile bool IsCurrentVersion;

	/// <summary>
	/// Creation flags for resource
	/// </summary>
	private BufferCreationFlags creationFlags = BufferCreationFlags.Default;

	/// <summary>
	/// A null buffer leaves Length and allocatedBytes at zero. Without a pool, creationTime stays
	/// -1. A new link always starts reserved.
	/// </summary>
	internal HeapBufferLink(jjkky pool, SharpDX.Direct3D11.Buffer buffer, int elementSize)
	{
		this.pool = pool;
		this.buffer = buffer;
		this.elementSize = elementSize;

		if (buffer != null)
		{
			Length = buffer.Description.SizeInBytes;
			this.allocatedBytes = buffer.Description.SizeInBytes;
		}
		if (this.pool != null)
		{
			this.creationTime = pool.mtqxi;
		}

		this.isReserved = true;
	}

	/// <summary>
	/// Creates a HeapBufferLink from a SharpDX.Direct3D11.Buffer instance which will be disposed by the finalizer.
	/// </summary>
	internal static HeapBufferLink FromBuffer(SharpDX.Direct3D11.Buffer buffer)
	{
		// With no pool, Dispose goes straight to Release(true) rather than handing the link back
		// to a pool.
		return new HeapBufferLink(null, buffer, -1)
		{
			isStandalone = true
		};
	}

	/// <summary>
	/// Releases the link and optionally the buffer.
	/// </summary>
	/// <param name="disposeBuffer"></param>
	internal void Release(bool disposeBuffer = true)
	{
		// After an explicit release the finalizer would only repeat the work, so it is suppressed
		// first.
		GC.SuppressFinalize(this);

		releaseStarted = true;

		// destroy buffer
		if (disposeBuffer)
		{
			if (buffer == null)
			{
				pool = null;
				isDisposed = true;
				isReserved = false;
				owner = null;
				return;
			}

			// Locking on the buffer keeps two links that share one native buffer from counting and
			// disposing it at the same time.
			lock (buffer)
			{
				int referenceCount = jjkli.mtrdn(buffer);

				if (0 < referenceCount)
				{
					buffer.Dispose();
				}
				else
				{
					// When the reported count is not positive, a reference is added first so that
					// the following Dispose has one of its own to release.
					Marshal.AddRef(buffer.NativePointer);
					buffer.Dispose();
				}
			}
		}

		// Drop references
		{
			// The references are dropped even when disposeBuffer is false, so the link no longer
			// holds the buffer or its pool once released.
			pool = null;
			buffer = null;
			isDisposed = true;
			isReserved = false;
			owner = null;
		}
	}

	/// <summary>
	/// Typical IDispose override.
	/// </summary>
	public void Dispose()
	{
		Dispose(true);
	}

	/// <summary>
	/// While the pool is live, a reserved link is handed back to the pool rather than destroyed,
	/// and an unreserved link is left alone. Without a live pool, the buffer itself is released.
	/// </summary>
	protected virtual void Dispose(bool disposing)
	{
		if (isDisposed)
			return;
		if (disposing)
		{
			var parentPool = this.pool;
			if (parentPool != null && !parentPool.mtqxf)
			{
				if (!this.isReserved)
					return;

				parentPool.mtqxa(this);
			}
			else
			{
				this.isReserved = false;
				Release(true);
			}
		}
	}

	/// <summary>
	/// The finalizer never disposes the buffer; it only drops references.
	/// </summary>
	~HeapBufferLink()
	{
		Release(false);
	}

	/// <summary>
	/// Always null unless TrackOwner is set, and the setter is ignored in that case. The reference
	/// is weak, so it does not keep the owner alive.
	/// </summary>
	internal jjklc Owner
	{
		get
		{
			if (TrackOwner && this.owner != null && this.owner.IsAlive)
				return this.owner.Target as jjklc;
			return null;
		}
		set
		{
			if (TrackOwner == false)
				return;
			this.owner.Target = value;
		}
	}

	/// <summary>
	/// True if slot is reserved (alloc, recycled).
	/// </summary>
	internal bool IsReserved
	{
		get
		{
			return isReserved;
		}
	}

	/// <summary>
	/// Returns the bytes used in allocation.
	/// Note: This is important for GPU memory tracking because the buffer.Description.SizeInBytes may return smaller values than the actual mounted resource.
	/// </summary>
	internal int AllocatedBytes
	{
		get
		{
			return allocatedBytes;
		}
	}

	/// <summary>
	/// Replaces the buffer of the link, disposing the previous one.
	/// </summary>
	/// <param name="newBuffer"></param>
	/// <param name="length"></param>
	/// <param name="time"></param>
	internal void SetBuffer(SharpDX.Direct3D11.Buffer newBuffer, int length, long time)
	{
		// The previous buffer is disposed even when newBuffer is the same instance, so passing the
		// current buffer destroys it.
		if (this.buffer != null)
		{
			this.buffer.Dispose();
			this.buffer = null;
		}

		this.buffer = newBuffer;

		// A non-null buffer marks the slot reserved and takes its byte count from the description.
		// A null buffer clears the reservation and sizes back to zero.
		if (this.buffer != null)
		{
			this.isReserved = true;
			this.allocatedBytes = this.buffer.Description.SizeInBytes;
			this.Length = length;
			if (length < this.Length)
			{
				throw new ArgumentException(jjkxj.mudtt(6483));
			}
		}
		else
		{
			this.isReserved = false;
			this.allocatedBytes = 0;
			this.Length = 0;
		}
	}

	/// <summary>
	/// True if link has a link to an allocation.
	/// </summary>
	internal bool HasBuffer
	{
		get
		{
			return this.buffer != null;
		}
	}

	/// <summary>
	/// Allocation in graphics memory wheter it's a constant (VS) or vertex/index buffer.
	/// </summary>
	internal SharpDX.Direct3D11.Buffer Buffer
	{
		get
		{
			return this.buffer;
		}
	}

	/// <summary>
	/// D3D resource properties.
	/// </summary>
	internal BufferDescription Description
	{
		get
		{
			if (this.buffer == null)
				return default(BufferDescription);
			return this.buffer.Description;
		}
	}

	/// <summary>
	/// Name for debug purposes
	/// </summary>
	internal string DebugName
	{
		get
		{
			return debugName;
		}
		set
		{
			this.debugName = value;
			if (buffer != null)
				buffer.DebugName = value;
		}
	}

	/// <summary>
	/// If true the heap link has been disposed.
	/// </summary>
	internal bool IsDisposed
	{
		get
		{
			return isDisposed;
		}
	}

	/// <summary>
	/// Timestamp when link was disposed (memory released).
	/// </summary>
	internal long ReleaseTime
	{
		get
		{
			return this.releaseTime;
		}
	}

	/// <summary>
	/// Timestamp when last referenced
	/// </summary>
	internal long LastReferencedFrame
	{
		get
		{
			return this.lastReferencedFrame;
		}
	}

	/// <summary>
	/// Timestamp when memory allocation was forfeitted.
	/// </summary>
	internal long ForfeitTime
	{
		get
		{
			return this.forfeitTime;
		}
	}

	/// <summary>
	/// Disposal reason.
	/// </summary>
	internal uint DisposalReason
	{
		get
		{
			return this.disposalReason;
		}
	}

	/// <summary>
	/// Byte count of one element
	/// </summary>
	internal int ElementSize
	{
		get
		{
			return this.elementSize;
		}
	}

	internal bool IsStandalone
	{
		get
		{
			return isStandalone;
		}
	}

	internal int FrameReferenceCount
	{
		get
		{
			return frameReferenceCount;
		}
	}

	/// <summary>
	/// Forfeits the memory allocation at the given time.
	/// </summary>
	/// <param name="time"></param>
	internal void Forfeit(long time)
	{
		// A forfeited link keeps its buffer but is no longer reserved, and it loses its owner.
		this.isReserved = false;
		this.forfeitTime = time;
		this.Owner = null;
	}

	/// <summary>
	/// Recycling marks the slot reserved again and records the reason in DisposalReason.
	/// </summary>
	internal void Recycle(uint reason)
	{
		this.disposalReason = reason;
		this.isReserved = true;
	}

	internal void SetReleaseTime(long time)
	{
		this.releaseTime = time;
	}

	/// <summary>
	/// Sets the time when last time the link was referenced to 'now' (timestamp)
	/// </summary>
	internal void Touch()
	{
		// Disposed links and links whose pool is gone or has set mtqxf are never touched, so their
		// frame data stays frozen.
		if (isDisposed)
			return;
		var parentPool = this.pool;
		if (parentPool == null || parentPool.mtqxf)
			return;

		// Repeated touches within one frame raise the count; the first touch in a new frame resets
		// it to 1. For example, three touches in frame 7 give a count of 3.
		int frame = (int)parentPool.mtqxi;
		if (frame == this.lastReferencedFrame)
		{
			this.frameReferenceCount += 1;
		}
		else
		{
			this.frameReferenceCount = 1;
		}
		this.lastReferencedFrame = frame;
	}

	/// <summary>
	/// Get the time elapsed since last referenced timestamp unit
	/// </summary>
	/// <param name="now"></param>
	/// <returns></returns>
	internal long GetAge(long now)
	{
		// Before any touch lastReferencedFrame is -1, so the age is now + 1.
		return now - this.lastReferencedFrame;
	}

	public static implicit operator SharpDX.Direct3D11.Buffer(HeapBufferLink src)
	{
		if (src == null)
		{
			return null;
		}
		return src.buffer;
	}

	/// <summary>
	/// Each conversion wraps the buffer in a new standalone link, so converting the same buffer
	/// twice gives two different links.
	/// </summary>
	public static implicit operator HeapBufferLink(SharpDX.Direct3D11.Buffer src)
	{
		if (src == null)
		{
			return null;
		}
		return FromBuffer(src);
	}
}

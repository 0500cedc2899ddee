/*
 * Wraps one Direct3D 11 buffer with the bookkeeping BufferHandler's pool needs: an in-use flag,
 * the stride it was created for, its byte capacity, and the frames in which it was created,
 * updated, drawn, freed and reserved. The handler reserves and frees it through MarkReserved and
 * Free. While the handler lives, Dispose hands an in-use wrapper back to it, and releasing native
 * memory is left to ReallyDispose. Raw buffers converted implicitly become single-use wrappers
 * with no handler.
 */
using System;
using SharpDX;
using SharpDX.Direct3D11;

using Buffer = SharpDX.Direct3D11.Buffer;
using BufferHandler = ElvaRo.RenderingEngine11.BufferHandler;



namespace ElvaRo.RenderingEngine11
{
    internal class BufferWrapper : IDisposable
    {
        /// <summary>
        /// Number of MarkDrawn calls in the frame stored in m_lLastDrawnFrame.
        /// </summary>
        int m_iDrawCountPerFrame = 0;

        BufferSettings m_Settings = BufferSettings.DefaultBuffer;
        string m_Name = "";
        bool m_bSingleUse = false;

        /// <summary>
        /// Weak, so the wrapper does not keep draw data alive; it is only read or written when
        /// StoreDD is set.
        /// </summary>
        System.WeakReference m_dd = new System.WeakReference(null);

        /// <summary>
        /// Volatile so cleanup code on other threads sees the latest value without taking a lock.
        /// </summary>
        volatile bool m_bInUse;
        BufferHandler m_Handler;

        Buffer m_Buffer;
        /// <summary>
        /// Bytes of valid data, at most m_TotalSize, which is the buffer's full capacity from its
        /// description.
        /// </summary>
        internal int m_UsedSize;
        int m_TotalSize;

        int m_iStride;

        long m_lCreatedFrame = -1L;
        long m_lLastUpdatedFrame = -1L;
        /// <summary>
        /// -1 means never drawn; Age subtracts this value from the current frame.
        /// </summary>
        volatile int m_lLastDrawnFrame = -1;
        long m_lLastFreedFrame = -1L;
        /// <summary>
        /// uint.MaxValue means never reserved, so IsBufferFreeToUse's comparison with the current
        /// frame does not reject the wrapper.
        /// </summary>
        uint m_uiReservedFrame = uint.MaxValue;

        /// <summary>
        /// With StoreDD false, DD always reads null and ignores writes, and the handler's StoreDD
        /// branches do not run.
        /// </summary>
        internal static readonly bool StoreDD = false;
        /// <summary>
        /// New wrappers start in use, because they are created for a caller. Both sizes come from
        /// the buffer description, and the created frame stays -1 without a handler.
        /// </summary>
        internal BufferWrapper(BufferHandler handler, Buffer buffer, int stride)
        {
            m_Handler = handler;
            m_Buffer = buffer;
            m_iStride = stride;

            if (buffer != null)
            {
                m_UsedSize = buffer.Description.SizeInBytes;
                m_TotalSize = buffer.Description.SizeInBytes;
            }

            if (m_Handler != null)
            {
                m_lCreatedFrame = handler.CurrentFrame;
            }

            m_bInUse = true;
        }

        /// <summary>
        /// Backs the implicit conversion from Buffer. With no handler, Dispose releases the buffer
        /// directly, and the stride is -1.
        /// </summary>
        internal static BufferWrapper SingleUseVertexBuffer(Buffer VB)
        {
            return new BufferWrapper(null, VB, -1) { m_bSingleUse = true };
        }

        #region Dispose / finalizer

        /// <summary>
        /// Releases the native buffer and clears all references, leaving the wrapper disposed and
        /// not in use. The release runs under a lock on the buffer object. If GetRefCount reports
        /// no references, AddRef is called first so Dispose has one to release. With disposing
        /// false (the finalizer) the native buffer is not touched and only references are dropped.
        /// </summary>
        internal void ReallyDispose(bool disposing = true)
        {
            GC.SuppressFinalize(this);
            m_bDisposing = true;
            if (disposing)
            {
                if (m_Buffer == null)
                {
                    m_Handler = null;
                    m_bDisposed = true;
                    m_bInUse = false;
                    m_dd = null;
                    return;
                }

                lock (m_Buffer)
                {
                    int RefCount = m_Buffer.GetRefCount();
                    if (0 < RefCount)
                    {
                        m_Buffer.Dispose();
                    }
                    else
                    {
                        System.Runtime.InteropServices.Marshal.AddRef(m_Buffer.NativePointer);
                        m_Buffer.Dispose();
                    }
                }
            }
            m_Handler = null;
            m_Buffer = null;
            m_bDisposed = true;
            m_bInUse = false;
            m_dd = null;
        }

        bool m_bDisposed;
        bool m_bDisposing;
        internal volatile bool InFreeList = false;
        public void Dispose()
        {
            Dispose(true);
        }
        /// <summary>
        /// While the handler lives and is not disposed, an in-use wrapper goes back through
        /// FreeBuffer and a free one is left as is. With no handler, or a disposed one, the native
        /// buffer is released.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (m_bDisposed)
                return;
            if (disposing)
            {
                var engine = m_Handler;
                if (engine != null && (engine.IsDisposed == false))
                {
                    if (m_bInUse == false)
                        return;
                    engine.FreeBuffer(this);
                    return;
                }

                m_bInUse = false;
                ReallyDispose(true);
            }
        }

        ~BufferWrapper()
        {
            ReallyDispose(disposing: false);
        }
        #endregion

        #region Weakref helpers


        internal DrawData11 DD
        {
            get
            {
                if (StoreDD == false)
                    return null;
                if ((m_dd != null) && m_dd.IsAlive)
                    return m_dd.Target as DrawData11;
                return null;
            }
            set
            {
                if (StoreDD == false)
                    return;
                m_dd.Target = value;
            }
        }
        #endregion

        #region Buffer handling

        internal bool InUse
        {
            get
            {
                return m_bInUse;
            }
        }

        /// <summary>
        /// Full byte capacity, which the pool uses for sorting and for the fit test.
        /// </summary>
        internal int AvailableSize
        {
            get
            {
                return m_TotalSize;
            }
        }
        /// <summary>
        /// Replaces the native buffer, disposing the previous one, and marks the wrapper in use
        /// with the new buffer's capacity and Size as used bytes. A null buffer resets both sizes
        /// to zero and marks the wrapper not in use.
        /// </summary>
        internal void SetBuffer(Buffer Buffer, int Size, long FrameNumber)
        {
            if (m_Buffer != null)
            {
                m_Buffer.Dispose();
                m_Buffer = null;
            }
            m_Buffer = Buffer;
            if (m_Buffer != null)
            {
                m_bInUse = true;
                m_TotalSize = m_Buffer.Description.SizeInBytes;
                m_UsedSize = Size;

                if (Size < m_UsedSize)
                    throw new ArgumentException("Given effective size is smaller than given buffer size.");
            }
            else
            {
                m_bInUse = false;
                m_TotalSize = 0;
                m_UsedSize = 0;
            }
        }

        internal bool BufferValid
        {
            get
            {
                return m_Buffer != null;
            }
        }

        internal Buffer Buffer
        {
            get
            {
                return m_Buffer;
            }
        }

        internal SharpDX.Direct3D11.BufferDescription Description
        {
            get
            {
                if (m_Buffer == null)
                    return new BufferDescription();
                return m_Buffer.Description;
            }
        }
        internal string Name
        {
            get
            {
                return m_Name;
            }
            set
            {
                m_Name = value;
                if (m_Buffer != null)
                    m_Buffer.DebugName = value;
            }
        }

        internal bool IsDisposed
        {
            get
            {
                return m_bDisposed;
            }
        }

        internal long LastUpdatedFrame
        {
            get
            {
                return m_lLastUpdatedFrame;
            }
        }

        internal long LastDrawnFrame
        {
            get
            {
                return m_lLastDrawnFrame;
            }
        }

        internal long LastFreeFrame
        {
            get
            {
                return m_lLastFreedFrame;
            }
        }
        internal uint ReservedFrame
        {
            get
            {
                return m_uiReservedFrame;
            }
        }

        internal int Stride
        {
            get
            {
                return m_iStride;
            }
        }

        internal bool IsSingleUse
        {
            get
            {
                return m_bSingleUse;
            }
        }

        internal int DrawCountPerFrame
        {
            get
            {
                return m_iDrawCountPerFrame;
            }
        }
        #endregion

        #region internal recycle handling

        /// <summary>
        /// Clears the in-use flag and records the frame; the wrapper stays in the pool, if it is
        /// there, until cleanup removes it.
        /// </summary>
        internal void Free(long FrameNumber)
        {
            m_bInUse = false;
            m_lLastFreedFrame = FrameNumber;
            DD = null;
        }

        /// <summary>
        /// The frame stamp stops GetFreeBuffer from handing the same wrapper out twice in one
        /// frame.
        /// </summary>
        internal void MarkReserved(uint FrameNumber)
        {
            m_uiReservedFrame = FrameNumber;
            m_bInUse = true;
        }

        internal void MarkUpdated(long FrameNumber)
        {
            m_lLastUpdatedFrame = FrameNumber;
        }

        /// <summary>
        /// Counts draws per frame: the first draw of a frame resets the count to 1 and later ones
        /// increment it. Nothing is recorded once the wrapper or its handler is disposed.
        /// </summary>
        internal void MarkDrawn()
        {
            if (this.m_bDisposed || m_Handler == null || m_Handler.IsDisposed)
                return;
            int iCurrentFrame = (int)m_Handler.CurrentFrame;
            if (m_lLastDrawnFrame == iCurrentFrame)
            {
                this.m_iDrawCountPerFrame++;
            }
            else
            {
                this.m_iDrawCountPerFrame = 1;
            }
            m_lLastDrawnFrame = iCurrentFrame;
        }
        /// <summary>
        /// Returns the number of frames since this buffer was last drawn. For use in memory cleanup.
        /// </summary>
        internal long Age(long CurrentFrame)
        {
            // A never-drawn wrapper stores -1, so at frame 20 its age is 21.
            return (CurrentFrame - m_lLastDrawnFrame);
        }
        #endregion

        #region Implicit casts
        /// <summary>
        /// A null wrapper converts to null; otherwise the raw buffer is exposed without changing
        /// ownership.
        /// </summary>
        public static implicit operator SharpDX.Direct3D11.Buffer(BufferWrapper src)
        {
            if (src == null)
                return null;
            return src.m_Buffer;
        }
        /// <summary>
        /// Each conversion creates a new single-use wrapper, so converting the same buffer twice
        /// gives two wrappers that both reference it.
        /// </summary>
        public static implicit operator BufferWrapper(SharpDX.Direct3D11.Buffer src)
        {
            if (src == null)
                return null;
            return SingleUseVertexBuffer(src);
        }
        #endregion
    }
}

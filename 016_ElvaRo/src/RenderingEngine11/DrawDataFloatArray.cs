using ElvaRo.RenderingEngine;

namespace ElvaRo.RenderingEngine11
{
    /// <summary>
    /// Draw data of float blocks kept in a ring (m_aaDataOriginal). The oldest block is at
    /// m_iAllDataStartIndex and the newest at m_iLastBlockIndex; the engine appends the blocks
    /// from m_iAddedDataStartBlockIndex on to the vertex buffer, one float a vertex.
    /// </summary>
    internal class DrawDataFloatArray : DrawData
    {
        internal RenderingEngine11 m_re;

        internal BufferWrapper VertexBuffer;

        internal float[][] m_aaDataOriginal;
        internal int m_iTotalBlockCount;
        internal int m_iAllDataStartIndex;
        internal int m_iLastBlockIndex;
        internal int m_iAddedDataStartBlockIndex;
        internal int m_iAddedBlockCount;
        internal int m_iActualPointCount;
        internal int m_iBufferFloatAvailSpace;
        internal int m_iBufferUsedFloatCount;
        internal bool m_bForceVBRefresh;
        internal bool m_bNewDataAdded;

        public DrawDataFloatArray(RenderingEngine11 re)
        {
            m_re = re;
        }

        /// <summary>
        /// Counts the ring blocks from m_iAddedDataStartBlockIndex up to and including
        /// m_iLastBlockIndex, wrapping at m_iTotalBlockCount.
        /// </summary>
        internal void UpdateAddedBlockCount()
        {
            if (m_iTotalBlockCount <= 0)
            {
                m_iAddedBlockCount = 0;
                return;
            }
            m_iAddedBlockCount = (m_iLastBlockIndex - m_iAddedDataStartBlockIndex + m_iTotalBlockCount) % m_iTotalBlockCount + 1;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                VertexBuffer?.Dispose();
                VertexBuffer = null;
            }
            base.Dispose(disposing);
        }
    }
}

using ElvaRo.RenderingEngine;

namespace ElvaRo.RenderingEngine11
{
    /// <summary>
    /// Draw data that is only a vertex buffer, written in place by the engine (multi-series data
    /// and rectangle lists).
    /// </summary>
    internal class DrawDataSimple : DrawData
    {
        internal RenderingEngine11 m_re;

        internal BufferWrapper VertexBuffer;

        /// <summary>
        /// Set when the buffer contents must be written again before drawing.
        /// </summary>
        internal bool m_bRefreshRequired;

        public DrawDataSimple(RenderingEngine11 re)
        {
            m_re = re;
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

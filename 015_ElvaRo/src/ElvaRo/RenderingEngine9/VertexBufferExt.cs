/*
 * A Direct3D 9 vertex buffer that also stores the IRenderingEngine passed at construction; size,
 * usage, vertex format and pool go unchanged to the SharpDX base.
 */
using System;
using SharpDX.Direct3D9;
using ElvaRo.RenderingEngine;


namespace ElvaRo.RenderingEngine9
{
    internal class VertexBufferExt : VertexBuffer
    {
        /// <summary>
        /// Marked so that serialization skips the engine reference.
        /// </summary>
        [NonSerialized]
        internal IRenderingEngine m_renderDevice = null;
        public VertexBufferExt(IRenderingEngine renderDevice, Device device, Int32 sizeInBytes, Usage usage, VertexFormat format, Pool pool) :
            base(device, sizeInBytes, usage, format, pool)
        {
            m_renderDevice = renderDevice;
        }

        /// <summary>
        /// Don't clear Size data, used by D3D cleanup functionality
        /// </summary>
        internal void DisposeSkipList()
        {
            base.Dispose();
        }
    }
}

/*
 * A Direct3D 9 index buffer that also stores the IRenderingEngine passed at construction; size,
 * usage, pool and the 16- or 32-bit index width go unchanged to the SharpDX base.
 */
using System;
using SharpDX.Direct3D9;
using ElvaRo.RenderingEngine;


namespace ElvaRo.RenderingEngine9
{
    internal class IndexBufferExt:IndexBuffer
    {
        [NonSerialized]
        internal IRenderingEngine m_renderDevice = null;
        public IndexBufferExt(IRenderingEngine renderDevice, Device device, Int32 sizeInBytes, Usage usage, Pool pool, Boolean sixteenBits)
            :
            base(device, sizeInBytes, usage, pool, sixteenBits)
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

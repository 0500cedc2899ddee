using SharpDX.Direct3D9;
using ElvaRo.RenderingEngine;

namespace ElvaRo.RenderingEngine9
{
    #region BufferExtInfo
    /// <summary>
    /// Manages extensions of pointers, holding size and count.
    /// </summary>
    internal class BufferExtInfo
    {
        /// <summary>
        /// Size in bytes.
        /// </summary>
        internal int SizeInBytes = 0;
        /// <summary>
        /// Number of elements.
        /// </summary>
        internal int Count = 0;
        /// <summary>
        /// Constructor.
        /// </summary>
        public BufferExtInfo()
        {
        }
    }
    #endregion

}

using System;

namespace ElvaRo.MathCore
{
    /// <summary>
    /// Owner of the math routines that the signal tools use. It hands out one MathCore instance
    /// through Math() until it is disposed.
    /// </summary>
    internal sealed class MKLObject : IDisposable
    {
        private MathCore m_math = new MathCore();

        /// <summary>
        /// Returns the math routines of this object.
        /// </summary>
        public MathCore Math()
        {
            if (m_math == null)
                throw new ObjectDisposedException(nameof(MKLObject));
            return m_math;
        }

        /// <summary>
        /// Releases the math routines; Math() throws afterwards.
        /// </summary>
        public void Dispose()
        {
            m_math = null;
        }
    }
}

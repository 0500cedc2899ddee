/*
 * Base for reference-counted disposable objects: ID and RefCount are kept by their owner. Dispose
 * runs the virtual Dispose(true) once, which sets IsDisposed and resets RefCount to zero.
 */
using System;

namespace ElvaRo.RenderingEngine
{
    internal abstract class DisposableItem: System.IDisposable
    {
        public int ID = -1;
        public int RefCount = 0;

        private bool m_bIsDisposed = false;
        public bool IsDisposed
        {
            get { return m_bIsDisposed; }
        }

        private bool m_bIsDisposing = false;
        public bool IsDisposing
        {
            get { return m_bIsDisposing; }
        }

        public DisposableItem() { }

        public void Dispose()
        {
            // Later calls reach overrides only as Dispose(false), and only once disposal has
            // finished.
            if (m_bIsDisposing)
            {
                if (m_bIsDisposed)
                    Dispose(false); // partial
            }
            else
            {
                m_bIsDisposing = true;
                GC.SuppressFinalize(this);
                Dispose(true); // full
            }
        }

        protected virtual void Dispose(Boolean disposing)
        {
            m_bIsDisposed = true;
            RefCount = 0;
        }
    }
}

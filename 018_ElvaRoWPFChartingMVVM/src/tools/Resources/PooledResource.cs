/*
 * Base for objects held by ResourcePool. The pool keeps ReferenceCount and PoolIndex up to date.
 * The Dispose pattern here records whether disposal was requested and whether it finished.
 */
using System;

using System.Windows;
using System.Windows.Controls;

using System.Windows.Media.Effects;
using System.Windows.Media.Media3D;
using System.Windows.Media.Animation;


using System.Runtime.CompilerServices;


namespace ElvaRo.WPF.ChartingMVVM.tools.Resources
{
    internal abstract class PooledResource :
      IDisposable
    {
        public int ReferenceCount;

        /// <summary>
        /// Stays -1 until ResourcePool.Add stores the slot index.
        /// </summary>
        public int PoolIndex = -1;

        public PooledResource()
        {
        }

        public bool IsDisposed
        {
            get
            {
                return m_isDisposed;
            }
        }

        private bool m_isDisposed;

        public bool IsDisposeCalled
        {
            get
            {
                return m_disposeCalled;
            }
        }

        private bool m_disposeCalled;

        public void Dispose()
        {
            // Repeat calls never run Dispose(true) again; they only call Dispose(false) once
            // disposal has finished.
            if (m_disposeCalled)
            {
                if (m_isDisposed)
                {
                    // Dispose of unmanaged resources.
                    Dispose(false);
                }
                return;
            }

            // Take yourself off the Finalization queue 
            // to prevent finalization code for this object
            // from executing a second time.
            m_disposeCalled = true;
            GC.SuppressFinalize(this);

            Dispose(true);
        }

        /// <summary>
        /// IsDisposed becomes true only here, and the count drops to zero. An override that skips
        /// this base call leaves IsDisposed false.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            m_isDisposed = true;
            ReferenceCount = 0;
        }
    }


}

using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// User interface settings for the LightningChart control.
    /// </summary>
    [Serializable()]
    public class UiSettings : IUiSettings, IDisposable
    {
        /// <summary>
        /// Weak references keep registration from holding nodes alive. The list is not serialized,
        /// so it is rebuilt on deserialization.
        /// </summary>
        [NonSerialized]
        private List<WeakReference> m_delegatedNodes = new List<WeakReference>();

        /// <summary>
        /// Constructor for UiSettings.
        /// </summary>
        public UiSettings()
        {
        }

        /// <summary>
        /// Method: Operations for when object is being disposed.
        /// </summary>
        public void Dispose()
        {
            System.GC.SuppressFinalize(this);
            Dispose(true);
        }

        /// <summary>
        /// The Dispose(bool disposing) executes in two distinct scenarios.
        /// If disposing equals true, the method has been called directly
        /// or indirectly by a user's code. Managed and unmanaged resources
        /// can be disposed.
        /// If disposing equals false, the method has been called by the 
        /// runtime from inside the finalizer and you should not reference 
        /// other objects. Only unmanaged resources can be disposed.
        /// </summary>
        /// <param name="disposing">Disposing results.</param>
        protected virtual void Dispose(bool disposing)
        {
            if(disposing)
            {
                lock (m_delegatedNodes)
                {
                    m_delegatedNodes.Clear();
                }
            }
            m_delegatedNodes = null;
        }

        /// <summary>
        /// Function on deserialization.
        /// </summary>
        /// <param name="context">Serialization context.</param>
        // the deserialization counterpart of member initializers
        // this routine will execute while/after the deserialization has taken place
        [OnDeserialized()]
        void OnDeserialized(StreamingContext context)
        {
            if (m_delegatedNodes != null)
            {
                m_delegatedNodes.Clear();
            }
            // The list comes back null after deserialization and is recreated here. Registrations
            // made before serialization are not kept.
            m_delegatedNodes = new List<WeakReference>();
        }

        #region IUiSettings interface

        void IUiSettings.Register(IUiSettingsListener node)
        {
            // The list is locked so that registering and unregistering from different threads do
            // not corrupt it.
            lock (m_delegatedNodes)
            {
                m_delegatedNodes.Add(new WeakReference(node));
            }            
        }

        bool IUiSettings.UnRegister(IUiSettingsListener node)
        {
            lock (m_delegatedNodes)
            {
                WeakReference wr = null;

                for (int ix = 0; ix < m_delegatedNodes.Count; ix++)
                {
                    wr = m_delegatedNodes[ix];
                    // This compares references. Entries whose node has been collected have a null
                    // target and never match a live node.
                    if (wr.Target == node)
                    {
                        m_delegatedNodes.RemoveAt(ix);
                        // The removed weak reference is cleared so it no longer points at the
                        // node.
                        wr.Target = null;
                        return true;
                    }
                    wr = null;
                }
            }
            return false;
        }

        #endregion ---

        #region Internals

        internal void OnUiSettingsChanged()
        {
            WeakReference[] snapshot;
            lock (m_delegatedNodes)
            {
                snapshot = m_delegatedNodes.ToArray();
            }
            // Collected nodes are skipped here but stay in the list until they are unregistered.
            foreach (WeakReference wr in snapshot)
            {
                IUiSettingsListener target = wr.Target as IUiSettingsListener;
                if (target != null)
                {
                    target.UiSettingsChanged(this);
                }
            }
        }

        private bool _IsRegistered(IUiSettingsListener node)
        {
            foreach (WeakReference wr in m_delegatedNodes)
            {
                if (wr.Target == node)
                {
                    return true;
                }
            }
            return false;
        }

        #endregion
    }
}

/*
 * Base for graphical objects kept in a container, tracking dirty flags for vertex, index and
 * instance data plus a disposed state. The static Dispose helpers accept a single DrawData, a list
 * whose items are handled the same way, or a chain of EngineMesh nodes, and dispose what they
 * find. Subclasses hook in through NameChanged, DisposeTextures, Copy and IsValid. Static counters
 * number every instance and count those not yet disposed.
 */
using System;
using System.Collections;

namespace ElvaRo.RenderingEngine
{
    /// <summary>
    /// Graphical object stored to graphical object container
    /// </summary>
    internal abstract class DrawData : IDDContainer, IDisposable
    {
        public static void Dispose(object dd)
        {
            // Null is ignored; any type not matched below raises ArgumentException.
            if (dd == null)
                return;

            DrawData ddItem = dd as DrawData;
            if (ddItem != null)
            {
                ddItem.Dispose();
                return;
            }

            IList list = dd as IList;
            if (list != null)
            {
                // Each element goes through the same dispatch, so nested lists and meshes are
                // handled and null entries are skipped. The list is cleared afterwards because
                // only the local copy is nulled.
                foreach (var v in list)
                {
                    object val = v;
                    DisposeAndNull(ref val);
                }

                list.Clear();
                return;
            }

            EngineMesh eng3d = dd as EngineMesh;
            if (eng3d != null)
            {
                EngineMesh mesh = eng3d;

                // Walks the chain through Next, disposing and clearing each node's DrawData; the
                // mesh nodes themselves are not disposed.
                do
                {
                    if (mesh.DrawData != null)
                    {
                        mesh.DrawData.Dispose();
                        mesh.DrawData = null;
                    }

                    mesh = mesh.Next;

                } while (mesh != null);

                return;
            }

            throw new ArgumentException("Could not dispose the given object as it's type was not identified!");
        }

        public static void DisposeAndNull(ref object dd)
        {
            // The reference is cleared before disposal, so the caller's variable is null even if
            // Dispose throws.
            object dt = dd; 
            dd = null;
            Dispose(dt);
        }

        public static void DisposeAndNull(ref DrawData dd)
        {
            DrawData dt = dd;
            dd = null;
            Dispose(dt);

        }


        public string Name
        {
            get { return m_Name; }
            set
            {
                // NameChanged fires only on an actual change, not when the same string is assigned
                // again.
                if (m_Name != value)
                {
                    m_Name = value;
                    NameChanged();
                }
            }
        }
        protected string m_Name = "";
        protected virtual void NameChanged()
        {
        }

        public virtual void MarkVertexDataDirty()
        {
            m_VertexDataDirty = true;
        }

        public bool VertexDataDirty
        {
            get { return m_VertexDataDirty; }
            set { m_VertexDataDirty = value; }
        }

        public bool InstanceDataDirty
        {
            get { return m_bInstanceDataDirty; }
            set { m_bInstanceDataDirty = value; }
        }

        public bool IndexDataDirty
        {
            get { return m_bIndexDataDirty; }
            set { m_bIndexDataDirty = value; }
        }

        bool m_VertexDataDirty = false;
        /// <summary>
        /// Index data starts dirty while vertex and instance data start clean.
        /// </summary>
        bool m_bIndexDataDirty = true;
        bool m_bInstanceDataDirty = false;

        // On dispose
        private bool m_bDisposed = false;
        private bool m_bFinalized = false;

        private static ulong m_ulCountTotal = 0;
        private static ulong m_ulCountUndisposed = 0;
        private ulong m_ID = 0;

        protected DrawData()
        {
            // IDs count up from 1 across all instances; the undisposed counter goes back down in
            // Dispose(bool).
            m_ID = ++m_ulCountTotal;
            m_ulCountUndisposed++;
        }

        public virtual DrawData Copy()
        {
            return null;
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
    
            Dispose(true);
        }

        public virtual void UnDispose()
        {
            if (m_bDisposed)
            {
                m_bDisposed = false;
                // Dispose suppressed finalization, so the object is registered again once it is
                // live.
                GC.ReRegisterForFinalize(this);
            }
        }

        protected virtual void Dispose( bool disposing )
        {

            m_ulCountUndisposed--;

            m_bDisposed = true;

            // DisposeTextures runs only when disposing is true, which Dispose() always passes.
            if (disposing)
            {
                DisposeTextures();
            }
        } 
        
        public bool Disposed
        {
            get { return m_bDisposed; }
        }

        public void DisposeDrawData()
        {
            Dispose();
        }


        public virtual void DisposeTextures()
        {
        }

        /// <summary>
        /// Being Conditional on DEBUG, calls to this method are removed from builds without that
        /// symbol.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        public void AssertIfInvalid()
        {
            bool bValid = !m_bDisposed && !m_bFinalized;
            System.Diagnostics.Debug.Assert(bValid);
        }

        public virtual bool IsValid(bool verticeCheck = false)
        {
            return true;
        }

        public static bool IsFloatValid(float value)
        {
            // Rejects NaN and both infinities; any finite float, including zero, is valid.
            if (Single.IsNaN(value) || Single.IsInfinity(value))
                return false;
            return true;

        }

        public void PrintDebugStacks()
        {
        }
    }
}

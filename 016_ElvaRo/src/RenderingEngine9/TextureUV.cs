/*
 * Wraps a Direct3D 9 texture or surface, keeping the typed fields in step with the base class's
 * m_object and recording the size of level 0. Shallow copies share one counter, so only the last
 * holder disposes the native object. UpdateFromObject is where the fields are synced: the
 * constructors reach it through UpdateSize, and Dispose calls it before deciding what to release.
 * Reloading from a stream, or switching to a different resource, moves this wrapper onto a fresh
 * counter.
 */
using System.Runtime.InteropServices;
using ElvaRo.RenderingEngine;

namespace ElvaRo.RenderingEngine9 {
    class TextureUV : TextureUVBase {

        internal SharpDX.Direct3D9.Texture m_texture;
        internal SharpDX.Direct3D9.Surface m_surface, m_surfaceFromTexture;
        internal RenderingEngine9.TextureRemovalDelegate m_dRemoveTexture;

        /// <summary>
        /// Held by reference so copies made by ShallowCopy read and change the same count; a new
        /// instance starts at 1, meaning one owner.
        /// </summary>
        class RefCountClass {
            public int Count = 1;
        }

        RefCountClass m_RefCount = new RefCountClass();

        public TextureUV() { }

        public TextureUV(SharpDX.Direct3D9.Texture o) : base(o) {
            m_texture = o;
            UpdateSize();
        }

        public TextureUV(SharpDX.Direct3D9.Surface o) : base(o) {
            m_surface = o;
            UpdateSize();
        }

        /// <summary>
        /// Stores the count that Marshal.AddRef returns after adding a native reference; with no
        /// live texture it returns -1 and leaves the count alone.
        /// </summary>
        internal int AddRefCount() {
            if (m_texture != null && !m_texture.IsDisposed) {
                m_RefCount.Count = Marshal.AddRef(m_texture.NativePointer);
            }
            else return -1;
            return m_RefCount.Count;
        }

        /// <summary>
        /// Stores the count left after releasing one native reference; with no live texture it sets
        /// the shared count to 0 and returns -1.
        /// </summary>
        internal int DecRefCount() {
            if (m_texture != null && !m_texture.IsDisposed) {
                m_RefCount.Count = Marshal.Release(m_texture.NativePointer);
            }
            else {
                m_RefCount.Count = 0;
                return -1;
            }
            return m_RefCount.Count;
        }

        protected override void Dispose(bool disposing) {
            if (disposing) {
                // Sync first so the checks below see the resource that m_object currently holds.
                if (m_object != null)
                    UpdateFromObject();

                // A count above 1 means another copy still uses the resource, so the texture and
                // surface stay alive; the surface taken from the texture belongs to this wrapper
                // alone and is always released.
                int nRefCount = m_RefCount.Count;
                    if (m_texture != null && nRefCount <= 1 && !m_texture.IsDisposed)
                        m_texture.Dispose();
                    if (m_surface != null && nRefCount <= 1 && !m_surface.IsDisposed) {
                        m_surface.Dispose();
                        m_surface = null;
                    }
                    if (m_surfaceFromTexture != null) {
                        m_surfaceFromTexture.Dispose();
                        m_surfaceFromTexture = null;
                    }
                    if (m_dRemoveTexture != null)
                        m_dRemoveTexture(this);
                // If the texture was kept for other copies, this releases one native reference; if
                // it was just disposed, IsDisposed is true and the count becomes 0.
                DecRefCount();
            }
            
            m_texture = null;
            m_surface = null;
            m_renderDevice = null;
            m_object = null;
            
            m_dRemoveTexture = null;

            m_surfaceFromTexture = null;
            
            base.Dispose(disposing);
        }

        public override TextureUVBase ShallowCopy() {
            TextureUV t;
            if (m_texture != null)
                t = new TextureUV(m_texture);
            else if (m_surface != null)
                t = new TextureUV(m_surface);
            else
                t = new TextureUV();
            // Assigned after construction, so the copy drops the fresh counter its constructor
            // made and shares this one.
            t.m_RefCount = m_RefCount;
            return t;
        }

        public override object GetRenderTargetSurface() {
            if (m_surface != null) {
                return m_surface;
            }
            return m_texture.GetSurfaceLevel(0);
        }

        public override bool Equals(object obj) {
            if (obj is TextureUV) {
                TextureUV p = obj as TextureUV;
                return p.ID == ID && p.m_iWidth == m_iWidth && p.m_iHeight == m_iHeight && p.m_fU == m_fU && p.m_fV == m_fV;
            }
            return false;
        }

        public override void UpdateFromStream(System.IO.Stream ms) {
            // The old texture is disposed only when no other copy still counts on it; the fresh
            // counter then detaches this wrapper before the new texture loads.
            if (--m_RefCount.Count <= 0) {
                if (m_texture != null)
                m_texture.Dispose();
            }
            if (m_surfaceFromTexture != null) {
                m_surfaceFromTexture.Dispose();
                m_surfaceFromTexture = null;
            }
            m_RefCount = new RefCountClass();
            m_texture = SharpDX.Direct3D9.Texture.FromStream(m_renderDevice.GetDevice() as SharpDX.Direct3D9.Device, ms);
            m_surface = null;
        }

        public override void UpdateFromObject() {

            bool bRefCountChanged = false;

            int nOldCount = m_RefCount.Count;

            if (m_object is SharpDX.Direct3D9.Surface) {
                // Example: with count 1 and m_object switched from surface A to B, A is disposed,
                // the old counter drops to 0 and a new one starts at 1; with count 2, A is left
                // for the other copy and the counter stays shared.
                if (nOldCount <= 1 && m_surface != m_object) {
                    if (m_surface != null)
                        m_surface.Dispose();
                    bRefCountChanged = true;
                }
                m_surface = m_object as SharpDX.Direct3D9.Surface;
                m_texture = null;
                if (m_surfaceFromTexture != null) {
                    m_surfaceFromTexture.Dispose();
                    m_surfaceFromTexture = null;
                }
            }
            else if (m_object is SharpDX.Direct3D9.Texture) {
                if (nOldCount <= 1 && m_object != m_texture) {
                    if (m_texture != null)
                        m_texture.Dispose();
                    bRefCountChanged = true;
                }
                m_texture = m_object as SharpDX.Direct3D9.Texture;
                if (m_surfaceFromTexture != null) {
                    m_surfaceFromTexture.Dispose();
                    m_surfaceFromTexture = null;
                }
                m_surface = null;
            }

            if (bRefCountChanged) {
                m_RefCount.Count--;
                m_RefCount = new RefCountClass();
            }
        }

        public override void UpdateSize() {
            UpdateFromObject();
            // The size comes from a temporary level-0 surface that is disposed at once; if neither
            // resource is live, both values become 0.
            if (m_texture != null && !m_texture.IsDisposed) {
                SharpDX.Direct3D9.Surface s = m_texture.GetSurfaceLevel(0);

                m_iWidth = s.Description.Width;
                m_iHeight = s.Description.Height;
                s.Dispose();
            }
            else if (m_surface != null && !m_surface.IsDisposed) {
                m_iWidth = m_surface.Description.Width;
                m_iHeight = m_surface.Description.Height;
            }
            else {
                m_iWidth = 0;
                m_iHeight = 0;
            }
        }
    }
}

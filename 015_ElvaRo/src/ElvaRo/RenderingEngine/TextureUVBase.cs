/*
 * Abstract base for engine textures that holds the size, the UV extents, a palette, debug data and
 * the engine that owns the texture. Subclasses supply ShallowCopy and may override the update,
 * save and render-target hooks, which do nothing here. SetEngine must be called before disposal
 * for Dispose to ask that engine to release the texture by its ID.
 */
using System;
using System.Diagnostics;
using System.IO;

using SharpDX;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.RenderingEngine {
    /// <summary>
    /// Base class for all the textures. Holds Width and Height values.
    /// </summary>
    internal abstract class TextureUVBase : DisposableItem {
        private static bool m_DebugBreakOnProblems;

        public StackTrace m_DebugCreateStackTrace = null;
        public StackTrace m_DebugDisposeStackTrace = null;

        /// <summary>
        /// UV extents default to 1, which covers the full texture.
        /// </summary>
        public float m_fU = 1.0f, m_fV = 1.0f;
        public int m_iWidth = 0, m_iHeight = 0;

        [NonSerialized]
        protected object m_object = null;
        /// <summary>
        /// Set by SetEngine; while it is null, Dispose releases no engine texture.
        /// </summary>
        internal IRenderingEngine m_renderDevice = null;

        internal object m_debugTag = null;

        public int[] Palette;

        public TextureUVBase() { }

        /// <summary>
        /// Sets base object.
        /// </summary>
        /// <param name="t">Object to parse.</param>
        public TextureUVBase(object t) {
            m_object = t;
        }

        public int Width {
            get {
                return m_iWidth;
            }
        }

        public int Height {
            get {
                return m_iHeight;
            }
        }

        public object DebugTag {
            get {
                return m_debugTag;
            }
            set {
                m_debugTag = value;
            }
        }

        public abstract TextureUVBase ShallowCopy();

        public virtual object GetRenderTargetSurface() {
            return null;
        }
        public virtual void UpdateFromObject() { }

        internal void SetEngine(IRenderingEngine reb) {
            m_renderDevice = reb;
        }

        /// <summary>
        /// The engine is called only on explicit disposal, while the references are cleared on both
        /// the explicit and the finalizer path.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                // destroy the texture
                if (m_renderDevice != null) m_renderDevice.DisposeTexture(this.ID);
            }
            m_renderDevice = null;
            m_object = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Saves the textures.
        /// </summary>
        /// <param name="fileName">Path of the file to save.</param>
        /// <param name="imageFileFormat">Image file format.</param>
        public virtual void SaveToFile(string fileName, int imageFileFormat) {}

        /// <summary>
        /// Updates texture from stream.
        /// </summary>
        /// <param name="ms">Stream.</param>
        public virtual void UpdateFromStream(Stream ms) { }

        /// <summary>
        /// Updates bitmap size.
        /// </summary>
        public virtual void UpdateSize() {
            // With nothing to measure here, the size falls to 0x0 until an override sets it.
            m_iWidth = 0;
            m_iHeight = 0;
        }
    }
}

using System;
using System.Linq;
using ElvaRo.RenderingDefinitions;
using SharpDX;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.IO;
using SharpDX.Mathematics;
using System.Drawing;
using System.Runtime;
using System.Runtime.InteropServices;
using System.Windows;
using ElvaRo.RenderingEngine;
using RectangleF = SharpDX.RectangleF;
using Resource = SharpDX.Direct3D11.Resource;

namespace ElvaRo.RenderingEngine11
{
    /// <summary>Class for holding texture data for DX11</summary>
    internal class TextureUV : TextureUVBase
    {
		internal SharpDX.Direct3D11.Texture2D m_texture;
		internal SharpDX.DXGI.Format m_format;
		bool m_bTextureRefIncreased;
		/// <summary>
		/// A temporary texture only helps update the data of another texture.
		/// </summary>
		internal bool m_bIsTemporary = false; // this texture is only used as a helper texture for updating some other texture's data

		/// <summary>Convert chart texture to use Dx texture</summary>
		/// <param name="engine">Rendering engine</param>
		/// <param name="texture">Dx texture object</param>
		/// <param name="width">Width of the texture</param>
		/// <param name="height">"Height of the texture"</param>
        public TextureUV(RenderingEngine11 engine, SharpDX.Direct3D11.Texture2D texture, 
				int width, int height, bool addref = false)
            : this(texture, addref)
        {
            m_iHeight = height;
            m_iWidth = width;
            m_renderDevice = engine;
        }

        internal float m_alpha = 1.0f;
        public TextureUV(
            SharpDX.Direct3D11.Texture2D o, bool addref = false)
            : base(null)
        {
            // With addref the wrapper holds its own COM reference to the texture.
            m_bTextureRefIncreased = addref;
            if (o != null)
            {
                m_texture = o;
				if (addref && m_texture.NativePointer != IntPtr.Zero)
					Marshal.AddRef(m_texture.NativePointer);

                m_iHeight = o.Description.Height;
                m_iWidth = o.Description.Width;
            }
        }

        public TextureUV(RenderingEngine11 engine, SharpDX.Direct3D11.Texture2D o, bool addref = false)
            : this(o, addref)
        {
            m_renderDevice = engine;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && m_texture != null && !m_texture.IsDisposed && m_texture.NativePointer != IntPtr.Zero)
            {
                // allow naming a texture only once so that it is permanently identifiable, 
                // once the texture is disposed or removed from the graphics device-
                // setting name to null allows slightly better use of debug layer to tell how long objects of the supplied name live for
                m_texture.DebugName = null;

                // Releases the texture only if this wrapper holds the last reference.
                ReleaseReferenceAndDispose(true);
            }
            m_texture = null;
            base.Dispose(disposing);
        }
        internal void ReleaseReferenceAndDispose(bool fromDispose = false)
        {
            if (m_texture == null)
                return;
            // AddRef then Release reads the current reference count without changing it.
            var count = Marshal.AddRef(m_texture.NativePointer);
            count = Marshal.Release(m_texture.NativePointer);
            // A count of 1 means only this wrapper still refers to the texture, so it is disposed.
            if (count == 1)
            {
                // allow naming a texture only once so that it is permanently identifiable, 
                // once the texture is disposed or removed from the graphics device-
                // setting name to null allows slightly better use of debug layer to tell how long objects of the supplied name live for
                m_texture.DebugName = null;
                m_texture.Dispose();
                m_texture = null;

                if (fromDispose)
                {
                    GC.SuppressFinalize(this);
                    m_renderDevice = null;
                    m_object = null;
                }
            }
            else if (count > 1)
                Marshal.Release(m_texture.NativePointer);
        }

        public override TextureUVBase ShallowCopy()
        {
            // The copy shares the same native texture and is not given its own reference.
            return new TextureUV(m_texture, m_bTextureRefIncreased);
        }
        public override object GetRenderTargetSurface()
        {
            m_bTextureRefIncreased = true;
            // The caller receives the texture with an added reference.
            Marshal.AddRef(m_texture.NativePointer);
            return m_texture;
        }
        public unsafe override void UpdateFromStream(System.IO.Stream ms)
        {
            if (m_texture != null)
                ReleaseReferenceAndDispose(false);
            byte[] source = new byte[ms.Length];
            // The stream content is read as the raw bytes of a native pointer.
            ms.Read(source, 0, (int)ms.Length);
            fixed (byte* pData = &source[0])
            {
                IntPtr pTexture = *(IntPtr*)pData;
                m_texture = CppObject.FromPointer<SharpDX.Direct3D11.Texture2D>(pTexture);
            }
            // We should not increase reference count since it is already increased
            m_bTextureRefIncreased = true;
        }
        public override void UpdateFromObject()
        {
			throw new Exception("Use of UpdateFromObject prohibited in DX11");
        }
        public override void UpdateSize()
        {

            if (m_texture != null && !m_texture.IsDisposed)
            {
                m_iWidth = m_texture.Description.Width;
                m_iHeight = m_texture.Description.Height;
            }
            else
            {
                m_iWidth = 0;
                m_iHeight = 0;
            }
        }
        // ==
        public override bool Equals(object obj)
        {
            if (obj is TextureUV)
            {
                TextureUV texObj = obj as TextureUV;
                // Equal only when both the wrapped object and the native texture are the same
                // instances.
                return texObj.m_object == this.m_object && texObj.m_texture == this.m_texture;
            }
            return false;
        }

        public override void SaveToFile(string fileName, int imageFileFormat)
        {
            if (m_texture == null)
                return;
        }

        internal bool HasTexture {
            get {
                return m_texture != null;
            }
        }
    }
}

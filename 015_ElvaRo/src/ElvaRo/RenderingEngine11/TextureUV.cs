/*
 * Wraps a Direct3D 11 Texture2D as a TextureUVBase, tracks its size, and manages the native COM
 * reference count by hand. A constructor AddRefs the texture when addref is true, and
 * GetRenderTargetSurface and UpdateFromStream mark the reference as increased.
 * ReleaseReferenceAndDispose later reads the count and disposes the wrapper when one reference
 * remains. Dispose goes through that release and then clears the texture field before calling the
 * base dispose.
 */
using System;
using System.Linq;
using System.IO;
using ElvaRo.RenderingEngine.Resourcing;
using ElvaRo.RenderingEngine.SharpDX9.InterOpD3D;
using ElvaRo.PluginModel.Graphics;
using ElvaRo.Diag;
using System.Diagnostics;
using System.Runtime.InteropServices;
using SharpDX;
using ElvaRo.RenderingEngine.SharpDX9.Mathematics;


namespace ElvaRo.RenderingEngine11
{
    internal class TextureUV : RenderingEngine.TextureUVBase
    {
        internal SharpDX.Direct3D11.Texture2D m_texture;



        public override object DebugTag
        {
            get
            {
                return base.DebugTag;
            }
            set
            {
                base.DebugTag = value;
                if (null != m_texture)
                {
                }
            }
        }

             
        /// <summary>
        /// Width and height given here replace the values the chained constructor read from the
        /// texture description.
        /// </summary>
        public TextureUV(RenderingEngine11 engine, SharpDX.Direct3D11.Texture2D texture, int width, int height, bool addref = false)
            : this(texture,addref)
        {
            m_iHeight = height;
            m_iWidth = width;
            m_renderDevice = engine;
        }
       
        internal float m_alpha = 1.0f;
        internal SharpDX.DXGI.Format m_format = SharpDX.DXGI.Format.Unknown;
        bool m_bTextureRefIncreased = false;
        internal bool m_bIsTemporary = false;
        private static bool m_DebugBreakOnProblems;
        int m_iGetRenderTargetSurfaceIndex = 0;//Debug data.


        /// <summary>
        /// With a null texture, m_texture stays null and the sizes keep their defaults, but the
        /// addref flag is still stored.
        /// </summary>
        public TextureUV(SharpDX.Direct3D11.Texture2D o, bool addref = false)            
            : base( null)
        {
            m_bTextureRefIncreased = addref;
            if(null != o)
            {
            m_texture = o;


            
            if (addref)
            {
                // AddRef on the raw pointer keeps the native texture alive apart from the SharpDX
                // wrapper; the returned count is not used.
                if ( m_texture.NativePointer != System.IntPtr.Zero)
                {
                    int newRefCount = Marshal.AddRef(m_texture.NativePointer);
                }
            }

            
            m_iHeight = o.Description.Height;
            m_iWidth = o.Description.Width;
            }

        }




        public TextureUV(RenderingEngine11 engine, SharpDX.Direct3D11.Texture2D o, bool addref = false)            
            :this(o,addref)
        {
                       
            m_renderDevice = engine;

            MakeBitmapFromTexture2D();
        }

        /// <summary>
        /// Invalid method call for this context.
        /// </summary>
        internal  void MakeBitmapFromTexture2D()
        {
            if (m_texture == null)
                  return;
        }

        /// <summary>
        /// On disposing, a live texture with a non-zero pointer has its debug name cleared and its
        /// reference released; the field is nulled in every case, so later calls see no texture.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (null != m_texture)
                {
                    if (!m_texture.IsDisposed)
                    {
                        if (m_texture.NativePointer != System.IntPtr.Zero)
                        {
                            m_texture.DebugName = null;
                            ReleaseReferenceAndDispose(true); //Releases the usage.
                        }

                    }
                }
            }
            m_texture = null;
            base.Dispose(disposing);
        }
        /// <summary>
        /// AddRef followed by Release gives the current count without changing it. For example, a
        /// count of 1 goes to 2 and back to 1, so the wrapper is disposed; a count of 3 reads as 3,
        /// and the extra Release below leaves 2.
        /// </summary>
        internal void ReleaseReferenceAndDispose(bool fromDispose = false)
        {
            if (null != m_texture)
            {
                int newRefCount = Marshal.AddRef(m_texture.NativePointer);
                newRefCount = Marshal.Release(m_texture.NativePointer);

                if (newRefCount == 1)
                {

                    m_texture.DebugName = null;
                    m_texture.Dispose();

                    m_texture = null;


                    // Only the Dispose path suppresses finalization and drops the engine and base
                    // object references; UpdateFromStream passes false, so the wrapper stays
                    // usable.
                    if (fromDispose)
                    {
                        GC.SuppressFinalize(this);
                        m_renderDevice = null;
                        Debug.Assert(m_object == null, "Object should be null");
                        m_object = null;
                    }
                }
                else if (1 < newRefCount)
                {
                    Marshal.Release(m_texture.NativePointer);
                }
            }

        }

        /// <summary>
        /// The copy wraps the same native texture, and when this instance's reference is marked as
        /// increased, the constructor AddRefs again for the copy; no engine is attached.
        /// </summary>
        public override RenderingEngine.TextureUVBase ShallowCopy()
        {
            TextureUV copy = new TextureUV(m_texture, m_bTextureRefIncreased);
            return copy;
        }
        /// <summary>
        /// Each call AddRefs the native texture, sets the increased flag and gives the texture a
        /// debug name built from the index field.
        /// </summary>
        public override object GetRenderTargetSurface()
        {
            m_bTextureRefIncreased = true;
            int newRefCount = Marshal.AddRef(m_texture.NativePointer);




            m_texture.DebugName = "tex2D_" + m_iGetRenderTargetSurfaceIndex.ToString() + "@GetRenderTargetSurface()@TextureUV.cs" ;
            m_texture.Tag = m_texture.DebugName;

            MakeBitmapFromTexture2D();
            return m_texture;
        }
        /// <summary>
        /// Updates smart-texture from the memory
        /// </summary>
        /// <param name="ms">MemoryStream which contains ddstexture information.</param>
        public override unsafe void UpdateFromStream(Stream ms)
        {
            if (null != m_texture)
                ReleaseReferenceAndDispose(false); //Releases the usage.

            byte[] buffer = new byte[ms.Length];
            int i = ms.Read(buffer, 0, (int)ms.Length);


            // The first pointer-sized value in the buffer is taken as a native Texture2D pointer
            // and wrapped by SharpDX without an AddRef, then the reference is marked as increased.
            // An empty stream fails at buffer[0].
            fixed (void* p = &buffer[0])
            {
                IntPtr p2 = *(IntPtr*)p;
                m_texture = SharpDX.CppObject.FromPointer<SharpDX.Direct3D11.Texture2D>(p2);
            }
            m_bTextureRefIncreased = true;
            MakeBitmapFromTexture2D();
        }

        public override void UpdateFromObject()
        {
            throw new Exception("Use of UpdateFromObject prohibited in DX11");
           
        }

        /// <summary>
        /// Updates the size of texture parameters (like Width/Height) from native texture
        /// This may help to prevent segmentation faults when using graphical debuggers and profilers.
        /// </summary>
        public override void UpdateSize()
        {
            // A missing or disposed texture reports a size of zero by zero.
            if ((m_texture != null) && (m_texture.IsDisposed == false))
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

        /// <summary>
        /// Equality needs both the same base object and the same texture wrapper.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is TextureUV)
            {
                TextureUV otu = obj as TextureUV;
                return otu.m_object == this.m_object && otu.m_texture == this.m_texture;
            }
            return false;
        }

        public override void SaveToFile(string fileName, int imageFileFormat)
        {
            if (m_texture != null)
            {
            }
        }


        internal bool HasTexture
        {
            get { return m_texture != null; }
        }

    }
}

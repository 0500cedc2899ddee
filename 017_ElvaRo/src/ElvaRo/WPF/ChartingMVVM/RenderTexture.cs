/*
 * Wraps a Direct3D 11 texture for the engine and manages its COM reference count by hand through
 * Marshal.AddRef and Marshal.Release. When a texture is passed with doNotClone, it gains an extra
 * reference so the wrapper holds its own; otherwise the wrapper takes over the caller's reference.
 * ReleaseTexture and Dispose use the current count to decide whether to destroy the native texture
 * or only drop this wrapper's share. mueca hands the texture out with an added reference. Width
 * and height are kept in the inherited mttzt and mttzu fields and are refreshed by muecd.
 */
using System;
using SharpDX.Direct3D11;
using System.IO;
using System.Runtime.InteropServices;
using SharpDX;
using SharpDX.WIC;
using SharpDX.DXGI;
using ElvaRo.WPF.ChartingMVVM;

namespace ElvaRo.WPF.ChartingMVVM
{
    internal class RenderTexture : jjksx
    {
        #region Private-variables
        internal Texture2D NativeTexture;
        internal Format TextureFormat;
        private bool isShared;
        internal float Scale = 1f;
        internal bool IsLocked;
        #endregion
        #region Constructor-and-Finalizer
        /// <summary>
        /// This constructor first chains to the texture constructor, so the explicit width and
        /// height given here override the sizes read from the texture description.
        /// </summary>
        public RenderTexture(jjklj owner, Texture2D texture, int width, int height, bool doNotClone = false)
            : this(texture, doNotClone)
        {
            mttzu = height;
            mttzt = width;
            mtpzy = owner;
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="texture"></param>
        /// <param name="doNotClone"></param>
        public RenderTexture(Texture2D texture, bool doNotClone = false)
            : base(null)
        {
            isShared = doNotClone;
            if (texture != null)
            {
                NativeTexture = texture;
                // Adding a reference for a shared texture keeps it alive when another holder
                // releases theirs; ReleaseTexture later gives back one reference.
                if (doNotClone && NativeTexture.NativePointer != System.IntPtr.Zero)
                {
                    Marshal.AddRef(NativeTexture.NativePointer);
                }
                mttzu = texture.Description.Height;
                mttzt = texture.Description.Width;
            }
        }
        public RenderTexture(jjklj owner, Texture2D texture, bool doNotClone = false)
            : this(texture, doNotClone)
        {
            mtpzy = owner;
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (NativeTexture != null && !NativeTexture.IsDisposed && NativeTexture.NativePointer != System.IntPtr.Zero)
                {
                    NativeTexture.DebugName = null;
                    ReleaseTexture(true);
                }
            }
            // The field is also cleared on the finalizer path, where disposing is false and no
            // native call is made.
            NativeTexture = null;
            base.Dispose(disposing);
        }

        internal void ReleaseTexture(bool disposing = false)
        {
            if (this.NativeTexture == null)
                return;

            // An AddRef followed by a Release leaves the count unchanged and returns it, so a
            // texture held three times yields 3. A count of 1 means this wrapper holds the last
            // reference, and the texture is disposed. A higher count releases one reference and
            // only forgets the texture, so 3 becomes 2.
            int num = Marshal.AddRef(this.NativeTexture.NativePointer);
            num = Marshal.Release(this.NativeTexture.NativePointer);
            if (num == 1)
            {
                this.NativeTexture.DebugName = null;
                this.NativeTexture.Dispose();
                this.NativeTexture = (Texture2D)null;
                // Only a disposing call suppresses finalization and clears the owner mtpzy and
                // mttzw.
                if (!disposing)
                    return;
                System.GC.SuppressFinalize((object)this);
                this.mtpzy = (jjklj)null;
                mttzw = null;
            }
            else
            {
                // A count of 0 or less leaves both the field and the texture untouched.
                if (1 >= num)
                    return;
                Marshal.Release(this.NativeTexture.NativePointer);
                this.NativeTexture = (Texture2D)null;
            }
        }
        #endregion
        #region Public-methods
        public override jjksx muebz()
        {
            // The copy shares the same native texture. When isShared is set, its constructor adds
            // a reference, so each wrapper can release its own.
            return new RenderTexture(this.NativeTexture, this.isShared);
        }
        public override object mueca()
        {
            // The returned texture carries an extra reference and this wrapper is marked shared.
            // Releasing the wrapper later then drops only one reference, which leaves the texture
            // alive for the receiver.
            this.isShared = true;
            Marshal.AddRef(this.NativeTexture.NativePointer);
            return (object)this.NativeTexture;
        }
        public override void muecb(Stream stream)
        {
            // Any texture held so far is released before the stream replaces it.
            if (this.NativeTexture != null)
                this.ReleaseTexture(false);
            byte[] buffer = new byte[stream.Length];
            stream.Read(buffer, 0, (int)stream.Length);
            unsafe
            {
                fixed (void* bufferPointer = &buffer[0])
                {
                    IntPtr pointer = *(IntPtr*)bufferPointer;
                    this.NativeTexture = SharpDX.CppObject.FromPointer<Texture2D>(pointer);
                }
            }
            this.isShared = true;
        }
        public override void muecc()
        {
            throw new System.Exception(jjkxj.mudtt(7671));
        }
        public override void muecd()
        {
            if (this.NativeTexture != null && !this.NativeTexture.IsDisposed)
            {
                // A missing or disposed texture reports a size of 0 x 0.
                this.mttzt = this.NativeTexture.Description.Width;
                this.mttzu = this.NativeTexture.Description.Height;
            }
            else
            {
                this.mttzt = 0;
                this.mttzu = 0;
            }
        }

        public override bool Equals(object other)
        {
            if (other is RenderTexture)
            {
                RenderTexture otherTexture = other as RenderTexture;
                // Two wrappers are equal only when mttzw matches and both refer to the very same
                // Texture2D object, not merely to the same native pointer.
                if (otherTexture.mttzw == this.mttzw)
                    return (object)otherTexture.NativeTexture == (object)this.NativeTexture;
            }
            return false;
        }

        public override void muedh(string name, int index)
        {
        }
        #endregion
        #region Public-properties
        internal bool HasTexture
        {
            get
            {
                return this.NativeTexture != null;
            }
        }
        #endregion
    }
}

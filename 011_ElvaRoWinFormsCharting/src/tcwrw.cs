/*
 * Wraps a SharpDX Direct3D 11 Texture2D, held in gefug, as a tcwpp resource and manages the
 * texture's COM reference count by hand. ydrnu hands out the texture with an extra reference.
 * ydrnx replaces it with a texture whose native pointer is read from a stream. ydrns gives up this
 * wrapper's hold and disposes the texture only when no other holder remains. ydrny refreshes the
 * cached size in gefuc and gefud.
 */
using SharpDX;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using System;
using System.Runtime.InteropServices;

    internal partial class tcwrw : tcwpp {
        #region --- public ---
        /// <summary>
        /// Width, height and owner are stored after the two-argument constructor has run, so they
        /// override anything it set.
        /// </summary>
        public tcwrw(tcwrr owner,  Texture2D texture, int width, int height, bool shared=false) : this(texture, shared) {

            this.gefud = height;
            this.gefuc = width;
            this.gefue = owner;
        }

        public tcwrw(tcwrr owner, Texture2D texture, bool shared=false) : this(texture, shared) {
            this.gefue = owner;
        }
        #endregion


        #region --- internal & private ---

        /// <summary>
        /// Frees unmanaged resources, and suppresses the finalizer when called with disposing set to true.
        /// </summary>
		///<param name="disposing">Indicates whether the object is disposed or finalized.</param>
        internal void ydrns(bool disposing = false) {
            // AddRef followed by Release leaves the count unchanged and yields the current count.
            // With one other holder, AddRef returns 3 and Release returns 2, so the else branch
            // releases this wrapper's reference and leaves 1 without disposing the shared texture.
            if (gefug == null) return;
            int refCount = System.Runtime.InteropServices.Marshal.AddRef(gefug.NativePointer);
            refCount = Marshal.Release(gefug.NativePointer);
            // A count of 1 means this wrapper holds the last reference, so the texture is
            // disposed. Only a disposing call also suppresses the finalizer and drops the owner
            // and gefuf.
            if (refCount == 1) {
                gefug.DebugName = null;
                gefug.Dispose();
                gefug = null;
                if (disposing) {
                    System.GC.SuppressFinalize(this);
                    this.gefue = null;
                    this.gefuf = null;
                }
            }
            else if (1 < refCount) {
                System.Runtime.InteropServices.Marshal.Release(gefug.NativePointer);
                gefug = null;
            }
        }

        public override tcwpp ydrnt() {
            return new tcwrw(this.gefug, this.gefun);
        }

        /// <summary>
        /// The extra AddRef gives the caller its own COM reference, which the caller must release.
        /// </summary>
        public override object ydrnu() {
            gefun = true;
            Marshal.AddRef(gefug.NativePointer);
            return gefug;
        }

        /// <summary>
        /// The current texture is released first. The stream's first bytes are read as a native
        /// pointer to an existing texture, so the stream must hold at least IntPtr.Size bytes
        /// produced in the same process.
        /// </summary>
        public unsafe override void ydrnx(System.IO.Stream stream) {
            if (gefug != null) ydrns();
            byte[] bytearray = new byte[ stream.Length ];
            stream.Read(bytearray, 0, ( int ) stream.Length);
            fixed (byte* ptr = &bytearray[ 0 ]) {
                IntPtr pointer = *(IntPtr*)ptr;
                gefug = CppObject.FromPointer<Texture2D>(pointer);
            }
            gefun = true;
        }

        public override void ydrnv() {
            throw new Exception(tcxcn.pwimw(11682));
        }

        /// <summary>
        /// A missing or disposed texture resets the cached size to 0 x 0.
        /// </summary>
        public override void ydrny() {
            if (this.gefug!=null && !this.gefug.IsDisposed) {
                Texture2DDescription description = this.gefug.Description;
                this.gefuc = description.Width;  this.gefud = description.Height;
            }
            else { this.gefuc = 0; this.gefud = 0; }
        }
        /// <summary>
        /// Two wrappers are equal when they share gefuf and the same gefug object.
        /// </summary>
        public override bool Equals(object obj) {
            if (obj is tcwrw) {
                tcwrw other = obj as tcwrw;
                return (other.gefuf == this.gefuf && other.gefug == this.gefug);
            }
            else return false;
        }

        public override void ydrnw(string name, int index) {
            if (this.gefug == null || this.gefug.IsDisposed) return;
        }


        #region --- properties ---
        internal bool avtdk { get { return this.gefug != null; } }
        #endregion
        /// <summary>
        /// NonSerialized keeps the native texture out of serialized data.
        /// </summary>
        [System.NonSerialized]
        internal Texture2D gefug;
        internal Format gefum = Format.R8G8B8A8_UNorm;
        private bool gefun;
        internal bool gefuo = false;
        internal float geful;
        #endregion
    }

/*
 * Wraps a Direct3D 11 Texture2D and manages its COM reference count alongside the managed wrapper.
 * The constructors can take an extra reference on the texture and copy its size into krvel and
 * krvem. dfblu reads the current count with an AddRef and Release pair. It disposes the texture
 * when this wrapper holds the last reference and otherwise drops one reference. ndkeq and ndkes
 * hand out or adopt a raw texture and mark the wrapper as holding a reference.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using SharpDX;
using SharpDX.Direct3D11;
using SharpDX.DXGI;

internal class gtaqr : gtaoi
	{
		internal Texture2D krveq;

		internal Format krvew;

		private bool holdsReference;

		internal bool krvey;

		internal float krvev = 1f;

		public gtaqr(gtaqm engine, Texture2D texture, int width, int height, bool addReference = false)
			: this(texture, addReference)
		{
			krvem = height;
			krvel = width;
			krveo = engine;
		}

		public gtaqr(Texture2D texture, bool addReference = false)
			: base(null)
		{
			holdsReference = addReference;
			if (texture != null)
			{
				krveq = texture;
				if (addReference && ((CppObject)krveq).NativePointer != IntPtr.Zero)
				{
					Marshal.AddRef(((CppObject)krveq).NativePointer);
				}
				krvem = texture.Description.Height;
				krvel = texture.Description.Width;
			}
		}

		public gtaqr(gtaqm engine, Texture2D texture, bool addReference = false)
			: this(texture, addReference)
		{
			krveo = engine;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && krveq != null && !((DisposeBase)krveq).IsDisposed && ((CppObject)krveq).NativePointer != IntPtr.Zero)
			{
				krveq.DebugName = null;
				dfblu(releaseAll: true);
			}
			krveq = null;
			base.Dispose(disposing);
		}

		internal void dfblu(bool releaseAll = false)
		{
			if (krveq == null)
			{
				return;
			}
			Marshal.AddRef(((CppObject)krveq).NativePointer);
			// Example: a count of 3 goes up to 4, and Release then returns 3, the count before the
			// pair. That value drives the branches below.
			int referenceCount = Marshal.Release(((CppObject)krveq).NativePointer);
			if (referenceCount == 1)
			{
				krveq.DebugName = null;
				((DisposeBase)krveq).Dispose();
				krveq = null;
				if (releaseAll)
				{
					GC.SuppressFinalize(this);
					krveo = null;
					krvep = null;
				}
			}
			else if (1 < referenceCount)
			{
				// Drops one reference but keeps krveq, so the texture stays alive for its other
				// holders.
				Marshal.Release(((CppObject)krveq).NativePointer);
			}
		}

		public override gtaoi ndkep()
		{
			return new gtaqr(krveq, holdsReference);
		}

		public override object ndkeq()
		{
			holdsReference = true;
			Marshal.AddRef(((CppObject)krveq).NativePointer);
			return krveq;
		}

		public override unsafe void ndkes(Stream stream)
		{
			if (krveq != null)
			{
				dfblu();
			}
			byte[] buffer = new byte[stream.Length];
			stream.Read(buffer, 0, (int)stream.Length);
			fixed (byte* data = &buffer[0])
			{
				// The first IntPtr.Size bytes of the stream are read as a native texture pointer
				// and wrapped, so the stream must hold at least that many bytes.
				krveq = CppObject.FromPointer<Texture2D>(*(IntPtr*)data);
			}
			holdsReference = true;
		}

		public override void ndker()
		{
			throw new Exception(gtbbp.ljpln(24033));
		}

		public override void ndket()
		{
			if (krveq != null && !((DisposeBase)krveq).IsDisposed)
			{
				krvel = krveq.Description.Width;
				krvem = krveq.Description.Height;
			}
			else
			{
				// When there is no live texture, the size is reported as 0 by 0.
				krvel = 0;
				krvem = 0;
			}
		}

		public override bool Equals(object other)
		{
			if (other is gtaqr)
			{
				gtaqr texture = other as gtaqr;
				return texture.krvep == krvep && texture.krveq == krveq;
			}
			return false;
		}

		public override void jtbvv(string name, int value)
		{
			_ = krveq;
		}

		internal bool pconi => krveq != null;
	}

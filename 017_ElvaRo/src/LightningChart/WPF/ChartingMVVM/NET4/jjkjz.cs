/*
 * Wraps a Direct3D 9 texture or surface and lets clones share one native object through a shared
 * counter. muebz gives each clone the same SharedRefCount, and mtqrt and mtqru store the native
 * AddRef and Release results in it. Dispose and muecc free mtqro or mtqrp only while that count is
 * at most 1. muecd calls muecc to adopt mttzw, then reads the width and height.
 */
using System.Windows;
using System.Windows.Threading;
using System.Windows.Interop;
using SharpDX.Direct3D9;
using System.Runtime.InteropServices;
using System.Windows.Controls;
using SharpDX;
using System.ComponentModel;

namespace LightningChart.WPF.ChartingMVVM.NET4
{
	internal class jjkjz : jjksx
	{
		internal Texture mtqro;
		internal Surface mtqrp;
		internal Surface mtqrq;
		internal jjkjr.osffi mtqrr;
		private SharedRefCount sharedRefCount = new SharedRefCount();

		public jjkjz()
		{
		}

		public jjkjz(Texture texture) : base(texture)
		{
			mtqro = texture;
			muecd();
		}

		public jjkjz(Surface surface) : base(surface)
		{
			mtqrp = surface;
			muecd();
		}

		internal int mtqrt()
		{
			if (mtqro != null && !mtqro.IsDisposed)
				sharedRefCount.Count = Marshal.AddRef(mtqro.NativePointer);
			else
				return -1;

			return sharedRefCount.Count;
		}

		internal int mtqru()
		{
			if (mtqro != null && !mtqro.IsDisposed)
				sharedRefCount.Count = Marshal.Release(mtqro.NativePointer);
			else
			{
				sharedRefCount.Count = 0;
				return -1;
			}

			return sharedRefCount.Count;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (mttzw != null)
					muecc();
				// This is read after muecc, which may have swapped in a fresh counter. A value
				// above 1 means a clone still holds the texture or surface, so they are left
				// alive.
				var refCount = sharedRefCount.Count;
				if (mtqro != null)
					if (refCount <= 1)
						if (!mtqro.IsDisposed)
							mtqro.Dispose();
				if (mtqrp != null)
					if (refCount <= 1)
						if (!mtqrp.IsDisposed)
						{
							mtqrp.Dispose();
							mtqrp = null;
						}
				if (mtqrq != null)
				{
					mtqrq.Dispose();
					mtqrq = null;
				}
				if (mtqrr != null)
					mtqrr(this);
				// If the texture is null or was disposed above, mtqru sets the shared count to 0
				// and returns -1. Otherwise it releases one native reference and stores the new
				// count.
				mtqru();
			}
			mtqro = null;
			mtqrp = null;
			mtpzy = null;
			mttzw = null;
			mtqrr = null;
			mtqrq = null;
			base.Dispose(disposing);
		}

		public override jjksx muebz()
		{
			jjkjz clone;
			if (mtqro != null)
				clone = new jjkjz(mtqro);
			else if (mtqrp != null)
				clone = new jjkjz(mtqrp);
			else
				clone = new jjkjz();
			// The clone shares this counter object but does not raise it; the count rises only
			// when mtqrt stores an AddRef result.
			clone.sharedRefCount = sharedRefCount;
			return clone;
		}

		public override object mueca()
		{
			// Without a surface, a level-0 surface is fetched from the texture; if both are null
			// the call on mtqro throws.
			if (mtqrp != null)
				return mtqrp;
			else
				return mtqro.GetSurfaceLevel(0);
		}

		public override bool Equals(object obj)
		{
			if (obj is jjkjz)
			{
				var other = obj as jjkjz;
				return other.mttqh == mttqh &&
				other.mttzt == mttzt &&
				other.mttzu == mttzu &&
				other.mttzr == mttzr &&
				other.mttzs == mttzs;
			}
			return false;
		}

		public override void muecb(System.IO.Stream stream)
		{
			// This is a pre-decrement: the count is lowered before the test, so the old texture
			// is disposed when this was its last holder.
			if (--sharedRefCount.Count <= 0)
				if (mtqro != null)
					mtqro.Dispose();
			if (mtqrq != null)
			{
				mtqrq.Dispose();
				mtqrq = null;
			}
			// A fresh counter starting at 1 detaches this object from clones that shared the old
			// one.
			sharedRefCount = new SharedRefCount();
			mtqro = Texture.FromStream(mtpzy.mudvi() as Device, stream);
			mtqrp = null;
		}

		public override void muecc()
		{
			var released = false;
			// Example: with Count 1, texture A held and mttzw set to texture B, A is disposed and
			// marked released, the old counter drops to 0 and a new one starts at 1. With Count 2,
			// A stays alive for the clone and the counter stays shared.
			var refCount = sharedRefCount.Count;
			if (mttzw is Surface)
			{
				if (refCount <= 1)
					if (mtqrp != mttzw)
					{
						if (mtqrp != null)
							mtqrp.Dispose();
						released = true;
					}
				mtqrp = mttzw as Surface;
				mtqro = null;
				if (mtqrq != null)
				{
					mtqrq.Dispose();
					mtqrq = null;
				}
			}
			else if (mttzw is Texture)
			{
				if (refCount <= 1)
					if (mttzw != mtqro)
					{
						if (mtqro != null)
							mtqro.Dispose();
						released = true;
					}
				mtqro = mttzw as Texture;
				if (mtqrq != null)
				{
					mtqrq.Dispose();
					mtqrq = null;
				}
				mtqrp = null;
			}
			if (released)
			{
				sharedRefCount.Count--;
				sharedRefCount = new SharedRefCount();
			}
		}

		public override void muecd()
		{
			muecc();
			if (mtqro != null && !mtqro.IsDisposed)
			{
				var surface = mtqro.GetSurfaceLevel(0);
				mttzt = surface.Description.Width;
				mttzu = surface.Description.Height;
				surface.Dispose();
			}
			else if (mtqrp != null && !mtqrp.IsDisposed)
			{
				mttzt = mtqrp.Description.Width;
				mttzu = mtqrp.Description.Height;
			}
			else
			{
				mttzt = 0;
				mttzu = 0;
			}
		}

		private class SharedRefCount
		{
			public int Count = 1;
		}
	}
}

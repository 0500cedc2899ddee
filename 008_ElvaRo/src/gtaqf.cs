/*
 * Holds one of several alternative element arrays, optional side arrays, and the Direct3D buffers,
 * shader view and engine slot indices made for them. nuofp picks the active array and records its
 * count, a per-type constant and the matching okowx kind; fsnpm and fsnpn expose an array by their
 * own priority order. The gtanh array is sized through EnsureArray and may come from the shared
 * ArrayPool, so its live count is apfmg rather than its Length. Cloning re-registers the engine
 * slots through hnqcy, and nsotw releases them through xwzco.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using SharpDX;
using SharpDX.Direct3D11;
using System;
using System.Buffers;
using System.Collections;
using System.Runtime.InteropServices;

internal class gtaqf : gtaqd
{
	internal enum okowx
	{
		yffdl,
		yffdm,
		yffdn,
		yffdo,
		yffdp,
		yffdq,
		yffdr,
		yffds,
		yffdt,
		yffdu,
		yffdv
	}

	[NonSerialized]
	internal int apfmg;

	/// <summary>
	/// Below this many elements EnsureArray allocates an exact-size array instead of renting one
	/// from the pool.
	/// </summary>
	[NonSerialized]
	internal const int apfmh = 100;

	[NonSerialized]
	internal bool apfmi;

	internal System.WeakReference apflu;

	[NonSerialized]
	internal okowx apfmj;

	[NonSerialized]
	internal gtank[] apfmk;

	[NonSerialized]
	internal gtanl[] apfml;

	[NonSerialized]
	internal gtanh[] apfmm;

	[NonSerialized]
	internal gtani[] apfmn;

	[NonSerialized]
	internal gtant[] apfmo;

	[NonSerialized]
	internal gtamz[] apfmp;

	[NonSerialized]
	internal gtana[] apfmq;

	[NonSerialized]
	internal gtanu[] apfmr;

	[NonSerialized]
	internal Vector3[] apfms;

	[NonSerialized]
	internal PointFloat[] apfmt;

	[NonSerialized]
	internal Vector2[] apfky;

	[NonSerialized]
	internal Vector3[] apfkz;

	[NonSerialized]
	internal Vector3[] apfla;

	internal int[] apflb;

	internal int apfmx = ColorRD.White.ivhfw();

	internal float apflc;

	internal float apfld;

	internal float apfle;

	internal bool apfmu;

	internal uint[] apfmv;

	internal uint[] apfmw;

	/// <summary>
	/// -1 means no engine slot is held; the copy constructor and nsotw act only on values of 0 or
	/// more, and apfmz follows the same rule.
	/// </summary>
	internal int apfkh = -1;

	private object cachedData;

	[NonSerialized]
	internal gtaqr apfkg;

	[NonSerialized]
	internal SharpDX.Direct3D11.Buffer apfna;

	[NonSerialized]
	internal SharpDX.Direct3D11.Buffer apfnb;

	[NonSerialized]
	internal SharpDX.Direct3D11.Buffer apfnc;

	[NonSerialized]
	internal SharpDX.Direct3D11.Buffer apfnd;

	[NonSerialized]
	internal SharpDX.Direct3D11.Buffer apfne;

	internal int apfmz = -1;

	internal int apfnf;

	internal int apfng;

	internal int apfnh;

	[NonSerialized]
	internal SharpDX.Direct3D11.ShaderResourceView apfni;

	internal bool apfnj;

	protected override void nsotx()
	{
		if (apfln != null)
		{
			apfln.ieiqa = apfjp;
		}
	}

	internal override void nuofo()
	{
		apfmk = null;
		apfml = null;
		apfmm = null;
		apfmn = null;
		apfmo = null;
		apfmp = null;
		apfmq = null;
		apfmr = null;
		apfms = null;
		apfmt = null;
		apfky = null;
		apfkz = null;
		apfla = null;
		apflb = null;
		apfmv = null;
		apfmw = null;
	}

	/// <summary>
	/// The checks run in a different order from fsnpm, starting with apfmm and apfms; for apfmm the
	/// count is apfmg, because a pooled array can be longer than its live part.
	/// </summary>
	internal override void nuofp()
	{
		if (apfmm != null)
		{
			apflo = apfmg;
			apflp = 12;
			apfmj = okowx.yffdo;
		}
		else if (apfms != null)
		{
			apflo = apfms.Length;
			apflp = 12;
			apfmj = okowx.yffdu;
		}
		else if (apfmo != null)
		{
			apflo = apfmo.Length;
			apflp = 16;
			apfmj = okowx.yffdq;
		}
		else if (apfmp != null)
		{
			apflo = apfmp.Length;
			apflp = 28;
			apfmj = okowx.yffdr;
		}
		else if (apfmq != null)
		{
			apflo = apfmq.Length;
			apflp = 28;
			apfmj = okowx.yffds;
		}
		else if (apfmk != null)
		{
			apflo = apfmk.Length;
			apflp = 24;
			apfmj = okowx.yffdm;
		}
		else if (apfml != null)
		{
			apflo = apfml.Length;
			apflp = 36;
			apfmj = okowx.yffdn;
		}
		else if (apfmn != null)
		{
			apflo = apfmn.Length;
			apflp = 12;
			apfmj = okowx.yffdp;
		}
		else if (apfmr != null)
		{
			apflo = apfmr.Length;
			apflp = 16;
			apfmj = okowx.yffdt;
		}
	}

	internal override void nuofq()
	{
		if (apfki != null)
		{
			apfki.ceief(this);
		}
	}

	/// <summary>
	/// Caches fsnpl on first read; nsotu clears the cache, so the next read picks up whichever
	/// array is current, and a null result is re-read each time.
	/// </summary>
	internal object fsnpj
	{
		get
		{
			if (cachedData == null)
			{
				cachedData = fsnpl;
			}
			return cachedData;
		}
	}

	internal Type fsnpk
	{
		get
		{
			if (fsnpl != null)
			{
				return fsnpl.GetType();
			}
			// Thrown when none of the arrays is set.
			throw new ArgumentException(gtbbp.ljpln(20945));
		}
	}

	internal object fsnpl => fsnpm;

	/// <summary>
	/// Returns the first non-null array as an IList; for a pooled apfmm its Length can exceed
	/// apfmg, so the live count comes from fsnpn.
	/// </summary>
	internal System.Collections.IList fsnpm
	{
		get
		{
			if (apfmk != null)
			{
				return apfmk;
			}
			if (apfml != null)
			{
				return apfml;
			}
			if (apfmm != null)
			{
				return apfmm;
			}
			if (apfmn != null)
			{
				return apfmn;
			}
			if (apfmo != null)
			{
				return apfmo;
			}
			if (apfmp != null)
			{
				return apfmp;
			}
			if (apfms != null)
			{
				return apfms;
			}
			if (apfmq != null)
			{
				return apfmq;
			}
			if (apfmr != null)
			{
				return apfmr;
			}
			return null;
		}
	}

	internal int fsnpn
	{
		get
		{
			if (apfmk != null)
			{
				return apfmk.Length;
			}
			if (apfml != null)
			{
				return apfml.Length;
			}
			if (apfmm != null)
			{
				return apfmg;
			}
			if (apfmo != null)
			{
				return apfmo.Length;
			}
			if (apfmp != null)
			{
				return apfmp.Length;
			}
			if (apfms != null)
			{
				return apfms.Length;
			}
			if (apfmq != null)
			{
				return apfmq.Length;
			}
			if (apfmr != null)
			{
				return apfmr.Length;
			}
			return 0;
		}
	}

	/// <summary>
	/// True when either apfky or apfla has at least one element.
	/// </summary>
	internal bool fsnpo
	{
		get
		{
			if ((apfky == null || apfky.Length == 0) && (apfla == null || apfla.Length == 0))
			{
				return false;
			}
			return true;
		}
	}

	internal bool fsnpp
	{
		get
		{
			if (apflb != null)
			{
				return apflb.Length != 0;
			}
			return false;
		}
	}

	public gtaqf(gtaqm engine)
		: base(engine)
	{
	}

	protected gtaqf(gtaqf source)
		: this(source.apfki)
	{
		apfms = source.apfms;
		apfmx = source.apfmx;
		apfmv = source.apfmv;
		apfnf = source.apfnf;
		apflq = source.apflq;
		apfng = source.apfng;
		wscag = true;
		apfnh = source.apfnh;
		apflr = source.apflr;
		apfkg = source.apfkg;
		apfkh = source.apfkh;
		apfmz = source.apfmz;
		apfmk = gtaql.dhdbm(source.apfmk);
		apfml = gtaql.dhdbm(source.apfml);
		// apfmm gets its own array through nsott and only the first apfmg elements are copied, so
		// the clone never holds the pooled array that the source returns to the pool on Dispose.
		if (source.apfmm != null)
		{
			nsott(source.apfmg);
			System.Array.Copy(source.apfmm, apfmm, source.apfmg);
			apfmg = source.apfmg;
		}
		apfmn = gtaql.dhdbm(source.apfmn);
		apfmo = gtaql.dhdbm(source.apfmo);
		apfmp = gtaql.dhdbm(source.apfmp);
		apfmq = gtaql.dhdbm(source.apfmq);
		apfmr = gtaql.dhdbm(source.apfmr);
		apfmt = gtaql.dhdbm(source.apfmt);
		apfky = gtaql.dhdbm(source.apfky);
		apfkz = gtaql.dhdbm(source.apfkz);
		apfla = gtaql.dhdbm(source.apfla);
		apflb = gtaql.dhdbm(source.apflb);
		apflo = source.apflo;
		apflp = source.apflp;
		apfmj = source.apfmj;
		apfki = source.apfki;
		nsotu();
		// Each non-negative slot index is registered with the engine again, since the clone's
		// nsotw releases it through xwzco just as the source's does.
		if (0 <= apfkh)
		{
			apfki.hnqcy(apfkh, 1);
		}
		if (0 <= apfmz)
		{
			apfki.hnqcy(apfmz, 1);
		}
		// The clone shares apfkg and each instance's nsotw disposes it, so the native COM
		// reference count is raised once for the copy.
		if (apfkg != null && apfkg.pconi)
		{
			System.Runtime.InteropServices.Marshal.AddRef(apfkg.krveq.NativePointer);
		}
	}

	public override gtanv nuofn()
	{
		return new gtaqf(this);
	}

	/// <summary>
	/// Reuses the array when its length equals size; a pooled array is also kept if size is at
	/// least minPooledSize, the array is long enough and the slack is at most 50000, otherwise it
	/// goes back to the pool. Example with minPooledSize 100 and a pooled 256-long array: size 150
	/// keeps it with count 150; size 50 returns it and allocates exactly 50.
	/// </summary>
	private T[] EnsureArray<T>(ref T[] array, ref int count, ref bool pooled, int size, int minPooledSize)
	{
		if (array != null)
		{
			if (array.Length == size)
			{
				count = size;
				return array;
			}
			if (pooled)
			{
				if (minPooledSize > size || array.Length < size || array.Length - size > 50000)
				{
					System.Buffers.ArrayPool<T>.Shared.Return(array);
					array = null;
				}
				else
				{
					count = size;
					return array;
				}
			}
		}
		// A non-pooled array of the wrong length is just replaced here, never returned to the
		// pool; from minPooledSize up the rented array may be longer than size.
		if (minPooledSize > size)
		{
			pooled = false;
			array = new T[size];
		}
		else
		{
			pooled = true;
			array = System.Buffers.ArrayPool<T>.Shared.Rent(size);
		}
		count = size;
		return array;
	}

	internal gtanh[] nsott(int size)
	{
		return EnsureArray(ref apfmm, ref apfmg, ref apfmi, size, apfmh);
	}

	public override void nsotu()
	{
		base.nsotu();
		cachedData = null;
	}

	/// <summary>
	/// GPU buffers, the shader view and engine slots are released only when disposing, but the
	/// pooled apfmm is returned to the ArrayPool on either path and all references are cleared.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			if (apfna != null)
			{
				RenderingEngineBase.hnqcv(ref apfna);
			}
			if (apfnb != null)
			{
				RenderingEngineBase.hnqcv(ref apfnb);
			}
			if (apfnc != null)
			{
				RenderingEngineBase.hnqcv(ref apfnc);
			}
			if (apfnd != null)
			{
				RenderingEngineBase.hnqcv(ref apfnd);
			}
			if (apfne != null)
			{
				RenderingEngineBase.hnqcv(ref apfne);
			}
			if (apfni != null)
			{
				apfni.Dispose();
				apfni = null;
			}
			nsotw();
		}
		cachedData = null;
		if (apfmm != null && apfmi)
		{
			System.Buffers.ArrayPool<gtanh>.Shared.Return(apfmm);
			apfmi = false;
			apfmm = null;
			apfmg = 0;
		}
		apfni = null;
		apfkg = null;
		apfna = null;
		apfnb = null;
		apfnc = null;
		apfnd = null;
		apfne = null;
		base.Dispose(disposing);
	}

	public override void nsotw()
	{
		base.nsotw();
		if (apfki != null)
		{
			if (0 <= apfkh)
			{
				// The field is reset to -1 before xwzco, so a second nsotw call does not release
				// the same slot twice.
				int index = apfkh;
				apfkh = -1;
				apfki.xwzco(index);
			}
			if (0 <= apfmz)
			{
				int index2 = apfmz;
				apfmz = -1;
				apfki.xwzco(index2);
			}
		}
		if (apfkg != null)
		{
			apfkg.Dispose();
			apfkg = null;
		}
	}
}

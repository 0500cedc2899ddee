/*
 * Keeps one vertex array for a drawable object in one of several typed array fields, along with
 * its Direct3D 11 buffers, input layout and topology. mtraw finds the set array by a fixed order
 * and records its length in mtrao, a per-element size in mtraq and its kind in mtqzr; mtrax,
 * mtray, mtraz, mtrba and mtrbb pick the array by a different order. Each instance adds a weak
 * reference to its owner's mtrec list on construction and removes it in Dispose. A slot index
 * mtqah in the owner is reported through mtqhx by the copy constructor and released through mttkn
 * in mttsw. muect must run after array fields change, so that the mtrax cache is cleared.
 */
using ElvaRo.Core;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using SharpDX;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using System;
using System.Collections;
using System.Collections.Generic;
using Buffer = SharpDX.Direct3D11.Buffer;

internal class jjklc : jjksk
{
	/// <summary>
	/// Names the array field that holds the data, and mtraw stores it in mtqzr; every member except
	/// mtrbe and mtrbf has the same name as the array field it stands for.
	/// </summary>
	internal enum qmcfl : int
	{
		mtrbe = 0,
		mtqzt = 1,
		mtqzu = 2,
		mtqzv = 3,
		mtqzw = 4,
		mtqzx = 5,
		mtqzy = 6,
		mtqzz = 7,
		mtraa = 8,
		mtrab = 9,
		mtrbf = 10
	}

	/// <summary>
	/// Weak reference to the LinkedListNode this instance added to the owner's mtrec list; it is
	/// null when the owner had no list, for copies, and after Dispose.
	/// </summary>
	internal WeakReference mtqzq;
	internal int mtrag = ColorRD.White.mtssf();
	[System.NonSerialized]
	internal qmcfl mtqzr;
	[System.NonSerialized]
	internal InputLayout mtqzs;
	[System.NonSerialized]
	internal jjkjh[] mtqzt;
	[System.NonSerialized]
	internal jjkji[] mtqzu;
	[System.NonSerialized]
	internal jjkje[] mtqzv;
	[System.NonSerialized]
	internal jjkjf[] mtqzw;
	[System.NonSerialized]
	internal jjksi[] mtqzx;
	[System.NonSerialized]
	internal jjkjc[] mtqzy;
	[System.NonSerialized]
	internal jjkjd[] mtqzz;
	[System.NonSerialized]
	internal jjksj[] mtraa;
	[System.NonSerialized]
	internal Vector3[] mtrab;
	[System.NonSerialized]
	internal PointFloat[] mtrac;
	[System.NonSerialized]
	internal Vector2[] mtqaz;
	[System.NonSerialized]
	internal Vector3[] mtqba;
	[System.NonSerialized]
	internal Vector3[] mtqbb;
	internal int[] mtqbc;
	internal float mtpyq;
	internal float mtpyr;
	internal float mtpys;
	internal bool mtrad;
	internal uint[] mtrae;
	internal uint[] mtraf;
	/// <summary>
	/// Slot index in the owner, or -1 for none; the copy constructor and mttsw act on it only when
	/// it is 0 or more.
	/// </summary>
	internal int mtqah = -1;
	/// <summary>
	/// Cache for mtrax, filled on first read and cleared by muect and Dispose; writing an array
	/// field does not clear it.
	/// </summary>
	private dynamic cachedArray;
	[System.NonSerialized]
	internal jjklo mtqag;
	[System.NonSerialized]
	internal jjkla mtqxs;
	[System.NonSerialized]
	internal Buffer mtrai;
	[System.NonSerialized]
	internal Buffer mtraj;
	[System.NonSerialized]
	internal Buffer mtrak;
	[System.NonSerialized]
	internal Buffer mtral;
	[System.NonSerialized]
	internal Buffer mtram;
	[System.NonSerialized]
	internal PrimitiveTopology mtran;
	/// <summary>
	/// mtrao and mtraq are set by mtraw to the element count and per-element size of the chosen
	/// array.
	/// </summary>
	internal int mtrao;
	internal int mtqal;
	internal int mtrap;
	internal int mtraq;
	internal int mtrar;
	internal float mtqaa;
	[System.NonSerialized]
	internal jjkna mtras;
	[System.NonSerialized]
	internal jjklj mtqai;
	[System.NonSerialized]
	internal ShaderResourceView mtrat;
	internal bool mtrau;

	/// <summary>
	/// The lock is on owner.mtrec itself, the same object Dispose locks through node.List, so
	/// adding and removing nodes on one list never overlap.
	/// </summary>
	public jjklc(jjklj owner)
	{
		if (owner.mtrec != null)
		{
			lock (owner.mtrec)
			{
				this.mtqzq = new WeakReference(owner.mtrec.AddLast(new WeakReference(this)));
			}
		}
		this.mtqai = owner;
	}

	/// <summary>
	/// Copies the base value mtqyg onto the held jjkla's mtque, if a jjkla is held.
	/// </summary>
	protected override void muara()
	{
		if (this.mtqxs != null)
		{
			this.mtqxs.mtque = this.mtqyg;
		}
	}

	/// <summary>
	/// Drops every array reference, including mtqbc, mtrae and mtraf; mtrao, mtraq and mtqzr keep
	/// their values until mtraw runs again.
	/// </summary>
	internal void mtrav()
	{
		this.mtqzt = null;
		this.mtqzu = null;
		this.mtqzv = null;
		this.mtqzw = null;
		this.mtqzx = null;
		this.mtqzy = null;
		this.mtqzz = null;
		this.mtraa = null;
		this.mtrab = null;
		this.mtrac = null;
		this.mtqaz = null;
		this.mtqba = null;
		this.mtqbb = null;
		this.mtqbc = null;
		this.mtrae = null;
		this.mtraf = null;
	}

	/// <summary>
	/// Tests the arrays in the order mtqzv, mtrab, mtqzx, mtqzy, mtqzz, mtqzt, mtqzu, mtqzw, mtraa
	/// and stops at the first non-null one. For example, a set mtrab of 100 Vector3 values gives
	/// mtrao 100, mtraq 12 (the byte size of a Vector3) and mtqzr mtrab. When no array is set, all
	/// three fields keep their old values.
	/// </summary>
	internal void mtraw()
	{
		if (this.mtqzv != null)
		{
			this.mtrao = this.mtqzv.Length;
			this.mtraq = 12;
			this.mtqzr = qmcfl.mtqzv;
		}
		else if (this.mtrab != null)
		{
			this.mtrao = this.mtrab.Length;
			this.mtraq = 12;
			this.mtqzr = qmcfl.mtrab;
		}
		else if (this.mtqzx != null)
		{
			this.mtrao = this.mtqzx.Length;
			this.mtraq = 16;
			this.mtqzr = qmcfl.mtqzx;
		}
		else if (this.mtqzy != null)
		{
			this.mtrao = this.mtqzy.Length;
			this.mtraq = 28;
			this.mtqzr = qmcfl.mtqzy;
		}
		else if (this.mtqzz != null)
		{
			this.mtrao = this.mtqzz.Length;
			this.mtraq = 28;
			this.mtqzr = qmcfl.mtqzz;
		}
		else if (this.mtqzt != null)
		{
			this.mtrao = this.mtqzt.Length;
			this.mtraq = 24;
			this.mtqzr = qmcfl.mtqzt;
		}
		else if (this.mtqzu != null)
		{
			this.mtrao = this.mtqzu.Length;
			this.mtraq = 36;
			this.mtqzr = qmcfl.mtqzu;
		}
		else if (this.mtqzw != null)
		{
			this.mtrao = this.mtqzw.Length;
			this.mtraq = 12;
			this.mtqzr = qmcfl.mtqzw;
		}
		else if (this.mtraa != null)
		{
			this.mtrao = this.mtraa.Length;
			this.mtraq = 16;
			this.mtqzr = qmcfl.mtraa;
		}
	}

	/// <summary>
	/// mtrab, mtrae, mtqzs, mtras and mtqag are taken by reference, so the copy and the source
	/// share them, while every other array goes through jjkli.mtrdr. The copy is not added to the
	/// owner's mtrec list.
	/// </summary>
	protected jjklc(jjklc source)
	{
		this.mtrab = source.mtrab;
		this.mtrag = source.mtrag;
		this.mtrae = source.mtrae;
		this.mtqal = source.mtqal;
		this.mtqzs = source.mtqzs;
		this.mtrap = source.mtrap;
		base.mttrm = true;
		this.mtrar = source.mtrar;
		this.mtras = source.mtras;
		this.mtqaa = source.mtqaa;
		this.mtran = source.mtran;
		this.mtqag = source.mtqag;
		this.mtqah = source.mtqah;
		this.mtqzt = jjkli.mtrdr<jjkjh>(source.mtqzt);
		this.mtqzu = jjkli.mtrdr<jjkji>(source.mtqzu);
		this.mtqzv = jjkli.mtrdr<jjkje>(source.mtqzv);
		this.mtqzw = jjkli.mtrdr<jjkjf>(source.mtqzw);
		this.mtqzx = jjkli.mtrdr<jjksi>(source.mtqzx);
		this.mtqzy = jjkli.mtrdr<jjkjc>(source.mtqzy);
		this.mtqzz = jjkli.mtrdr<jjkjd>(source.mtqzz);
		this.mtraa = jjkli.mtrdr<jjksj>(source.mtraa);
		this.mtraf = jjkli.mtrdr<uint>(source.mtraf);
		this.mtrac = jjkli.mtrdr<PointFloat>(source.mtrac);
		this.mtqaz = jjkli.mtrdr<Vector2>(source.mtqaz);
		this.mtqba = jjkli.mtrdr<Vector3>(source.mtqba);
		this.mtqbb = jjkli.mtrdr<Vector3>(source.mtqbb);
		this.mtqbc = jjkli.mtrdr<int>(source.mtqbc);
		this.mtrao = source.mtrao;
		this.mtraq = source.mtraq;
		this.mtqzr = source.mtqzr;
		this.mtqai = source.mtqai;
		// Clears the mtrax cache now that the array fields have been assigned.
		this.muect();
		// The copy holds the same slot index as the source, and its own mttsw will later release
		// that slot through mttkn, so it reports the index to the owner here.
		if (0 <= this.mtqah)
		{
			this.mtqai.mtqhx(this.mtqah, 1);
		}
		// The copy shares mtqag, and its own mttsw disposes it, so the native reference count is
		// raised once to match that extra release.
		if (this.mtqag != null && this.mtqag.mtsaw)
		{
			System.Runtime.InteropServices.Marshal.AddRef(this.mtqag.mtqro.NativePointer);
		}
	}

	/// <summary>
	/// Virtual so that subclasses such as jjkld return a copy of their own type.
	/// </summary>
	internal virtual jjklc mtrdr()
	{
		return new jjklc(this);
	}

	/// <summary>
	/// Returns the first set array in the order mtqzt, mtqzu, mtqzv, mtqzw, mtqzx, mtqzy, mtrab,
	/// mtqzz, mtraa. A non-null result is cached; a null result is not, so a later read checks the
	/// fields again.
	/// </summary>
	internal object mtrax
	{
		get
		{
			if (this.cachedArray == null)
			{
				if (this.mtqzt != null)
				{
					this.cachedArray = mtqzt;
				}
				else if (mtqzu != null)
				{
					this.cachedArray = mtqzu;
				}
				else if (mtqzv != null)
				{
					this.cachedArray = mtqzv;
				}
				else if (mtqzw != null)
				{
					this.cachedArray = mtqzw;
				}
				else if (mtqzx != null)
				{
					this.cachedArray = mtqzx;
				}
				else if (mtqzy != null)
				{
					this.cachedArray = mtqzy;
				}
				else if (mtrab != null)
				{
					this.cachedArray = mtrab;
				}
				else if (mtqzz != null)
				{
					this.cachedArray = mtqzz;
				}
				else if (this.mtraa != null)
				{
					this.cachedArray = mtraa;
				}
				else
				{
					this.cachedArray = null;
				}
			}
			return this.cachedArray;
		}
	}

	/// <summary>
	/// Uses the same order as mtrax but without caching, and throws ArgumentException when no array
	/// is set; in that case mtraz returns null and mtrbb returns 0.
	/// </summary>
	internal Type mtray
	{
		get
		{
			if (this.mtqzt != null)
			{
				return this.mtqzt.GetType();
			}
			if (this.mtqzu != null)
			{
				return this.mtqzu.GetType();
			}
			if (this.mtqzv != null)
			{
				return this.mtqzv.GetType();
			}
			if (this.mtqzw != null)
			{
				return this.mtqzw.GetType();
			}
			if (this.mtqzx != null)
			{
				return this.mtqzx.GetType();
			}
			if (this.mtqzy != null)
			{
				return this.mtqzy.GetType();
			}
			if (this.mtrab != null)
			{
				return this.mtrab.GetType();
			}
			if (this.mtqzz != null)
			{
				return this.mtqzz.GetType();
			}
			if (this.mtraa != null)
			{
				return this.mtraa.GetType();
			}
			throw new ArgumentException(jjkxj.mudtt(6177));
		}
	}

	internal object mtraz
	{
		get
		{
			if (this.mtqzt != null)
			{
				return this.mtqzt;
			}
			if (this.mtqzu != null)
			{
				return this.mtqzu;
			}
			if (this.mtqzv != null)
			{
				return this.mtqzv;
			}
			if (this.mtqzw != null)
			{
				return this.mtqzw;
			}
			if (this.mtqzx != null)
			{
				return this.mtqzx;
			}
			if (this.mtqzy != null)
			{
				return this.mtqzy;
			}
			if (this.mtrab != null)
			{
				return this.mtrab;
			}
			if (this.mtqzz != null)
			{
				return this.mtqzz;
			}
			if (this.mtraa != null)
			{
				return this.mtraa;
			}
			return null;
		}
	}

	/// <summary>
	/// Arrays implement IList, so callers can index and count any element type through this one
	/// view.
	/// </summary>
	internal IList mtrba
	{
		get
		{
			if (this.mtqzt != null)
			{
				return this.mtqzt;
			}
			if (this.mtqzu != null)
			{
				return this.mtqzu;
			}
			if (this.mtqzv != null)
			{
				return this.mtqzv;
			}
			if (this.mtqzw != null)
			{
				return this.mtqzw;
			}
			if (this.mtqzx != null)
			{
				return this.mtqzx;
			}
			if (this.mtqzy != null)
			{
				return this.mtqzy;
			}
			if (this.mtrab != null)
			{
				return this.mtrab;
			}
			if (this.mtqzz != null)
			{
				return this.mtqzz;
			}
			if (this.mtraa != null)
			{
				return this.mtraa;
			}
			return null;
		}
	}

	internal int mtrbb
	{
		get
		{
			if (this.mtqzt != null)
			{
				return this.mtqzt.Length;
			}
			if (this.mtqzu != null)
			{
				return this.mtqzu.Length;
			}
			if (this.mtqzv != null)
			{
				return this.mtqzv.Length;
			}
			if (this.mtqzw != null)
			{
				return this.mtqzw.Length;
			}
			if (this.mtqzx != null)
			{
				return this.mtqzx.Length;
			}
			if (this.mtqzy != null)
			{
				return this.mtqzy.Length;
			}
			if (this.mtrab != null)
			{
				return this.mtrab.Length;
			}
			if (this.mtqzz != null)
			{
				return this.mtqzz.Length;
			}
			if (this.mtraa != null)
			{
				return this.mtraa.Length;
			}
			return 0;
		}
	}

	/// <summary>
	/// True when mtqaz or mtqbb has at least one element; a null array and an empty array both
	/// count as absent.
	/// </summary>
	internal bool mtrbc
	{
		get
		{
			return (this.mtqaz != null && 0 < this.mtqaz.Length) || (this.mtqbb != null && 0 < this.mtqbb.Length);
		}
	}

	internal bool mtrbd
	{
		get
		{
			return this.mtqbc != null && 0 < this.mtqbc.Length;
		}
	}

	/// <summary>
	/// Call this after any array field is replaced; otherwise mtrax keeps returning the array it
	/// cached before.
	/// </summary>
	public override void muect()
	{
		base.muect();
		this.cachedArray = null;
	}

	/// <summary>
	/// With disposing true, the list node is removed under a lock on its list, the GPU objects are
	/// passed to RenderingEngineBase.mttqz or disposed, and mttsw releases the slot and mtqag. The
	/// field clearing after that block runs in both cases.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			// The node is held weakly, so it is checked for being alive and non-null before the
			// cast.
			if (this.mtqzq != null && this.mtqzq.IsAlive && this.mtqzq.Target != null)
			{
				LinkedListNode<WeakReference> node = this.mtqzq.Target as LinkedListNode<WeakReference>;
				lock (node.List)
				{
					node.List.Remove(node);
				}
				this.mtqzq.Target = null;
			}
			if (this.mtqxs != null)
			{
				RenderingEngineBase.mttqz<jjkla>(ref this.mtqxs);
			}
			if (this.mtrai != null)
			{
				RenderingEngineBase.mttqz<Buffer>(ref this.mtrai);
			}
			if (this.mtraj != null)
			{
				RenderingEngineBase.mttqz<Buffer>(ref this.mtraj);
			}
			if (this.mtrak != null)
			{
				RenderingEngineBase.mttqz<Buffer>(ref this.mtrak);
			}
			if (this.mtral != null)
			{
				RenderingEngineBase.mttqz<Buffer>(ref this.mtral);
			}
			if (this.mtram != null)
			{
				RenderingEngineBase.mttqz<Buffer>(ref this.mtram);
			}
			if (this.mtrat != null)
			{
				mtrat.Dispose();
				this.mtrat = null;
			}
			mttsw();
		}
		this.cachedArray = null;
		this.mtqzq = null;
		this.mtqxs = null;
		this.mtrat = null;
		this.mtqag = null;
		this.mtrai = null;
		this.mtraj = null;
		this.mtrak = null;
		this.mtral = null;
		this.mtram = null;
		this.mtqzs = null;
		this.mtqai = null;
		base.Dispose(disposing);
	}

	/// <summary>
	/// mtqah is set to -1 before mttkn is called, and mtqai is cleared afterwards, so a second call
	/// releases nothing; mtqag is disposed and dropped in the same way.
	/// </summary>
	public override void mttsw()
	{
		base.mttsw();
		if (this.mtqai != null)
		{
			if (0 <= this.mtqah)
			{
				int index = this.mtqah;
				this.mtqah = -1;
				this.mtqai.mttkn(index);
			}
			this.mtqai = null;
		}
		if (this.mtqag != null)
		{
			this.mtqag.Dispose();
			this.mtqag = null;
		}
	}
}

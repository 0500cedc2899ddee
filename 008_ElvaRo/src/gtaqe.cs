/*
 * Holds element data in one of six alternative arrays: the inherited apflt plus five typed arrays
 * whose elements carry a Pos. The arrays are checked in a fixed priority order, apflt first and
 * apfma last. If several are set, wkabr and nuofp use only the first one. Cloning through nuofn
 * shares the arrays by reference and sets wscag on the copy. nuofq hands the instance to the
 * engine through ceiee.
 */
using ElvaRo.RenderingDefinitions;
using SharpDX;
using System;

internal class gtaqe : gtaqd
{
	[NonSerialized]
	internal gtanc[] apflw;

	[NonSerialized]
	internal gtand[] apflx;

	[NonSerialized]
	internal gtane[] apfly;

	[NonSerialized]
	internal gtanf[] apflz;

	[NonSerialized]
	internal gtang[] apfma;

	[NonSerialized]
	internal gtasd apfmb;

	[NonSerialized]
	internal int apfmc;

	[NonSerialized]
	internal bool apfmd;

	[NonSerialized]
	internal bool apfme;

	[NonSerialized]
	internal System.Collections.Generic.List<int> apfmf;

	/// <summary>
	/// True when apflx, apflw or apflt is set; apfly, apflz or apfma alone leave it false.
	/// </summary>
	internal bool wkabq => apflx != null || apflw != null || apflt != null;

	internal override bool wkabs => true;

	/// <summary>
	/// Returns the X of element 0 of the first non-null array, so that array must have at least one
	/// element; float.MinValue when none is set.
	/// </summary>
	internal float wkabr
	{
		get
		{
			if (apflt != null)
			{
				return apflt[0].X;
			}
			if (apflw != null)
			{
				return apflw[0].Pos.X;
			}
			if (apflx != null)
			{
				return apflx[0].Pos.X;
			}
			if (apfly != null)
			{
				return apfly[0].Pos.X;
			}
			if (apflz != null)
			{
				return apflz[0].Pos.X;
			}
			if (apfma != null)
			{
				return apfma[0].Pos.X;
			}
			return float.MinValue;
		}
	}

	public gtaqe(gtaqm engine)
		: base(engine)
	{
		apfmf = new System.Collections.Generic.List<int>();
	}

	/// <summary>
	/// Chaining to the public constructor gives the clone its own empty apfmf list, while the
	/// arrays are shared with source by reference; nsotu runs last, after every copied field is in
	/// place.
	/// </summary>
	protected gtaqe(gtaqe source)
		: this(source.apfki)
	{
		apflt = source.apflt;
		apflw = source.apflw;
		apflx = source.apflx;
		apfly = source.apfly;
		apflz = source.apflz;
		apfma = source.apfma;
		apfjw = source.apfjw;
		apfjx = source.apfjx;
		apfmb = source.apfmb;
		apfls = source.apfls;
		apflq = source.apflq;
		wscag = true;
		apflr = source.apflr;
		apflo = source.apflo;
		apflp = source.apflp;
		apfki = source.apfki;
		nsotu();
	}

	internal override void nuofq()
	{
		if (apfki != null)
		{
			apfki.ceiee(this);
		}
	}

	public override gtanv nuofn()
	{
		return new gtaqe(this);
	}

	internal override void nuofo()
	{
		apflt = null;
		apflw = null;
		apflx = null;
		apfly = null;
		apflz = null;
		apfma = null;
	}

	/// <summary>
	/// apflo gets the chosen array's length and apflp a constant fixed per element type; with no
	/// array set, both keep their previous values.
	/// </summary>
	internal override void nuofp()
	{
		if (apflt != null)
		{
			apflo = apflt.Length;
			apflp = 12;
		}
		else if (apflw != null)
		{
			apflo = apflw.Length;
			apflp = 16;
		}
		else if (apflx != null)
		{
			apflo = apflx.Length;
			apflp = 16;
		}
		else if (apfly != null)
		{
			apflo = apfly.Length;
			apflp = 16;
		}
		else if (apflz != null)
		{
			apflo = apflz.Length;
			apflp = 20;
		}
		else if (apfma != null)
		{
			apflo = apfma.Length;
			apflp = 20;
		}
	}
}

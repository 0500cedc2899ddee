/*
 * Keeps the same kind of wrapping range as jjkle, but over a jjkoc[] array and without count or
 * mode. mtrbz stores the range, and mtrcj sets mtrcg to the range's length.
 */
using ElvaRo.RenderingEngine;

internal class jjklf : jjksk
{
	internal jjkla mtqxs;

	internal jjkoc[] mtrcb;

	internal int mtrcc;

	internal int mtrcd;

	internal int mtrce;

	internal int mtrcf;

	internal int mtrcg;

	internal int mtrch;

	internal bool mtrbx = true;

	internal bool mtrby;

	internal int mtrci;

	internal jjklj mtqai;

	public jjklf(jjklj owner, jjkoc[] points, int startIndex, int endIndex)
	{
		this.mtqai = owner;
		this.mtrbz(points, startIndex, endIndex, true);
	}

	public void mtrbz(jjkoc[] points, int startIndex, int endIndex, bool reset)
	{
		this.mtrby = reset;
		if (this.mtrby)
		{
			this.mtrcd = startIndex;
		}
		// Unlike jjkle, a reset alone also marks the range as changed.
		this.mtrbx = this.mtrcb != points || this.mtrce != startIndex || this.mtrcf != endIndex || this.mtrby;
		this.mtrcb = points;
		this.mtrce = startIndex;
		this.mtrcf = endIndex;
		this.mtrcc = this.mtrcb.Length;
		this.mtrcj();
	}

	/// <summary>
	/// Wrapping example: 6 points with start 4 and end 1 give 6 - 4 + 1 + 1 = 4 points (4, 5, 0,
	/// 1).
	/// </summary>
	internal void mtrcj()
	{
		if (this.mtrce <= this.mtrcf)
		{
			this.mtrcg = this.mtrcf - this.mtrce + 1;
			return;
		}
		this.mtrcg = this.mtrcc - this.mtrce + this.mtrcf + 1;
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && this.mtqxs != null)
		{
			RenderingEngineBase.mttqz<jjkla>(ref this.mtqxs);
		}
		this.mtqxs = null;
		this.mtrcb = null;
		this.mtqai = null;
		base.Dispose(disposing);
	}
}

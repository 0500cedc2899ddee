/*
 * Describes a range of rows in a float[][] that is treated as a ring, so the start and end indices
 * may wrap past the end of the data. mtrbz stores the range and sets mtrbx when the data array,
 * range or count differs from the previous call. mtrca turns the range into a row count in mtrbs.
 * Dispose passes the jjkla to RenderingEngineBase.mttqz.
 */
using ElvaRo.RenderingEngine;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using System;
using Buffer = SharpDX.Direct3D11.Buffer;
using SRV = SharpDX.Direct3D11.ShaderResourceView;

internal class jjkle : jjksk
{
	internal jjkla mtqxs;

	internal int mtrbn;

	internal int mtrbo;

	internal int mtrbp;

	internal int mtrbq;

	internal int mtrbr;

	internal int mtrbs;

	internal float[][] mtrbt;

	internal int mtrbu;

	internal int mtrbv;

	internal int mtrbw;

	internal bool mtrbx;

	internal bool mtrby;

	internal jjklj mtqai;

	public jjkle(jjklj owner, float[][] data, int startIndex, int endIndex, int count, int mode)
	{
		this.mtqai = owner;
		this.mtrbz(data, startIndex, endIndex, count, mode, true);
	}

	public void mtrbz(float[][] data, int startIndex, int endIndex, int count, int mode, bool reset)
	{
		this.mtrby = reset;
		this.mtrbw = mode;
		if (this.mtrby)
		{
			// Only a reset moves mtrbp to the new start.
			this.mtrbp = startIndex;
		}
		// The comparison runs before the fields are overwritten; on the first call mtrbt is null,
		// so mtrbx is true.
		this.mtrbx = this.mtrbt != data || this.mtrbq != startIndex || this.mtrbr != endIndex || !(this.mtrbu == count);
		this.mtrbt = data;
		// GetLength(0) of a jagged array is its number of rows, which mtrca uses as the ring size.
		this.mtrbv = this.mtrbt.GetLength(0);
		this.mtrbq = startIndex;
		this.mtrbr = endIndex;
		this.mtrca();
		this.mtrbu = count;
	}

	/// <summary>
	/// Counts rows from mtrbq to mtrbr inclusive, with wrapping. With 10 rows, start 8 and end 2
	/// give 2 + 2 + 1 = 5 rows (8, 9, 0, 1, 2); a start equal to the end gives 1.
	/// </summary>
	internal void mtrca()
	{
		if (this.mtrbq <= this.mtrbr)
		{
			this.mtrbs = this.mtrbr - this.mtrbq + 1;
			return;
		}
		int tail = this.mtrbv - this.mtrbq;
		this.mtrbs = tail + this.mtrbr + 1;
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && this.mtqxs != null)
		{
			RenderingEngineBase.mttqz<jjkla>(ref this.mtqxs);
		}
		this.mtqxs = null;
		this.mtrbt = null;
		this.mtqai = null;
		base.Dispose(disposing);
	}
}

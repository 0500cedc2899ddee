/*
 * Describes a window of rows in a jagged float array, from apfnq to apfnr inclusive, that may wrap
 * past the last row. Its row count is in apfns, and apfnx records whether the array, indices or
 * value count changed since the previous wdfdj call.
 */
using SharpDX;
using SharpDX.Direct3D11;
using ElvaRo.RenderingEngine;

internal class gtaqh : gtanv
{
	internal gtaqb apfln;

	internal int apfnn;

	internal int apfno;

	internal int apfnp;

	internal int apfnq;

	internal int apfnr;

	internal int apfns;

	internal float[][] apfnt;

	internal int apfnu;

	internal int apfnv;

	internal int apfnw;

	internal bool apfnx;

	internal bool apfny;

	internal gtaqm apfki;

	public gtaqh(gtaqm engine, float[][] values, int startIndex, int endIndex, int valueCount, int stride)
	{
		apfki = engine;
		wdfdj(values, startIndex, endIndex, valueCount, stride, true);
	}

	public void wdfdj(float[][] values, int startIndex, int endIndex, int valueCount, int stride, bool reset)
	{
		apfny = reset;
		apfnw = stride;
		if (apfny)
		{
			apfnp = startIndex;
		}
		// Evaluated before the fields below are overwritten, so it compares the new arguments
		// against the previous call's values.
		apfnx = apfnt != values || apfnq != startIndex || apfnr != endIndex || apfnu != valueCount;
		apfnt = values;
		apfnv = apfnt.GetLength(0);
		apfnq = startIndex;
		apfnr = endIndex;
		wdfdk();
		apfnu = valueCount;
	}

	/// <summary>
	/// Counts rows inclusively and wraps around apfnv rows when start is past end; e.g. 10 rows,
	/// start 8, end 2 gives 10-8+2+1 = 5 (rows 8, 9, 0, 1, 2).
	/// </summary>
	internal void wdfdk()
	{
		if (apfnq <= apfnr)
		{
			apfns = apfnr - apfnq + 1;
		}
		else
		{
			int num = apfnv - apfnq;
			apfns = num + apfnr + 1;
		}
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && apfln != null)
		{
			RenderingEngineBase.hnqcv(ref apfln);
		}
		apfln = null;
		apfnt = null;
		apfki = null;
		base.Dispose(disposing);
	}
}

/*
 * Tracks a start/end window into a gtatf array that may wrap around its end, keeping the inclusive
 * count in apfoe and a change flag in apfnx.
 */
using SharpDX;
using SharpDX.Direct3D11;
using ElvaRo.RenderingEngine;

internal class gtaqi : gtanv
{
	internal gtaqb apfln;

	internal bool apfnx = true;

	internal gtatf[] apfnz;

	internal int apfoa;

	internal int apfob;

	internal int apfoc;

	internal int apfod;

	internal int apfoe;

	internal int apfof;

	internal bool apfny;

	internal int apfog;

	internal gtaqm apfki;

	public gtaqi(gtaqm engine, gtatf[] points, int startIndex, int endIndex)
	{
		apfki = engine;
		mwurd(points, startIndex, endIndex, true);
	}

	public void mwurd(gtatf[] points, int startIndex, int endIndex, bool reset)
	{
		apfny = reset;
		if (apfny)
		{
			apfob = startIndex;
		}
		// Set when the array instance or either index differs from the last call, or when reset is
		// requested; evaluated before the fields are replaced.
		apfnx = apfnz != points || apfoc != startIndex || apfod != endIndex || apfny;
		apfnz = points;
		apfoc = startIndex;
		apfod = endIndex;
		apfoa = apfnz.Length;
		mwure();
	}

	internal void mwure()
	{
		if (apfoc <= apfod)
		{
			apfoe = apfod - apfoc + 1;
		}
		else
		{
			// Wrapped case: with length 6, start 4 and end 1 this gives 6-4+1+1 = 4 elements (4,
			// 5, 0, 1).
			apfoe = apfoa - apfoc + apfod + 1;
		}
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && apfln != null)
		{
			RenderingEngineBase.hnqcv(ref apfln);
		}
		apfln = null;
		apfnz = null;
		apfki = null;
		base.Dispose(disposing);
	}
}

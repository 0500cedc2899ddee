/*
 * Adds an index array to gtaqf with a change flag. Assigning cmgmq or resizing through dwlid sets
 * the flag, and dwlic clears it. A clone shares the source's array by reference but starts
 * flagged, and apfnk is disposed with the instance.
 */
using System;
using ElvaRo.RenderingEngine;
using SharpDX;
using SharpDX.Direct3D11;

internal class gtaqg : gtaqf
{
	internal SharpDX.Direct3D11.Buffer apfnk;

	private int[] indices = new int[0];

	private bool indicesChanged;

	public gtaqg(gtaqm engine)
		: base(engine)
	{
		apfnk = null;
	}

	private gtaqg(gtaqg source)
		: base(source)
	{
		indices = source.indices;
		indicesChanged = true;
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && apfnk != null)
		{
			apfnk.Dispose();
		}
		apfnk = null;
		base.Dispose(disposing);
	}

	public override gtanv nuofn()
	{
		return new gtaqg(this);
	}

	internal int[] cmgmq
	{
		get
		{
			return indices;
		}
		set
		{
			indices = value;
			indicesChanged = true;
		}
	}

	internal bool cmgmr => indicesChanged;

	internal void dwlic()
	{
		indicesChanged = false;
	}

	internal void dwlid(int size)
	{
		System.Array.Resize(ref indices, size);
		indicesChanged = true;
	}
}

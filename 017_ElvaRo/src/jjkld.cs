/*
 * Adds to jjklc an index array with a change flag and a Buffer mtrbg. Setting mtrbl or resizing
 * with mtrbk marks the indices as changed, and mtrbj clears the mark. A copy shares the source's
 * index array, starts out marked, and begins with a null mtrbg.
 */
using System;
using Buffer = SharpDX.Direct3D11.Buffer;

internal class jjkld : jjklc
{
	internal Buffer mtrbg;

	private int[] indices = new int[0];

	private bool indicesChanged;

	public jjkld(jjklj owner)
		: base(owner)
	{
		this.mtrbg = null;
	}

	private jjkld(jjkld source)
		: base(source)
	{
		this.indices = source.indices;
		this.indicesChanged = true;
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && this.mtrbg != null)
		{
			this.mtrbg.Dispose();
		}
		this.mtrbg = null;
		base.Dispose(disposing);
	}

	internal override jjklc mtrdr()
	{
		return new jjkld(this);
	}

	internal int[] mtrbl
	{
		get
		{
			return this.indices;
		}
		set
		{
			this.indices = value;
			this.indicesChanged = true;
		}
	}

	internal bool mtrbm
	{
		get
		{
			return this.indicesChanged;
		}
	}

	internal void mtrbj()
	{
		this.indicesChanged = false;
	}

	/// <summary>
	/// Array.Resize keeps the existing elements up to size and fills any new ones with zero.
	/// </summary>
	internal void mtrbk(int size)
	{
		Array.Resize(ref this.indices, size);
		this.indicesChanged = true;
	}
}

/*
 * Holds Direct3D 11 buffers, shader resource views, a texture and a render target view for a
 * rendering engine. Dispose with disposing true disposes each one that is set, plus the inherited
 * mtuap, and then calls mttko. Every field is nulled whatever the value of disposing.
 */
using ElvaRo.RenderingEngine;
using SharpDX.Direct3D11;
using System;
using Buffer = SharpDX.Direct3D11.Buffer;

internal class jjklh : jjksz
{
	[System.NonSerialized]
	public Buffer mtrck;

	[System.NonSerialized]
	public Buffer mtrcm;

	/// <summary>
	/// VertexBufferBinding is a struct that is not IDisposable, so Dispose leaves it as it is.
	/// </summary>
	[System.NonSerialized]
	public VertexBufferBinding mtrcn;

	[System.NonSerialized]
	public ShaderResourceView mtrco;

	[System.NonSerialized]
	public Buffer mtrcp;

	[System.NonSerialized]
	public Buffer mtrcq;

	[System.NonSerialized]
	public ShaderResourceView mtrcr;

	[System.NonSerialized]
	public Texture2D mtrcs;

	[System.NonSerialized]
	public RenderTargetView mtrct;

	public jjklh(IRenderingEngine engine)
		: base(engine)
	{
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			if (this.mtrck != null)
			{
				this.mtrck.Dispose();
			}
			if (this.mtrcm != null)
			{
				this.mtrcm.Dispose();
			}
			if (this.mtrco != null)
			{
				this.mtrco.Dispose();
			}
			if (this.mtuap != null)
			{
				this.mtuap.Dispose();
			}
			if (this.mtrcr != null)
			{
				this.mtrcr.Dispose();
			}
			if (this.mtrcs != null)
			{
				this.mtrcs.Dispose();
			}
			if (this.mtrct != null)
			{
				this.mtrct.Dispose();
			}
			if (this.mtrcp != null)
			{
				this.mtrcp.Dispose();
			}
			if (this.mtrcq != null)
			{
				this.mtrcq.Dispose();
			}
			// mttko runs only after all buffers, views and the texture held here have been
			// disposed.
			this.mttko();
		}
		this.mtrck = null;
		this.mtrcm = null;
		this.mtrco = null;
		this.mtuap = null;
		this.mtrcr = null;
		this.mtrcs = null;
		this.mtrct = null;
		this.mtrcp = null;
		this.mtrcq = null;
		base.Dispose(disposing);
	}
}

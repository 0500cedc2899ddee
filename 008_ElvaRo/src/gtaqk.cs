/*
 * Extends gtaok with the Direct3D buffers, shader views, texture and render target it owns, and
 * frees them on dispose.
 */
using ElvaRo.RenderingEngine;
using SharpDX;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using System;

internal class gtaqk : gtaok
{
	[NonSerialized]
	public SharpDX.Direct3D11.Buffer rfyfh;

	[NonSerialized]
	public SharpDX.Direct3D11.Buffer rfyfi;

	[NonSerialized]
	public VertexBufferBinding rfyfj;

	[NonSerialized]
	public ShaderResourceView rfyfk;

	[NonSerialized]
	public SharpDX.Direct3D11.Buffer rfyfl;

	[NonSerialized]
	public SharpDX.Direct3D11.Buffer rfyfm;

	[NonSerialized]
	public ShaderResourceView rfyfn;

	[NonSerialized]
	public Texture2D rfyfo;

	[NonSerialized]
	public RenderTargetView rfyfp;

	public gtaqk(IRenderingEngine engine)
		: base(engine)
	{
	}

	/// <summary>
	/// The native resources, including the inherited rfyez, are disposed and evbts runs only when
	/// disposing, while the references are cleared on both paths. rfyfj is a binding struct and is
	/// not disposed here.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			if (rfyfh != null)
			{
				rfyfh.Dispose();
			}
			if (rfyfi != null)
			{
				rfyfi.Dispose();
			}
			if (rfyfk != null)
			{
				rfyfk.Dispose();
			}
			if (rfyez != null)
			{
				rfyez.Dispose();
			}
			if (rfyfn != null)
			{
				rfyfn.Dispose();
			}
			if (rfyfo != null)
			{
				rfyfo.Dispose();
			}
			if (rfyfp != null)
			{
				rfyfp.Dispose();
			}
			if (rfyfl != null)
			{
				rfyfl.Dispose();
			}
			if (rfyfm != null)
			{
				rfyfm.Dispose();
			}
			evbts();
		}
		rfyfh = null;
		rfyfi = null;
		rfyfk = null;
		rfyez = null;
		rfyfn = null;
		rfyfo = null;
		rfyfp = null;
		rfyfl = null;
		rfyfm = null;
		base.Dispose(disposing);
	}
}

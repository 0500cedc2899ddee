/*
 * Implements Direct3D 11 drawing, frame presentation and texture resolving for a rendering engine
 * that works through device fcwbx and immediate context fcwax. Draw calls fill a gtaqf (the reused
 * fcwit, a new one, or one the caller passes) with buffers, layout apflq and counts, then hand it
 * to xwzdk. The topology is cached in fcwjf, so the input assembler is only set when it changes.
 * xwzdu ends each frame: it presents, maps device failures to gtari codes and advances the frame
 * counters that drive text cleanup. Multisampled textures are resolved to single-sample copies
 * before any CPU readback copy is made.
 */
using System;
using System.Diagnostics;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using SharpDX;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using SharpDX.Mathematics.Interop;
using Buffer = SharpDX.Direct3D11.Buffer;
using Format = SharpDX.DXGI.Format;

internal partial class GTAQuantum2DXVisual : RenderingEngineBase, gtast
{
	/// <summary>
	/// Creates each constant buffer on first use and keeps it, then uploads the current values and
	/// binds them. The gtams buffer goes to pixel slot 11 and the fcwbv block goes to slot 4.
	/// </summary>
	private void setGlobalsBufferData(bool boolForceUpdate = false)
	{
		// The gtams buffer is only needed while some bit of fcwil is set, so it is not created
		// when the mask is zero.
		if (this.fcwil != 0 && this.fcwbq == null)
		{
			int sizeInBytes = Utilities.SizeOf<gtams>();
			// The size is passed to ceidm by reference first, and the buffer's byte width and
			// structure stride use whatever value ceidm leaves.
			this.ceidm(ref sizeInBytes);
			this.fcwbq = new Buffer(this.fcwbx, sizeInBytes, ResourceUsage.Default, BindFlags.ConstantBuffer, CpuAccessFlags.None, ResourceOptionFlags.None, sizeInBytes);
		}
		if (this.fcwbp == null)
		{
			int sizeInBytes2 = Utilities.SizeOf<gtamr>();
			this.ceidm(ref sizeInBytes2);
			this.fcwbp = new Buffer(this.fcwbx, sizeInBytes2, ResourceUsage.Default, BindFlags.ConstantBuffer, CpuAccessFlags.None, ResourceOptionFlags.None, sizeInBytes2);
		}
		if (this.fcwil != 0)
		{
			gtams data = default(gtams);
			// gafqc starts at negative infinity and gafqd at positive infinity in x, y and z, with
			// w at zero. ceidk then updates both by reference for each selected entry.
			data.gafqc = new SharpDX.Vector4(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity, 0f);
			data.gafqd = new SharpDX.Vector4(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity, 0f);
			for (int i = 0; i < this.fcwbw.Length; i++)
			{
				// Bit i of fcwil selects fcwbw[i]. For example, fcwil = 5 (binary 101) feeds
				// entries 0 and 2 to ceidk.
				if ((this.fcwil & 1 << i) != 0)
				{
					this.ceidk(this.fcwbw[i], ref data.gafqc, ref data.gafqd);
				}
			}
			// havlm in fcwbv records whether slot 11 holds a buffer, so it stays in step with the
			// binding on the other branch.
			this.fcwbv.havlm = 1;
			this.fcwax.UpdateSubresource(ref data, this.fcwbq);
			this.fcwax.PixelShader.SetConstantBuffer(11, this.fcwbq);
		}
		else
		{
			this.fcwbv.havlm = 0;
			// Slot 11 is unbound when the mask is zero, so a buffer from an earlier call is not
			// left attached.
			this.fcwax.PixelShader.SetConstantBuffer(11, null);
		}
		this.fcwbv.havkw = this.fcwht;
		if (this.fcwih)
		{
			// The byte channels of fcwim are scaled to the 0..1 range Direct3D expects. For
			// example, R = 128 becomes 128 / 255 ≈ 0.502.
			this.fcwbv.havkz = new RawColor4(this.fcwim.cwyhl.R / 255f, this.fcwim.cwyhl.G / 255f, this.fcwim.cwyhl.B / 255f, this.fcwim.cwyhl.A / 255f);
			this.fcwbv.havlb = new RawColor4(this.fcwim.cwyho.R / 255f, this.fcwim.cwyho.G / 255f, this.fcwim.cwyho.B / 255f, this.fcwim.cwyho.A / 255f);
			this.fcwbv.havla = new RawColor4(this.fcwim.cwyhm.R / 255f, this.fcwim.cwyhm.G / 255f, this.fcwim.cwyhm.B / 255f, this.fcwim.cwyhm.A / 255f);
		}
		else if (this.fcvxz == null)
		{
			// When fcwih is false and fcvxz is null, havla falls back to opaque black. Otherwise
			// its earlier value is kept.
			this.fcwbv.havla = new RawColor4(0f, 0f, 0f, 1f);
		}
		// Every fcwbv field is set before this upload, so the shaders see this call's values.
		this.fcwax.UpdateSubresource(ref this.fcwbv, this.fcwbp);
		this.fcwax.VertexShader.SetConstantBuffer(4, this.fcwbp);
		this.fcwax.PixelShader.SetConstantBuffer(4, this.fcwbp);
		// Geometry shader slot 4 is bound only while fcweo is non-null.
		if (this.fcweo != null)
		{
			this.fcwax.GeometryShader.SetConstantBuffer(4, this.fcwbp);
		}
	}

	/// <summary>
	/// Rebuilds the sampler on every call. When a sampler exists, ceifn copies settings into desc
	/// and the old object is released before the new one is created.
	/// </summary>
	private void setSamplingState(bool bEnhancedFiltering)
	{
		SamplerStateDescription desc = default(SamplerStateDescription);
		if (this.fcwbh != null)
		{
			this.ceifn(ref desc);
			RenderingEngineBase.hnqcv<SharpDX.Direct3D11.SamplerState>(ref this.fcwbh);
		}
		else
		{
			// With no earlier sampler, the description starts from point filtering.
			desc.Filter = Filter.MinMagMipPoint;
		}
		// Zero is not a defined Direct3D 11 address mode (Wrap is 1), so an unset address field
		// becomes Clamp.
		if (desc.AddressU == 0)
		{
			desc.AddressU = TextureAddressMode.Clamp;
		}
		if (desc.AddressV == 0)
		{
			desc.AddressV = TextureAddressMode.Clamp;
		}
		if (desc.AddressW == 0)
		{
			desc.AddressW = TextureAddressMode.Clamp;
		}
		if (bEnhancedFiltering)
		{
			// Anisotropic filtering replaces any filter copied from the earlier sampler.
			desc.Filter = Filter.Anisotropic;
		}
		this.fcwbh = new SharpDX.Direct3D11.SamplerState(this.fcwbx, desc);
	}

	/// <summary>
	/// Draws one vertex and index buffer pair through the shared gtaqf fcwit and returns false
	/// without drawing when either buffer is missing or disposed.
	/// </summary>
	public override bool xwzdn(object Vertices, object Indices, int eVertexPrimitiveType, int VertexFormat)
	{
		Buffer bufferFromHandle = Vertices as Buffer;
		Buffer bufferFromHandle2 = Indices as Buffer;
		if (Vertices is gtaqb)
		{
			bufferFromHandle = (Vertices as gtaqb).ieipy;
		}
		else if (Vertices is Buffer)
		{
			bufferFromHandle = Vertices as Buffer;
		}
		if (bufferFromHandle != null && bufferFromHandle2 != null && !bufferFromHandle.IsDisposed && !bufferFromHandle2.IsDisposed)
		{
			// fcwit is built once with apfnj set and reused by later calls.
			if (this.fcwit == null)
			{
				this.fcwit = new gtaqf(this);
				this.fcwit.apfnj = true;
			}
			this.fcwit.apfln = (gtaqb)bufferFromHandle;
			this.fcwit.apfna = bufferFromHandle2;
			this.fcwit.apflp = VertexFormat;
			// The integer is cast straight to PrimitiveTopology, and fcwjf caches it so an
			// unchanged topology is not set again.
			if ((int)this.fcwjf != eVertexPrimitiveType)
			{
				this.fcwax.InputAssembler.PrimitiveTopology = (PrimitiveTopology)eVertexPrimitiveType;
				this.fcwjf = (PrimitiveTopology)eVertexPrimitiveType;
			}
			// VertexFormat is also stored as apflp, the byte stride. Strides 24, 36, 12 and 28
			// pick a layout, and any other value keeps fcwit's previous apflq.
			if (VertexFormat == 24)
			{
				this.fcwit.apflq = this.fcwgm;
			}
			else if (VertexFormat == 36)
			{
				this.fcwit.apflq = this.fcwgx;
			}
			else if (VertexFormat == 12)
			{
				this.fcwit.apflq = this.fcwgp;
			}
			else if (VertexFormat == 28)
			{
				this.fcwit.apflq = this.fcwgt;
			}
			// The index count assumes 4-byte indices. For example, a 1200-byte index buffer gives
			// 300 indices.
			this.fcwit.apfnf = this.fcwit.apfna.Description.SizeInBytes / 4;
			this.fcwit.apflo = 0;
			this.xwzdk(this.fcwit);
			// Clearing the buffer references after the draw keeps fcwit from holding them between
			// calls.
			this.fcwit.apfln = null;
			this.fcwit.apfna = null;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Draws a gtaqf that already holds both buffers, choosing its layout from apfmj. Kinds not
	/// listed in the switch keep their current apflq.
	/// </summary>
	public override bool xwzdo(gtanv HandlePrimitives)
	{
		gtaqf pQuantumListCleanUp = HandlePrimitives as gtaqf;
		if (pQuantumListCleanUp != null && pQuantumListCleanUp.apfln != null && pQuantumListCleanUp.apfna != null)
		{
			switch (pQuantumListCleanUp.apfmj)
			{
			case gtaqf.okowx.yffdm:
				pQuantumListCleanUp.apflq = this.fcwgm;
				break;
			case gtaqf.okowx.yffdn:
				pQuantumListCleanUp.apflq = this.fcwgx;
				break;
			case gtaqf.okowx.yffdo:
				pQuantumListCleanUp.apflq = this.fcwgp;
				break;
			case gtaqf.okowx.yffdp:
				pQuantumListCleanUp.apflq = this.fcwgo;
				break;
			case gtaqf.okowx.yffdq:
				pQuantumListCleanUp.apflq = this.fcwgl;
				break;
			case gtaqf.okowx.yffdr:
				pQuantumListCleanUp.apflq = this.fcwgt;
				break;
			case gtaqf.okowx.yffds:
				pQuantumListCleanUp.apflq = this.fcwgu;
				break;
			case gtaqf.okowx.yffdt:
				pQuantumListCleanUp.apflq = this.fcwgv;
				break;
			case gtaqf.okowx.yffdu:
				pQuantumListCleanUp.apflq = this.fcwgy;
				break;
			}
			pQuantumListCleanUp.apfnf = pQuantumListCleanUp.apfna.Description.SizeInBytes / 4;
			// The vertex count is the vertex buffer's byte size divided by the stride apflp. For
			// example, 3600 bytes / 36 = 100 vertices.
			pQuantumListCleanUp.apflo = pQuantumListCleanUp.apfln.ieipz.SizeInBytes / pQuantumListCleanUp.apflp;
			this.xwzdk(pQuantumListCleanUp);
			return true;
		}
		return false;
	}

	public override bool xwzdp(object Vertices, gtanv HandlePrimitives, int VertexFormat)
	{
		gtaqf pQuantumListCleanUp = HandlePrimitives as gtaqf;
		if (pQuantumListCleanUp != null)
		{
			// ceieh prepares the gtaqf with false as its flag before xwzdk draws it.
			this.ceieh(pQuantumListCleanUp, false);
			this.xwzdk(pQuantumListCleanUp);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Draws a non-indexed triangle list from one vertex buffer through a temporary gtaqf, which is
	/// passed to gtaql.dhdbh afterwards.
	/// </summary>
	public override bool xwzdq(object Vertices, gtary eRenderType)
	{
		Buffer vertexBuffer = Vertices as Buffer;
		if (vertexBuffer != null && !vertexBuffer.IsDisposed)
		{
			gtaqf pQuantumListCleanUp = new gtaqf(this);
			pQuantumListCleanUp.apfln = (gtaqb)vertexBuffer;
			int vertexStride = 0;
			// epdqx vertices use a 36-byte stride, and every other render type uses 28 bytes.
			if (eRenderType == gtary.epdqx)
			{
				vertexStride = 36;
			}
			else
			{
				vertexStride = 28;
			}
			pQuantumListCleanUp.apflp = vertexStride;
			if (this.fcwjf != PrimitiveTopology.TriangleList)
			{
				this.fcwax.InputAssembler.PrimitiveTopology = PrimitiveTopology.TriangleList;
				this.fcwjf = PrimitiveTopology.TriangleList;
			}
			// apflq on the new gtaqf is only assigned when fcwjg differs from fcwgm. When they
			// match, it stays at its default.
			if (this.fcwjg != this.fcwgm)
			{
				pQuantumListCleanUp.apflq = this.fcwgm;
				this.fcwjg = this.fcwgm;
			}
			// For example, a 2800-byte buffer with a 28-byte stride gives 100 vertices.
			pQuantumListCleanUp.apflo = pQuantumListCleanUp.apfln.ieipz.SizeInBytes / vertexStride;
			this.xwzdk(pQuantumListCleanUp);
			pQuantumListCleanUp.apfln = null;
			gtaql.dhdbh(pQuantumListCleanUp);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Switches anti-aliasing on or off. It acts only when the request differs from the current
	/// state, or when the state is still 0.
	/// </summary>
	public override void xwzdr(bool bSetState)
	{
		bool @bool = this.m_AntiAliasState == RenderingEngineBase.pogra.msdtr;
		if (bSetState != @bool || (int)this.m_AntiAliasState == 0)
		{
			// fcwcx is raised whenever the rasterizer description changes.
			this.fcwcx = true;
			this.m_AntiAliasState = (RenderingEngineBase.pogra)(bSetState ? 1 : 2);
			// Anti-aliased lines and multisampling exclude each other through fcwas. For example,
			// with factor 4, fcwas true and bSetState true, multisampling is on and line
			// anti-aliasing is off.
			this.fcwbn.IsAntialiasedLineEnabled = bSetState && !this.fcwas;
			this.fcwbn.IsMultisampleEnabled = (this.m_uiAntiAliasFactor > 1u && bSetState && this.fcwas);
		}
	}

	public override void xwzds()
	{
	}

	public override void xwzdt()
	{
	}

	/// <summary>
	/// Finishes a frame: copies the aux or save surface, presents or flushes, checks for device
	/// removal, then advances the counters.
	/// </summary>
	public override gtari xwzdu(bool bDestroyDevice, bool forceSwapping = false)
	{
		if (!this.m_bIsWPFControl)
		{
			if (this.m_bUseAuxSurface)
			{
				// The source comes first in SharpDX's CopySubresourceRegion, so this copies fcwaz
				// into fcway.
				this.fcwax.CopySubresourceRegion(this.fcwaz.Resource, 0, null, this.fcway.Resource, 0);
			}
			else if (this.m_bUseSaveSurface)
			{
				this.fcwax.CopySubresourceRegion(this.fcwba.Resource, 0, null, this.fcway.Resource, 0);
			}
		}
		Result result = new Result(0);
		try
		{
			// Presents only on a normal frame that is not headless. VSync uses sync interval 1,
			// and 0 presents immediately.
			if (!bDestroyDevice && !forceSwapping && !this.m_bHeadless)
			{
				if (this.fcwbf != null)
				{
					if (this.m_bVSync)
					{
						this.fcwbf.Present(1, PresentFlags.None);
					}
					else
					{
						this.fcwbf.Present(0, PresentFlags.None);
					}
				}
			}
			else if (bDestroyDevice && !this.m_bIsWPFControl)
			{
				// When the device is being destroyed, pending commands are flushed instead of
				// presenting.
				this.fcwax.Flush();
			}
			if (this.fcwbx.DeviceRemovedReason.Failure)
			{
				this.fcwcy.ocrkk();
				if (this.fcwiw != null)
				{
					this.fcwiw.quvxq();
				}
				// A removed device returns at once with the removal reason, skipping the
				// frame-count updates below.
				return enchancedSwapFrames(this.fcwbx.DeviceRemovedReason);
			}
		}
		catch (SharpDXException ex)
		{
			// A failed present is recorded and the method still runs the bookkeeping below.
			result = ex.ResultCode;
			this.m_lFrameCountFailed++;
		}
		if (this.fcwiw != null)
		{
			this.fcwiw.quvyb(this.m_uiFrameCount);
		}
		this.m_uiFrameCount++;
		this.m_lFrameCountForTextCleanup++;
		// Text cleanup runs once the counter passes fcwmc. For example, with fcwmc = 100 it runs
		// on the 101st frame, and the counter resets to 0.
		if (this.fcwmc < this.m_lFrameCountForTextCleanup)
		{
			this.m_lFrameCountForTextCleanup = 0uL;
			this.ceijb(false);
		}
		this.fcvvv.arqya = this.m_uiFrameCount;
		this.fcwiv.dwwfv();
		this.fcwcy.ocrkk();
		if (this.fcwiw != null)
		{
			this.fcwiw.quvxq();
		}
		return enchancedSwapFrames(result);
	}

	/// <summary>
	/// Maps a DXGI result to a gtari code. DeviceHung, InvalidCall and any unlisted failure give
	/// xmqnl, and DeviceRemoved gives xmqnf.
	/// </summary>
	private static gtari enchancedSwapFrames(Result result)
	{
		if (result.Success)
		{
			return gtari.xmqne;
		}
		if (result == (Result)SharpDX.DXGI.ResultCode.DeviceHung || result == (Result)SharpDX.DXGI.ResultCode.InvalidCall)
		{
			return gtari.xmqnl;
		}
		if (result == (Result)SharpDX.DXGI.ResultCode.DeviceRemoved)
		{
			return gtari.xmqnf;
		}
		return gtari.xmqnl;
	}

	public override bool HasRenderedImage => true;

	private void initializeQuantumDevice()
	{
	}

	/// <summary>
	/// Translates a DXGI format to the matching Direct3D 9 format, whose names list channels from
	/// the high bits down. Both R8G8B8A8 and B8G8R8A8 map to A8R8G8B8, both R8 formats map to L8,
	/// and unlisted formats give Unknown.
	/// </summary>
	public SharpDX.Direct3D9.Format ceica(Format format)
	{
		switch (format)
		{
		case Format.R10G10B10A2_UNorm:
			return SharpDX.Direct3D9.Format.A2B10G10R10;
		case Format.B8G8R8A8_UNorm:
			return SharpDX.Direct3D9.Format.A8R8G8B8;
		case Format.R16G16B16A16_Float:
			return SharpDX.Direct3D9.Format.A16B16G16R16F;
		case Format.R32G32B32A32_Float:
			return SharpDX.Direct3D9.Format.A32B32G32R32F;
		case Format.R16G16B16A16_UNorm:
			return SharpDX.Direct3D9.Format.A16B16G16R16;
		case Format.R32G32_Float:
			return SharpDX.Direct3D9.Format.G32R32F;
		case Format.R8G8B8A8_UNorm:
			return SharpDX.Direct3D9.Format.A8R8G8B8;
		case Format.R16G16_UNorm:
			return SharpDX.Direct3D9.Format.G16R16;
		case Format.R16G16_Float:
			return SharpDX.Direct3D9.Format.G16R16F;
		case Format.R32_Float:
			return SharpDX.Direct3D9.Format.R32F;
		case Format.R16_Float:
			return SharpDX.Direct3D9.Format.R16F;
		case Format.A8_UNorm:
			return SharpDX.Direct3D9.Format.A8;
		case Format.R8_UNorm:
			return SharpDX.Direct3D9.Format.L8;
		case Format.R8_UInt:
			return SharpDX.Direct3D9.Format.L8;
		case Format.BC1_UNorm:
			return SharpDX.Direct3D9.Format.Dxt1;
		case Format.BC2_UNorm:
			return SharpDX.Direct3D9.Format.Dxt3;
		case Format.BC3_UNorm:
			return SharpDX.Direct3D9.Format.Dxt5;
		default:
			return SharpDX.Direct3D9.Format.Unknown;
		}
	}

	protected override void hnqqx()
	{
		base.hnqqx();
	}

	/// <summary>
	/// Returns a CPU-readable staging copy of the texture and leaves the source untouched.
	/// </summary>
	private Texture2D convert_resolved(Texture2D pResolvedTexture)
	{
		Texture2DDescription desc = pResolvedTexture.Description;
		Texture2DDescription description = desc;
		// A staging texture must be single-sample with no bind flags, so those fields are
		// overridden on the copied description.
		description.SampleDescription.Count = 1;
		description.SampleDescription.Quality = 0;
		description.BindFlags = BindFlags.None;
		description.OptionFlags = ResourceOptionFlags.None;
		description.CpuAccessFlags = CpuAccessFlags.Read;
		description.Usage = ResourceUsage.Staging;
		Texture2D texture2D = new Texture2D(this.fcwbx, description);
		// A multisampled source is first resolved into a temporary texture, which is disposed
		// after the copy.
		if (1 < desc.SampleDescription.Count)
		{
			Texture2D outTexture2D = null;
			this.do_multiSampled_textColoursa(pResolvedTexture, ref outTexture2D, false);
			gtaql.dhdbn(outTexture2D, this.fcwax);
			this.fcwax.CopyResource(outTexture2D, texture2D);
			outTexture2D.Dispose();
		}
		else
		{
			gtaql.dhdbn(pResolvedTexture, this.fcwax);
			this.fcwax.CopyResource(pResolvedTexture, texture2D);
		}
		return texture2D;
	}

	/// <summary>
	/// Resolves sample 0 of pInTexture into pOutTexture and reuses the output when its width and
	/// height match. It returns true only when a new output texture was created, and a null input
	/// just releases pOutTexture.
	/// </summary>
	private bool do_multiSampled_textColoursa(Texture2D pInTexture, ref Texture2D pOutTexture, bool boolRenderTargetView = false)
	{
		if (pInTexture == null)
		{
			RenderingEngineBase.hnqcv<Texture2D>(ref pOutTexture);
			return true;
		}
		bool result = false;
		Texture2DDescription description = pInTexture.Description;
		if (pOutTexture != null && !pOutTexture.IsDisposed && (pOutTexture.Description.Width != description.Width || pOutTexture.Description.Height != description.Height))
		{
			RenderingEngineBase.hnqcv<Texture2D>(ref pOutTexture);
		}
		if (pOutTexture == null || pOutTexture.IsDisposed)
		{
			Texture2DDescription desc = description;
			desc.CpuAccessFlags = CpuAccessFlags.None;
			if (boolRenderTargetView)
			{
				// Without the render-target request, the output keeps the input's bind flags.
				desc.BindFlags = (BindFlags.ShaderResource | BindFlags.RenderTarget);
			}
			desc.MipLevels = 1;
			desc.SampleDescription.Count = 1;
			desc.SampleDescription.Quality = 0;
			desc.Usage = ResourceUsage.Default;
			if (this.fcwcn && this.m_bIsWPFControl && boolRenderTargetView)
			{
				// The Shared flag is added only when fcwcn, the WPF-control mode and the
				// render-target request all hold.
				desc.OptionFlags |= ResourceOptionFlags.Shared;
			}
			pOutTexture = new Texture2D(this.fcwbx, desc);
			result = true;
		}
		gtaql.dhdbn(pInTexture, this.fcwax);
		// Only subresource 0 is resolved, using the input's format.
		this.fcwax.ResolveSubresource(pInTexture, 0, pOutTexture, 0, description.Format);
		return result;
	}

	/// <summary>
	/// Replaces a multisampled texture in place with its resolved copy and disposes the original.
	/// Null or single-sample textures are left as they are.
	/// </summary>
	internal void do_multiSampledFloat_textColoursa(ref Texture2D pTextureFloat)
	{
		if (pTextureFloat == null || pTextureFloat.Description.SampleDescription.Count < 2)
		{
			return;
		}
		Texture2D outTexture2D = null;
		this.do_multiSampled_textColoursa(pTextureFloat, ref outTexture2D, false);
		pTextureFloat.Dispose();
		pTextureFloat = outTexture2D;
		outTexture2D = null;
	}

	/// <summary>
	/// Presents without any of xwzdu's frame bookkeeping and does nothing when headless.
	/// </summary>
	public override void xwzdw()
	{
		if (this.m_bHeadless)
		{
			return;
		}
		if (this.m_bVSync)
		{
			this.fcwbf.Present(1, PresentFlags.None);
		}
		else
		{
			this.fcwbf.Present(0, PresentFlags.None);
		}
	}

	/// <summary>
	/// Transforms vertex positions in place with the matrix and re-uploads them, then calls nsotu
	/// and sets wscah. Only apfmp is handled, or apfmq when apfmp is empty.
	/// </summary>
	public override void xwzdx(gtanv pRCNearObject, ref SharpDX.Matrix Transformation)
	{
		if (pRCNearObject is gtaqf)
		{
			gtaqf pQuantumListCleanUp = pRCNearObject as gtaqf;
			if (pQuantumListCleanUp.apfmp != null && pQuantumListCleanUp.apfmp.Length != 0)
			{
				for (int i = 0; i < pQuantumListCleanUp.apfmp.Length; i++)
				{
					// TransformCoordinate divides by the resulting w, so projective matrices give
					// projected positions.
					SharpDX.Vector3.TransformCoordinate(ref pQuantumListCleanUp.apfmp[i].npjhv, ref Transformation, out pQuantumListCleanUp.apfmp[i].npjhv);
				}
				if (pQuantumListCleanUp.apfmv != null && pQuantumListCleanUp.apfmv.Length != 0)
				{
					// When apfmv has entries, ceihl uploads vertices together with that array.
					// Otherwise ceihd uploads vertices alone.
					this.ceihl<gtamz>(pQuantumListCleanUp.apfmp, pQuantumListCleanUp.apfmv, true);
				}
				else
				{
					this.ceihd<gtamz>(pQuantumListCleanUp.apfmp, true, true);
				}
			}
			else if (pQuantumListCleanUp.apfmq != null && pQuantumListCleanUp.apfmq.Length != 0)
			{
				for (int j = 0; j < pQuantumListCleanUp.apfmq.Length; j++)
				{
					SharpDX.Vector3.TransformCoordinate(ref pQuantumListCleanUp.apfmq[j].tynub, ref Transformation, out pQuantumListCleanUp.apfmq[j].tynub);
				}
				if (pQuantumListCleanUp.apfmv != null && pQuantumListCleanUp.apfmv.Length != 0)
				{
					this.ceihl<gtana>(pQuantumListCleanUp.apfmq, pQuantumListCleanUp.apfmv, true);
				}
				else
				{
					this.ceihd<gtana>(pQuantumListCleanUp.apfmq, true, true);
				}
			}
			pQuantumListCleanUp.nsotu();
			pQuantumListCleanUp.wscah = true;
		}
	}

	/// <summary>
	/// Maps a gtaqf kind to a gtary render type, splitting yffdu by whether its topology is
	/// LineList. Unknown kinds call Debugger.Break and fall back to epdqv.
	/// </summary>
	public override gtary xwzdz(object PrimitiveInstance)
	{
		gtaqf pQuantumListCleanUp = PrimitiveInstance as gtaqf;
		if (pQuantumListCleanUp != null)
		{
			switch (pQuantumListCleanUp.apfmj)
			{
			case gtaqf.okowx.yffdn:
				return gtary.epdqx;
			case gtaqf.okowx.yffdq:
			case gtaqf.okowx.yffdr:
			case gtaqf.okowx.yffdv:
				return gtary.epdqv;
			case gtaqf.okowx.yffds:
			case gtaqf.okowx.yffdt:
				return gtary.epdqw;
			case gtaqf.okowx.yffdu:
				if (pQuantumListCleanUp.apflr == PrimitiveTopology.LineList)
				{
					return gtary.epdqy;
				}
				return gtary.epdqz;
			default:
				Debugger.Break();
				return gtary.epdqv;
			}
		}
		return gtary.epdqv;
	}

	/// <summary>
	/// Returns the first scissor rectangle as x, y, width and height. For example, Left 10, Top 20,
	/// Right 110, Bottom 70 gives (10, 20, 100, 50).
	/// </summary>
	public override RectangleRD xwzea()
	{
		if (this.fcwax == null)
		{
			return default(RectangleRD);
		}
		if (this.fcwbn.IsScissorEnabled)
		{
			RawRectangle[] scissorRectangles = this.fcwax.Rasterizer.GetScissorRectangles<RawRectangle>();
			if (scissorRectangles != null && scissorRectangles.Length != 0)
			{
				RawRectangle rawRectangle = scissorRectangles[0];
				return new RectangleRD((float)rawRectangle.Left, (float)rawRectangle.Top, (float)(rawRectangle.Right - rawRectangle.Left), (float)(rawRectangle.Bottom - rawRectangle.Top));
			}
		}
		return default(RectangleRD);
	}

	public override Lazy<uint> xwzdy()
	{
		// The Lazy defers ceikj until Value is first read.
		return new Lazy<uint>(this.ceikj);
	}

	public override object xwzeb()
	{
		return this.fcwhh;
	}

	public override object xwzec()
	{
		return this.fcwbx;
	}

	public override Result xwzed()
	{
		// Reports 0 while the device exists and has not been removed, and -1 otherwise.
		if (this.fcwbx != null && this.fcwbx.DeviceRemovedReason.Success)
		{
			return new Result(0);
		}
		return new Result(-1);
	}

	public override int xwzee()
	{
		return 11;
	}

	/// <summary>
	/// Takes a float from the first non-empty source in fixed order and returns whether one was
	/// found. A gtaqe counts as found only when wkabr is not float.MinValue.
	/// </summary>
	public override bool xwzef(gtanv ResourcePointer, out float pPointOnScreen)
	{
		pPointOnScreen = float.MinValue;
		gtaqe quantumVertexVsData = ResourcePointer as gtaqe;
		if (quantumVertexVsData != null)
		{
			pPointOnScreen = quantumVertexVsData.wkabr;
			return pPointOnScreen != float.MinValue;
		}
		gtaqf dCResourceFreezeList = ResourcePointer as gtaqf;
		if (dCResourceFreezeList != null)
		{
			if (dCResourceFreezeList.apfmk != null && dCResourceFreezeList.apfmk.Length != 0)
			{
				pPointOnScreen = dCResourceFreezeList.apfmk[0].iyhni;
				return true;
			}
			// apfmm is gated by the count apfmg rather than by its array length.
			if (dCResourceFreezeList.apfmm != null && 0 < dCResourceFreezeList.apfmg)
			{
				pPointOnScreen = dCResourceFreezeList.apfmm[0].dvaep;
				return true;
			}
			if (dCResourceFreezeList.apfmn != null && dCResourceFreezeList.apfmn.Length != 0)
			{
				pPointOnScreen = dCResourceFreezeList.apfmn[0].fjwej.X;
				return true;
			}
			if (dCResourceFreezeList.apfmo != null && dCResourceFreezeList.apfmo.Length != 0)
			{
				pPointOnScreen = dCResourceFreezeList.apfmo[0].ebhwd.X;
				return true;
			}
			if (dCResourceFreezeList.apfmp != null && dCResourceFreezeList.apfmp.Length != 0)
			{
				pPointOnScreen = dCResourceFreezeList.apfmp[0].npjhv.X;
				return true;
			}
			if (dCResourceFreezeList.apfmq != null && dCResourceFreezeList.apfmq.Length != 0)
			{
				pPointOnScreen = dCResourceFreezeList.apfmq[0].tynub.X;
				return true;
			}
			if (dCResourceFreezeList.apfmr != null && dCResourceFreezeList.apfmr.Length != 0)
			{
				pPointOnScreen = dCResourceFreezeList.apfmr[0].onddh.X;
				return true;
			}
			if (dCResourceFreezeList.apfms != null && dCResourceFreezeList.apfms.Length != 0)
			{
				pPointOnScreen = dCResourceFreezeList.apfms[0].X;
				return true;
			}
		}
		return false;
	}

	public override bool xwzeg()
	{
		return this.fcwbx != null;
	}

	/// <summary>
	/// Fills a capability record from device state and appends one description per DXGI adapter,
	/// creating the factory on first use.
	/// </summary>
	public override gtath xwzeh()
	{
		gtath result = default(gtath);
		result.ekipk = true;
		result.ekipg = (this.fcwbx != null && this.fcwax != null);
		result.ekipo = this.fcwcs;
		result.ekipi = false;
		result.ekipj = true;
		result.ekipn = int.MaxValue;
		result.ekipm = true;
		result.ekiph = this.fcwcn;
		result.ekipl = true;
		result.ekips = this.xwzhq();
		result.ekipr = this.xwzhq();
		result.ekipq = true;
		result.ekipp = this.m_iVendorId;
		result.ekipt = (DXFeatureLevel)((this.fcwbx != null) ? ((int)this.fcwbx.FeatureLevel) : 0);
		result.ekipu = this.fcwld;
		result.ekipv = false;
		result.ekipw = this.fcwcp;
		if (this.fcwbx != null && (int)result.ekipt != (int)this.fcwbx.FeatureLevel)
		{
			result.ekipt = DXFeatureLevel.Unknown;
		}
		try
		{
			if (this.fcwck == null)
			{
				this.fcwck = new Factory1();
			}
			int adapterCount = this.fcwck.GetAdapterCount();
			for (int i = 0; i < adapterCount; i++)
			{
				using (Adapter adapter = this.fcwck.GetAdapter(i))
				{
					result.ekipx += gtbbp.ljpln(2800) + adapter.Description.Description;
				}
			}
			return result;
		}
		catch
		{
			// If enumeration throws, a fixed text is appended and the fields filled so far are
			// still returned.
			result.ekipx += gtbbp.ljpln(2806);
			return result;
		}
	}

	/// <summary>
	/// Returns -1 when fcwbb is missing, qegby is set or fcwbc is negative. Otherwise it calls
	/// dujuw(fcwbc, 1) and returns fcwbc.
	/// </summary>
	public override int xwzei()
	{
		if (this.fcwbb == null || this.fcwbb.qegby || this.fcwbc < 0)
		{
			return -1;
		}
		this.fcvvv.dujuw(this.fcwbc, 1);
		return this.fcwbc;
	}

	public override int xwzej(int iDestinationSlot, ElvaRo.RenderingDefinitions.SamplerState SamplerType)
	{
		return 0;
	}

	public override PointInt xwzek(object Texture)
	{
		// Texture must be a boxed int handle, because the cast throws otherwise. dujux turns it
		// into the object whose size is read.
		Texture = this.fcvvv.dujux((int)Texture);
		if (Texture is Texture2D)
		{
			Texture2D texture2D = Texture as Texture2D;
			return new PointInt(texture2D.Description.Width, texture2D.Description.Height);
		}
		if (Texture is gtaqr)
		{
			gtaqr quantumTextureSurface = Texture as gtaqr;
			return new PointInt(quantumTextureSurface.krvel, quantumTextureSurface.krvem);
		}
		// Unrecognised objects give a default (0, 0) size.
		return default(PointInt);
	}

	public override int xwzel()
	{
		return int.MaxValue;
	}

	/// <summary>
	/// Any existing factory is released before a new Factory1 replaces it.
	/// </summary>
	private void createDXGIFactory()
	{
		if (this.fcwck != null)
		{
			RenderingEngineBase.hnqcv<Factory>(ref this.fcwck);
		}
		this.fcwck = new Factory1();
	}
}

/*
 * Keeps the engine's Direct3D 11 depth-stencil state, bound render target and cached sampler state
 * fcwbh in step with requests made in the engine's own enums. Each setter builds a description of
 * the wanted state, compares it with what is live, and only on a difference hands the old D3D
 * object to RenderingEngineBase.hnqcv and creates a new one on the device fcwbx. Render-target
 * changes all end in ceidq, which records the surface in fcwbb, registers it in fcvvv, takes the
 * back-buffer size from it and binds a view on the context fcwax. Filter requests pass through
 * ceidr, ceids or ceidt, which merge one min, mag or mip choice into the combined D3D11 Filter
 * already in use.
 */
using System;
using SharpDX;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using SamplerState = ElvaRo.RenderingDefinitions.SamplerState;

internal partial class gtaqm : RenderingEngineBase, gtast
{
	/// <summary>
	/// Fills in the depth fields for the two known modes, leaving the caller's other fields as
	/// given, then rebuilds and rebinds the depth-stencil state only when the result differs from
	/// the live fcwbg.
	/// </summary>
	private void ceidn(ref DepthStencilStateDescription description, gtarj mode)
	{
		// For techg, depth testing is on, passes when less than or equal, and writes every depth
		// bit. For PE_NONE only the enable flag is cleared; any other mode keeps the description
		// as passed in.
		if (mode == gtarj.techg)
		{
			description.DepthComparison = Comparison.LessEqual;
			description.DepthWriteMask = SharpDX.Direct3D11.DepthWriteMask.All;
			description.IsDepthEnabled = true;
		}
		else if (mode == gtarj.PE_NONE)
		{
			description.IsDepthEnabled = false;
		}
		// When fcwbg already matches, nothing is created or rebound, so repeated calls with the
		// same mode reuse the bound state.
		if (fcwbg == null || !ceido(ref description, fcwbg.Description))
		{
			RenderingEngineBase.hnqcv(ref fcwbg);
			// A new state object is made only if depth or stencil is enabled; with both off, none
			// is created and the binding below uses whatever fcwbg holds after hnqcv.
			if (description.IsDepthEnabled || description.IsStencilEnabled)
			{
				fcwbg = new DepthStencilState(fcwbx, description);
				// Only the techg path binds with stencil reference 1 and returns here, so it skips
				// the reference-0 binding below.
				if (mode == gtarj.techg)
				{
					fcwax.OutputMerger.SetDepthStencilState(fcwbg, 1);
					return;
				}
			}
			// Reached for a newly built state in any mode but techg, and for the case where
			// neither depth nor stencil is enabled; both bind with stencil reference 0.
			fcwax.OutputMerger.SetDepthStencilState(fcwbg, 0);
		}
	}

	/// <summary>
	/// Returns true when every compared field of the two descriptions matches, face operations for
	/// both faces included; ceidn treats false as the signal to rebuild.
	/// </summary>
	private bool ceido(ref DepthStencilStateDescription current, DepthStencilStateDescription other)
	{
		return current.BackFace.Comparison == other.BackFace.Comparison && current.BackFace.DepthFailOperation == other.BackFace.DepthFailOperation && current.BackFace.FailOperation == other.BackFace.FailOperation && current.BackFace.PassOperation == other.BackFace.PassOperation && current.DepthComparison == other.DepthComparison && current.DepthWriteMask == other.DepthWriteMask && current.FrontFace.Comparison == other.FrontFace.Comparison && current.FrontFace.DepthFailOperation == other.FrontFace.DepthFailOperation && current.FrontFace.FailOperation == other.FrontFace.FailOperation && current.FrontFace.PassOperation == other.FrontFace.PassOperation && current.IsDepthEnabled == other.IsDepthEnabled && current.IsStencilEnabled == other.IsStencilEnabled && current.StencilReadMask == other.StencilReadMask && current.StencilWriteMask == other.StencilWriteMask;
	}

	/// <summary>
	/// Looks the surface up in fcvvv by index and, if it is a gtaqr with a texture, makes it the
	/// current render target through ceidq; a missing or texture-less entry is ignored.
	/// </summary>
	public override void xwziq(int target, ref int surfaceIndex, bool release = false)
	{
		if (fcvvv.dujux(surfaceIndex) is gtaqr surface && surface.krveq != null)
		{
			ceidq(surface);
			if (release)
			{
				// A copy of the index is passed to dujuz, so the caller's surfaceIndex, taken by
				// ref, is left unchanged by the release.
				int index = surfaceIndex;
				fcvvv.dujuz(ref index);
			}
		}
	}

	/// <summary>
	/// Binds a raw texture as the render target, reusing the current surface fcwbb when it already
	/// wraps this texture instead of wrapping it again.
	/// </summary>
	private void ceidp(Texture2D texture, bool unused = true)
	{
		if (fcwbb != null && fcwbb.krveq == texture)
		{
			ceidq(fcwbb);
			return;
		}
		// Otherwise the texture is wrapped in a fresh gtaqr, which ceidq then registers in fcvvv
		// as the new current surface.
		gtaqr surface = new gtaqr(this, texture, true);
		ceidq(surface);
	}

	/// <summary>
	/// Makes a surface the current render target. Null surfaces and those with pconi false are
	/// ignored; the rest update the surface bookkeeping, back-buffer size and render-target view,
	/// then bind it.
	/// </summary>
	private void ceidq(gtaqr surface)
	{
		if (surface != null && surface.pconi)
		{
			// Binding a surface flagged qegby, or one whose texture is already disposed, is
			// refused with an exception before any state changes.
			if (surface.qegby || surface.krveq.IsDisposed)
			{
				throw new ArgumentException(gtbbp.ljpln(61835));
			}
			// Surface bookkeeping changes only when a different surface arrives; rebinding the
			// same one skips registration.
			if (surface != fcwbb)
			{
				fcwbb = surface;
				if (fcwbc >= 0)
				{
					// fcwbe is cleared first when it shares the index being released, so it never
					// points at a freed entry after dujuz runs.
					if (fcwbe == fcwbc)
					{
						fcwbe = -1;
					}
					fcvvv.dujuz(ref fcwbc);
				}
				// The new surface gets a fresh registration index in fcwbc; fcwbe mirrors that
				// index only when m_bUseSaveSurface is set, else it is -1.
				fcwbc = fcvvv.dujuv(fcwbb, false);
				fcwbe = (m_bUseSaveSurface ? fcwbc : (-1));
			}
			// The view is rebuilt when fcwcb is null or differs from this surface's texture; the
			// back-buffer size is then taken from the surface's krvel and krvem.
			if (fcwcb == null || fcwbb.krveq != fcwcb)
			{
				RenderingEngineBase.hnqcv(ref fcway);
				sbnyp = fcwbb.krveq;
				m_iBackBufferW = surface.krvel;
				m_iBackBufferH = surface.krvem;
				fcvzd = false;
			}
			// Covers both a view dropped just above and one disposed elsewhere, so the bind below
			// always gets a live view.
			if (fcway == null || fcway.IsDisposed)
			{
				fcway = new RenderTargetView(fcwbx, fcwcb);
			}
			fcwax.OutputMerger.SetRenderTargets(fcway);
		}
	}

	/// <summary>
	/// Changes one address axis of the shared sampler fcwbh, keeping its other settings; states
	/// other than AddressU, AddressV and AddressW do nothing.
	/// </summary>
	public override void xwzip(int sampler, SamplerState state, gtard addressMode)
	{
		// The engine's gtard value is converted to the D3D11 address mode once, and that is the
		// value compared against the live description.
		TextureAddressMode textureAddressMode = addressMode;
		if (state == SamplerState.AddressU)
		{
			// With no live sampler the description stays default, so every field starts at zero;
			// ceifn fills it from fcwbh otherwise.
			SamplerStateDescription description = default(SamplerStateDescription);
			if (fcwbh != null)
			{
				ceifn(ref description);
			}
			// The sampler is replaced only if this axis actually changes, e.g. asking for the mode
			// already on AddressU leaves fcwbh untouched.
			if (description.AddressU != textureAddressMode)
			{
				RenderingEngineBase.hnqcv(ref fcwbh);
				description.AddressU = textureAddressMode;
				// 0 is not a defined TextureAddressMode member, so axes still zero from a default
				// description are set to mode 3 before the state is created.
				if (description.AddressV == (TextureAddressMode)0)
				{
					description.AddressV = (TextureAddressMode)3;
				}
				if (description.AddressW == (TextureAddressMode)0)
				{
					description.AddressW = (TextureAddressMode)3;
				}
				fcwbh = new SharpDX.Direct3D11.SamplerState(fcwbx, description);
			}
		}
		else if (state == SamplerState.AddressV)
		{
			SamplerStateDescription description2 = default(SamplerStateDescription);
			if (fcwbh != null)
			{
				ceifn(ref description2);
			}
			// Same pattern as AddressU: only a real change to AddressV rebuilds fcwbh, and the
			// other two axes are filled in if still zero.
			if (description2.AddressV != textureAddressMode)
			{
				RenderingEngineBase.hnqcv(ref fcwbh);
				description2.AddressV = addressMode;
				if (description2.AddressU == (TextureAddressMode)0)
				{
					description2.AddressU = (TextureAddressMode)3;
				}
				if (description2.AddressW == (TextureAddressMode)0)
				{
					description2.AddressW = (TextureAddressMode)3;
				}
				fcwbh = new SharpDX.Direct3D11.SamplerState(fcwbx, description2);
			}
		}
		else if (state == SamplerState.AddressW)
		{
			SamplerStateDescription description3 = default(SamplerStateDescription);
			if (fcwbh != null)
			{
				ceifn(ref description3);
			}
			// Same pattern for AddressW, with U and V filled in if still zero.
			if (description3.AddressW != textureAddressMode)
			{
				RenderingEngineBase.hnqcv(ref fcwbh);
				description3.AddressW = addressMode;
				if (description3.AddressU == (TextureAddressMode)0)
				{
					description3.AddressU = (TextureAddressMode)3;
				}
				if (description3.AddressV == (TextureAddressMode)0)
				{
					description3.AddressV = (TextureAddressMode)3;
				}
				fcwbh = new SharpDX.Direct3D11.SamplerState(fcwbx, description3);
			}
		}
	}

	/// <summary>
	/// Changes the min, mag or mip part of fcwbh's combined filter; any other state throws. Zero
	/// address axes are filled with mode 3 on rebuild, as in the address overload.
	/// </summary>
	public override void xwzip(int sampler, SamplerState state, TextureFilter filter)
	{
		if (state == SamplerState.MinFilter)
		{
			SamplerStateDescription description = default(SamplerStateDescription);
			if (fcwbh != null)
			{
				ceifn(ref description);
			}
			// ceidr merges the requested min filter into the current one; fcwbh is rebuilt only
			// when the merged Filter differs.
			Filter result = ceidr(description, filter);
			if (result != description.Filter)
			{
				RenderingEngineBase.hnqcv(ref fcwbh);
				description.Filter = result;
				if (description.AddressU == (TextureAddressMode)0)
				{
					description.AddressU = (TextureAddressMode)3;
				}
				if (description.AddressV == (TextureAddressMode)0)
				{
					description.AddressV = (TextureAddressMode)3;
				}
				if (description.AddressW == (TextureAddressMode)0)
				{
					description.AddressW = (TextureAddressMode)3;
				}
				fcwbh = new SharpDX.Direct3D11.SamplerState(fcwbx, description);
			}
		}
		else if (state == SamplerState.MagFilter)
		{
			SamplerStateDescription description2 = default(SamplerStateDescription);
			if (fcwbh != null)
			{
				ceifn(ref description2);
			}
			// Mag filter changes are merged by ceids, with the same rebuild-on-difference rule.
			Filter result2 = ceids(description2, filter);
			if (result2 != description2.Filter)
			{
				RenderingEngineBase.hnqcv(ref fcwbh);
				description2.Filter = result2;
				if (description2.AddressU == (TextureAddressMode)0)
				{
					description2.AddressU = (TextureAddressMode)3;
				}
				if (description2.AddressV == (TextureAddressMode)0)
				{
					description2.AddressV = (TextureAddressMode)3;
				}
				if (description2.AddressW == (TextureAddressMode)0)
				{
					description2.AddressW = (TextureAddressMode)3;
				}
				fcwbh = new SharpDX.Direct3D11.SamplerState(fcwbx, description2);
			}
		}
		else if (state == SamplerState.MipFilter)
		{
			SamplerStateDescription description3 = default(SamplerStateDescription);
			if (fcwbh != null)
			{
				ceifn(ref description3);
			}
			// Mip filter changes are merged by ceidt.
			Filter result3 = ceidt(description3, filter);
			if (result3 != description3.Filter)
			{
				RenderingEngineBase.hnqcv(ref fcwbh);
				description3.Filter = result3;
				if (description3.AddressU == (TextureAddressMode)0)
				{
					description3.AddressU = (TextureAddressMode)3;
				}
				if (description3.AddressV == (TextureAddressMode)0)
				{
					description3.AddressV = (TextureAddressMode)3;
				}
				if (description3.AddressW == (TextureAddressMode)0)
				{
					description3.AddressW = (TextureAddressMode)3;
				}
				fcwbh = new SharpDX.Direct3D11.SamplerState(fcwbx, description3);
			}
		}
		else
		{
			// Reached for any SamplerState that is not one of the three filter kinds.
			throw new Exception(gtbbp.ljpln(61716) + state.ToString() + gtbbp.ljpln(61792));
		}
	}

	/// <summary>
	/// Returns the combined Filter that results from setting the minification filter to the
	/// requested value while keeping the current mag and mip parts, for each of eight known current
	/// filters. E.g. current MinMagMipPoint with Linear gives MinLinearMagMipPoint; current
	/// MinMagMipLinear with Point gives MinPointMagMipLinear.
	/// </summary>
	private Filter ceidr(SamplerStateDescription description, TextureFilter filter)
	{
		// Within each known current filter, Anisotropic is always returned for an Anisotropic
		// request, and a TextureFilter other than the four handled throws.
		if (description.Filter == Filter.MinLinearMagMipPoint)
		{
			if (filter == TextureFilter.Anisotropic)
			{
				return Filter.Anisotropic;
			}
			if (filter == TextureFilter.Linear)
			{
				return Filter.MinLinearMagMipPoint;
			}
			if (filter == TextureFilter.PE_NONE)
			{
				return Filter.MinMagMipPoint;
			}
			if (filter == TextureFilter.Point)
			{
				return Filter.MinMagMipPoint;
			}
			throw new Exception(gtbbp.ljpln(61780) + filter.ToString() + gtbbp.ljpln(61693));
		}
		if (description.Filter == Filter.MinLinearMagPointMipLinear)
		{
			if (filter == TextureFilter.Anisotropic)
			{
				return Filter.Anisotropic;
			}
			if (filter == TextureFilter.Linear)
			{
				return Filter.MinLinearMagPointMipLinear;
			}
			if (filter == TextureFilter.PE_NONE)
			{
				return Filter.MinMagMipPoint;
			}
			if (filter == TextureFilter.Point)
			{
				return Filter.MinMagMipPoint;
			}
			throw new Exception(gtbbp.ljpln(61780) + filter.ToString() + gtbbp.ljpln(61693));
		}
		if (description.Filter == Filter.MinMagLinearMipPoint)
		{
			if (filter == TextureFilter.Anisotropic)
			{
				return Filter.Anisotropic;
			}
			if (filter == TextureFilter.Linear)
			{
				return Filter.MinMagLinearMipPoint;
			}
			if (filter == TextureFilter.PE_NONE)
			{
				return Filter.MinPointMagLinearMipPoint;
			}
			if (filter == TextureFilter.Point)
			{
				return Filter.MinPointMagLinearMipPoint;
			}
			throw new Exception(gtbbp.ljpln(61780) + filter.ToString() + gtbbp.ljpln(61693));
		}
		if (description.Filter == Filter.MinMagMipLinear)
		{
			if (filter == TextureFilter.Anisotropic)
			{
				return Filter.Anisotropic;
			}
			if (filter == TextureFilter.Linear)
			{
				return Filter.MinMagMipLinear;
			}
			if (filter == TextureFilter.PE_NONE)
			{
				return Filter.MinPointMagMipLinear;
			}
			if (filter == TextureFilter.Point)
			{
				return Filter.MinPointMagMipLinear;
			}
			throw new Exception(gtbbp.ljpln(61780) + filter.ToString() + gtbbp.ljpln(61693));
		}
		if (description.Filter == Filter.MinMagMipPoint)
		{
			if (filter == TextureFilter.Anisotropic)
			{
				return Filter.Anisotropic;
			}
			if (filter == TextureFilter.Linear)
			{
				return Filter.MinLinearMagMipPoint;
			}
			if (filter == TextureFilter.PE_NONE)
			{
				return Filter.MinMagMipPoint;
			}
			if (filter == TextureFilter.Point)
			{
				return Filter.MinMagMipPoint;
			}
			throw new Exception(gtbbp.ljpln(61780) + filter.ToString() + gtbbp.ljpln(61693));
		}
		if (description.Filter == Filter.MinMagPointMipLinear)
		{
			if (filter == TextureFilter.Anisotropic)
			{
				return Filter.Anisotropic;
			}
			if (filter == TextureFilter.Linear)
			{
				return Filter.MinLinearMagPointMipLinear;
			}
			if (filter == TextureFilter.PE_NONE)
			{
				return Filter.MinMagMipPoint;
			}
			if (filter == TextureFilter.Point)
			{
				return Filter.MinMagPointMipLinear;
			}
			throw new Exception(gtbbp.ljpln(61780) + filter.ToString() + gtbbp.ljpln(61693));
		}
		if (description.Filter == Filter.MinPointMagLinearMipPoint)
		{
			if (filter == TextureFilter.Anisotropic)
			{
				return Filter.Anisotropic;
			}
			if (filter == TextureFilter.Linear)
			{
				return Filter.MinMagLinearMipPoint;
			}
			if (filter == TextureFilter.PE_NONE)
			{
				return Filter.MinMagMipPoint;
			}
			if (filter == TextureFilter.Point)
			{
				return Filter.MinPointMagLinearMipPoint;
			}
			throw new Exception(gtbbp.ljpln(61780) + filter.ToString() + gtbbp.ljpln(61693));
		}
		if (description.Filter == Filter.MinPointMagMipLinear)
		{
			if (filter == TextureFilter.Anisotropic)
			{
				return Filter.Anisotropic;
			}
			if (filter == TextureFilter.Linear)
			{
				return Filter.MinMagMipLinear;
			}
			if (filter == TextureFilter.PE_NONE)
			{
				return Filter.MinPointMagMipLinear;
			}
			if (filter == TextureFilter.Point)
			{
				return Filter.MinPointMagMipLinear;
			}
			throw new Exception(gtbbp.ljpln(61780) + filter.ToString() + gtbbp.ljpln(61693));
		}
		// Leaving anisotropic filtering falls back to linear mag and mip: Linear gives
		// MinMagMipLinear and Point or PE_NONE gives MinPointMagMipLinear.
		if (description.Filter == Filter.Anisotropic)
		{
			if (filter == TextureFilter.Anisotropic)
			{
				return Filter.Anisotropic;
			}
			if (filter == TextureFilter.Linear)
			{
				return Filter.MinMagMipLinear;
			}
			if (filter == TextureFilter.PE_NONE)
			{
				return Filter.MinPointMagMipLinear;
			}
			if (filter == TextureFilter.Point)
			{
				return Filter.MinPointMagMipLinear;
			}
			throw new Exception(gtbbp.ljpln(61780) + filter.ToString() + gtbbp.ljpln(61693));
		}
		// A current filter not among the eight above, such as a comparison filter, yields
		// MinMagMipPoint whatever was requested.
		return Filter.MinMagMipPoint;
	}

	/// <summary>
	/// Mag-filter counterpart of ceidr: merges the requested magnification filter into the current
	/// combined Filter. E.g. current MinMagMipPoint with Linear gives MinPointMagLinearMipPoint;
	/// current MinMagMipLinear with Point gives MinLinearMagPointMipLinear. Unhandled TextureFilter
	/// values throw.
	/// </summary>
	private Filter ceids(SamplerStateDescription description, TextureFilter filter)
	{
		if (description.Filter == Filter.MinLinearMagMipPoint)
		{
			if (filter == TextureFilter.Anisotropic)
			{
				return Filter.Anisotropic;
			}
			if (filter == TextureFilter.Linear)
			{
				return Filter.MinMagLinearMipPoint;
			}
			if (filter == TextureFilter.PE_NONE)
			{
				return Filter.MinLinearMagMipPoint;
			}
			if (filter == TextureFilter.Point)
			{
				return Filter.MinLinearMagMipPoint;
			}
			throw new Exception(gtbbp.ljpln(61495) + filter.ToString() + gtbbp.ljpln(61456));
		}
		if (description.Filter == Filter.MinLinearMagPointMipLinear)
		{
			if (filter == TextureFilter.Anisotropic)
			{
				return Filter.Anisotropic;
			}
			if (filter == TextureFilter.Linear)
			{
				return Filter.MinMagMipLinear;
			}
			if (filter == TextureFilter.PE_NONE)
			{
				return Filter.MinLinearMagPointMipLinear;
			}
			if (filter == TextureFilter.Point)
			{
				return Filter.MinLinearMagPointMipLinear;
			}
			throw new Exception(gtbbp.ljpln(61495) + filter.ToString() + gtbbp.ljpln(61456));
		}
		if (description.Filter == Filter.MinMagLinearMipPoint)
		{
			if (filter == TextureFilter.Anisotropic)
			{
				return Filter.Anisotropic;
			}
			if (filter == TextureFilter.Linear)
			{
				return Filter.MinMagLinearMipPoint;
			}
			if (filter == TextureFilter.PE_NONE)
			{
				return Filter.MinLinearMagMipPoint;
			}
			if (filter == TextureFilter.Point)
			{
				return Filter.MinLinearMagMipPoint;
			}
			throw new Exception(gtbbp.ljpln(61495) + filter.ToString() + gtbbp.ljpln(61456));
		}
		if (description.Filter == Filter.MinMagMipLinear)
		{
			if (filter == TextureFilter.Anisotropic)
			{
				return Filter.Anisotropic;
			}
			if (filter == TextureFilter.Linear)
			{
				return Filter.MinMagMipLinear;
			}
			if (filter == TextureFilter.PE_NONE)
			{
				return Filter.MinLinearMagPointMipLinear;
			}
			if (filter == TextureFilter.Point)
			{
				return Filter.MinLinearMagPointMipLinear;
			}
			throw new Exception(gtbbp.ljpln(61495) + filter.ToString() + gtbbp.ljpln(61456));
		}
		if (description.Filter == Filter.MinMagMipPoint)
		{
			if (filter == TextureFilter.Anisotropic)
			{
				return Filter.Anisotropic;
			}
			if (filter == TextureFilter.Linear)
			{
				return Filter.MinPointMagLinearMipPoint;
			}
			if (filter == TextureFilter.PE_NONE)
			{
				return Filter.MinMagMipPoint;
			}
			if (filter == TextureFilter.Point)
			{
				return Filter.MinMagMipPoint;
			}
			throw new Exception(gtbbp.ljpln(61495) + filter.ToString() + gtbbp.ljpln(61456));
		}
		if (description.Filter == Filter.MinMagPointMipLinear)
		{
			if (filter == TextureFilter.Anisotropic)
			{
				return Filter.Anisotropic;
			}
			if (filter == TextureFilter.Linear)
			{
				return Filter.MinPointMagMipLinear;
			}
			if (filter == TextureFilter.PE_NONE)
			{
				return Filter.MinMagPointMipLinear;
			}
			if (filter == TextureFilter.Point)
			{
				return Filter.MinMagPointMipLinear;
			}
			throw new Exception(gtbbp.ljpln(61495) + filter.ToString() + gtbbp.ljpln(61456));
		}
		if (description.Filter == Filter.MinPointMagLinearMipPoint)
		{
			if (filter == TextureFilter.Anisotropic)
			{
				return Filter.Anisotropic;
			}
			if (filter == TextureFilter.Linear)
			{
				return Filter.MinPointMagLinearMipPoint;
			}
			if (filter == TextureFilter.PE_NONE)
			{
				return Filter.MinMagMipPoint;
			}
			if (filter == TextureFilter.Point)
			{
				return Filter.MinMagMipPoint;
			}
			throw new Exception(gtbbp.ljpln(61495) + filter.ToString() + gtbbp.ljpln(61456));
		}
		if (description.Filter == Filter.MinPointMagMipLinear)
		{
			if (filter == TextureFilter.Anisotropic)
			{
				return Filter.Anisotropic;
			}
			if (filter == TextureFilter.Linear)
			{
				return Filter.MinPointMagMipLinear;
			}
			if (filter == TextureFilter.PE_NONE)
			{
				return Filter.MinMagPointMipLinear;
			}
			if (filter == TextureFilter.Point)
			{
				return Filter.MinMagPointMipLinear;
			}
			throw new Exception(gtbbp.ljpln(61495) + filter.ToString() + gtbbp.ljpln(61456));
		}
		// Leaving anisotropic filtering treats min and mip as point: Linear gives
		// MinPointMagLinearMipPoint, Point or PE_NONE gives MinMagMipPoint.
		if (description.Filter == Filter.Anisotropic)
		{
			if (filter == TextureFilter.Anisotropic)
			{
				return Filter.Anisotropic;
			}
			if (filter == TextureFilter.Linear)
			{
				return Filter.MinPointMagLinearMipPoint;
			}
			if (filter == TextureFilter.PE_NONE)
			{
				return Filter.MinMagMipPoint;
			}
			if (filter == TextureFilter.Point)
			{
				return Filter.MinMagMipPoint;
			}
			throw new Exception(gtbbp.ljpln(61495) + filter.ToString() + gtbbp.ljpln(61456));
		}
		// As in ceidr, any current filter not listed resets to MinMagMipPoint.
		return Filter.MinMagMipPoint;
	}
}

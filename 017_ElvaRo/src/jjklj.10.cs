/*
 * Translates engine-level sampler, texture, matrix and mesh requests for this partial class into
 * Direct3D 11 calls through SharpDX. A min, mag or mip filter request reads the current sampler
 * description, works out the new combined D3D11 filter with one of three lookup tables, and
 * rebuilds the sampler held in mtren only when that filter actually changes. Texture selection and
 * uploads look entries up in mttfk by index, and uploads write through a mapped subresource under
 * a lock on mtred. Matrix setters keep two matrices plus flags and publish their transposed
 * product through mttty and mtrou. The mesh helpers shift vertex positions in the first vertex
 * array a mesh has, then mark the mesh with mttrm or call muect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

internal partial class jjklj : ElvaRo.RenderingEngine.RenderingEngineBase, jjknq
{
	/// <summary>
	/// Set State values as needed.
	/// </summary>
	/// <param name="unit">Unit number.</param>
	/// <param name="state">Engine state to set.</param>
	/// <param name="textureFilter">Value to set.</param>
	public override void mudvb(int unit, ElvaRo.RenderingDefinitions.SamplerState state, ElvaRo.RenderingDefinitions.TextureFilter textureFilter)
	{
		// The three branches differ only in which resolver they call; each treats unit as
		// irrelevant and works on the single sampler held in mtren.
		if (state == ElvaRo.RenderingDefinitions.SamplerState.MinFilter)
		{
			// A default description has Filter value zero, which in Direct3D 11 is MinMagMipPoint,
			// so with no sampler yet every lookup starts from all-point filtering.
			SharpDX.Direct3D11.SamplerStateDescription description = default(SharpDX.Direct3D11.SamplerStateDescription);
			if (mtren != null)
			{
				// When a sampler already exists, mtrrp receives the description by reference
				// before the filter is resolved, so the resolver sees that state rather than the
				// defaults.
				mtrrp(ref description);
			}
			SharpDX.Direct3D11.Filter filter = ResolveMinFilter(description, textureFilter);
			// Rebuilding happens only on a change: from MinMagMipPoint, a Linear min request gives
			// MinLinearMagMipPoint and rebuilds, while a Point request gives MinMagMipPoint again
			// and leaves mtren untouched.
			if (filter != description.Filter)
			{
				// mttqz gets mtren by reference before the field is overwritten with the new
				// sampler a few lines below.
				mttqz(ref mtren);
				description.Filter = filter;
				// Zero is not a valid Direct3D 11 texture address mode, so any axis still at its
				// default value is set to Clamp; axes that already hold a mode keep it.
				if (description.AddressU == 0)
				{
					description.AddressU = SharpDX.Direct3D11.TextureAddressMode.Clamp;
				}
				if (description.AddressV == 0)
				{
					description.AddressV = SharpDX.Direct3D11.TextureAddressMode.Clamp;
				}
				if (description.AddressW == 0)
				{
					description.AddressW = SharpDX.Direct3D11.TextureAddressMode.Clamp;
				}
				// The new sampler is created on mtrfd from the edited description and becomes the
				// only sampler this method keeps.
				mtren = new SharpDX.Direct3D11.SamplerState(mtrfd, description);
			}
		}
		else if (state == ElvaRo.RenderingDefinitions.SamplerState.MagFilter)
		{
			SharpDX.Direct3D11.SamplerStateDescription description = default(SharpDX.Direct3D11.SamplerStateDescription);
			if (mtren != null)
			{
				mtrrp(ref description);
			}
			// Same rebuild sequence as the min branch, but the magnification component is the one
			// that changes.
			SharpDX.Direct3D11.Filter filter = ResolveMagFilter(description, textureFilter);
			if (filter != description.Filter)
			{
				mttqz(ref mtren);
				description.Filter = filter;
				if (description.AddressU == 0)
				{
					description.AddressU = SharpDX.Direct3D11.TextureAddressMode.Clamp;
				}
				if (description.AddressV == 0)
				{
					description.AddressV = SharpDX.Direct3D11.TextureAddressMode.Clamp;
				}
				if (description.AddressW == 0)
				{
					description.AddressW = SharpDX.Direct3D11.TextureAddressMode.Clamp;
				}
				mtren = new SharpDX.Direct3D11.SamplerState(mtrfd, description);
			}
		}
		else if (state == ElvaRo.RenderingDefinitions.SamplerState.MipFilter)
		{
			SharpDX.Direct3D11.SamplerStateDescription description = default(SharpDX.Direct3D11.SamplerStateDescription);
			if (mtren != null)
			{
				mtrrp(ref description);
			}
			// Same rebuild sequence again, with the mip component chosen by ResolveMipFilter.
			SharpDX.Direct3D11.Filter filter = ResolveMipFilter(description, textureFilter);
			if (filter != description.Filter)
			{
				mttqz(ref mtren);
				description.Filter = filter;
				if (description.AddressU == 0)
				{
					description.AddressU = SharpDX.Direct3D11.TextureAddressMode.Clamp;
				}
				if (description.AddressV == 0)
				{
					description.AddressV = SharpDX.Direct3D11.TextureAddressMode.Clamp;
				}
				if (description.AddressW == 0)
				{
					description.AddressW = SharpDX.Direct3D11.TextureAddressMode.Clamp;
				}
				mtren = new SharpDX.Direct3D11.SamplerState(mtrfd, description);
			}
		}
		else
		{
			// Any sampler state other than the three filters throws, with the state's name placed
			// between two text pieces from jjkxj.mudtt.
			throw new Exception(jjkxj.mudtt(39735) + state.ToString() + jjkxj.mudtt(39670));
		}
	}

	/// <summary>
	/// Maps the current combined filter plus a requested minification mode to a new combined
	/// filter. The mag and mip parts are normally carried over. Anisotropic always yields
	/// Anisotropic, Linear makes min linear, and None and Point both make it point.
	/// </summary>
	private SharpDX.Direct3D11.Filter ResolveMinFilter(SharpDX.Direct3D11.SamplerStateDescription current, ElvaRo.RenderingDefinitions.TextureFilter textureFilter)
	{
		// Example: MinLinearMagMipPoint with None gives MinMagMipPoint, because only the min part
		// was linear.
		if (current.Filter == SharpDX.Direct3D11.Filter.MinLinearMagMipPoint)
		{
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Anisotropic)
			{
				return SharpDX.Direct3D11.Filter.Anisotropic;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Linear)
			{
				return SharpDX.Direct3D11.Filter.MinLinearMagMipPoint;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.None)
			{
				return SharpDX.Direct3D11.Filter.MinMagMipPoint;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Point)
			{
				return SharpDX.Direct3D11.Filter.MinMagMipPoint;
			}
			// A TextureFilter value outside the four handled ones throws, in every row of this
			// table.
			throw new Exception(jjkxj.mudtt(40225) + textureFilter.ToString() + jjkxj.mudtt(40314));
		}
		// In this row Point or None returns MinMagMipPoint, so the mip part that was linear also
		// becomes point, not only min.
		if (current.Filter == SharpDX.Direct3D11.Filter.MinLinearMagPointMipLinear)
		{
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Anisotropic)
			{
				return SharpDX.Direct3D11.Filter.Anisotropic;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Linear)
			{
				return SharpDX.Direct3D11.Filter.MinLinearMagPointMipLinear;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.None)
			{
				return SharpDX.Direct3D11.Filter.MinMagMipPoint;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Point)
			{
				return SharpDX.Direct3D11.Filter.MinMagMipPoint;
			}
			throw new Exception(jjkxj.mudtt(40225) + textureFilter.ToString() + jjkxj.mudtt(40314));
		}
		if (current.Filter == SharpDX.Direct3D11.Filter.MinMagLinearMipPoint)
		{
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Anisotropic)
			{
				return SharpDX.Direct3D11.Filter.Anisotropic;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Linear)
			{
				return SharpDX.Direct3D11.Filter.MinMagLinearMipPoint;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.None)
			{
				return SharpDX.Direct3D11.Filter.MinPointMagLinearMipPoint;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Point)
			{
				return SharpDX.Direct3D11.Filter.MinPointMagLinearMipPoint;
			}
			throw new Exception(jjkxj.mudtt(40225) + textureFilter.ToString() + jjkxj.mudtt(40314));
		}
		// Example: MinMagMipLinear with Point gives MinPointMagMipLinear; mag and mip stay linear.
		if (current.Filter == SharpDX.Direct3D11.Filter.MinMagMipLinear)
		{
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Anisotropic)
			{
				return SharpDX.Direct3D11.Filter.Anisotropic;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Linear)
			{
				return SharpDX.Direct3D11.Filter.MinMagMipLinear;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.None)
			{
				return SharpDX.Direct3D11.Filter.MinPointMagMipLinear;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Point)
			{
				return SharpDX.Direct3D11.Filter.MinPointMagMipLinear;
			}
			throw new Exception(jjkxj.mudtt(40225) + textureFilter.ToString() + jjkxj.mudtt(40314));
		}
		if (current.Filter == SharpDX.Direct3D11.Filter.MinMagMipPoint)
		{
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Anisotropic)
			{
				return SharpDX.Direct3D11.Filter.Anisotropic;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Linear)
			{
				return SharpDX.Direct3D11.Filter.MinLinearMagMipPoint;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.None)
			{
				return SharpDX.Direct3D11.Filter.MinMagMipPoint;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Point)
			{
				return SharpDX.Direct3D11.Filter.MinMagMipPoint;
			}
			throw new Exception(jjkxj.mudtt(40225) + textureFilter.ToString() + jjkxj.mudtt(40314));
		}
		if (current.Filter == SharpDX.Direct3D11.Filter.MinMagPointMipLinear)
		{
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Anisotropic)
			{
				return SharpDX.Direct3D11.Filter.Anisotropic;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Linear)
			{
				return SharpDX.Direct3D11.Filter.MinLinearMagPointMipLinear;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.None)
			{
				return SharpDX.Direct3D11.Filter.MinMagMipPoint;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Point)
			{
				return SharpDX.Direct3D11.Filter.MinMagMipPoint;
			}
			throw new Exception(jjkxj.mudtt(40225) + textureFilter.ToString() + jjkxj.mudtt(40314));
		}
		if (current.Filter == SharpDX.Direct3D11.Filter.MinPointMagLinearMipPoint)
		{
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Anisotropic)
			{
				return SharpDX.Direct3D11.Filter.Anisotropic;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Linear)
			{
				return SharpDX.Direct3D11.Filter.MinMagLinearMipPoint;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.None)
			{
				return SharpDX.Direct3D11.Filter.MinMagMipPoint;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Point)
			{
				return SharpDX.Direct3D11.Filter.MinMagMipPoint;
			}
			throw new Exception(jjkxj.mudtt(40225) + textureFilter.ToString() + jjkxj.mudtt(40314));
		}
		if (current.Filter == SharpDX.Direct3D11.Filter.MinPointMagMipLinear)
		{
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Anisotropic)
			{
				return SharpDX.Direct3D11.Filter.Anisotropic;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Linear)
			{
				return SharpDX.Direct3D11.Filter.MinMagMipLinear;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.None)
			{
				return SharpDX.Direct3D11.Filter.MinPointMagMipLinear;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Point)
			{
				return SharpDX.Direct3D11.Filter.MinPointMagMipLinear;
			}
			throw new Exception(jjkxj.mudtt(40225) + textureFilter.ToString() + jjkxj.mudtt(40314));
		}
		// Leaving Anisotropic with Linear gives full MinMagMipLinear, and with None or Point gives
		// MinPointMagMipLinear.
		if (current.Filter == SharpDX.Direct3D11.Filter.Anisotropic)
		{
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Anisotropic)
			{
				return SharpDX.Direct3D11.Filter.Anisotropic;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Linear)
			{
				return SharpDX.Direct3D11.Filter.MinMagMipLinear;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.None)
			{
				return SharpDX.Direct3D11.Filter.MinPointMagMipLinear;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Point)
			{
				return SharpDX.Direct3D11.Filter.MinPointMagMipLinear;
			}
			throw new Exception(jjkxj.mudtt(40225) + textureFilter.ToString() + jjkxj.mudtt(40314));
		}
		// Any filter not listed above, such as a comparison filter, falls back to MinMagMipPoint
		// whatever was requested, without throwing.
		return SharpDX.Direct3D11.Filter.MinMagMipPoint;
	}

	/// <summary>
	/// Maps the current combined filter plus a requested magnification mode to a new combined
	/// filter. Anisotropic always yields Anisotropic, Linear turns the mag part linear, and None or
	/// Point generally turn it to point, keeping min and mip.
	/// </summary>
	private SharpDX.Direct3D11.Filter ResolveMagFilter(SharpDX.Direct3D11.SamplerStateDescription current, ElvaRo.RenderingDefinitions.TextureFilter textureFilter)
	{
		// Example: MinLinearMagMipPoint with Linear gives MinMagLinearMipPoint; with None or Point
		// the filter is returned unchanged, so the caller skips the rebuild.
		if (current.Filter == SharpDX.Direct3D11.Filter.MinLinearMagMipPoint)
		{
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Anisotropic)
			{
				return SharpDX.Direct3D11.Filter.Anisotropic;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Linear)
			{
				return SharpDX.Direct3D11.Filter.MinMagLinearMipPoint;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.None)
			{
				return SharpDX.Direct3D11.Filter.MinLinearMagMipPoint;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Point)
			{
				return SharpDX.Direct3D11.Filter.MinLinearMagMipPoint;
			}
			throw new Exception(jjkxj.mudtt(40650) + textureFilter.ToString() + jjkxj.mudtt(40658));
		}
		if (current.Filter == SharpDX.Direct3D11.Filter.MinLinearMagPointMipLinear)
		{
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Anisotropic)
			{
				return SharpDX.Direct3D11.Filter.Anisotropic;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Linear)
			{
				return SharpDX.Direct3D11.Filter.MinMagMipLinear;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.None)
			{
				return SharpDX.Direct3D11.Filter.MinLinearMagPointMipLinear;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Point)
			{
				return SharpDX.Direct3D11.Filter.MinLinearMagPointMipLinear;
			}
			throw new Exception(jjkxj.mudtt(40650) + textureFilter.ToString() + jjkxj.mudtt(40658));
		}
		if (current.Filter == SharpDX.Direct3D11.Filter.MinMagLinearMipPoint)
		{
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Anisotropic)
			{
				return SharpDX.Direct3D11.Filter.Anisotropic;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Linear)
			{
				return SharpDX.Direct3D11.Filter.MinMagLinearMipPoint;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.None)
			{
				return SharpDX.Direct3D11.Filter.MinLinearMagMipPoint;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Point)
			{
				return SharpDX.Direct3D11.Filter.MinLinearMagMipPoint;
			}
			throw new Exception(jjkxj.mudtt(40650) + textureFilter.ToString() + jjkxj.mudtt(40658));
		}
		if (current.Filter == SharpDX.Direct3D11.Filter.MinMagMipLinear)
		{
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Anisotropic)
			{
				return SharpDX.Direct3D11.Filter.Anisotropic;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Linear)
			{
				return SharpDX.Direct3D11.Filter.MinMagMipLinear;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.None)
			{
				return SharpDX.Direct3D11.Filter.MinLinearMagPointMipLinear;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Point)
			{
				return SharpDX.Direct3D11.Filter.MinLinearMagPointMipLinear;
			}
			throw new Exception(jjkxj.mudtt(40650) + textureFilter.ToString() + jjkxj.mudtt(40658));
		}
		// From all-point filtering, a Linear request gives MinPointMagLinearMipPoint, changing
		// only the mag part.
		if (current.Filter == SharpDX.Direct3D11.Filter.MinMagMipPoint)
		{
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Anisotropic)
			{
				return SharpDX.Direct3D11.Filter.Anisotropic;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Linear)
			{
				return SharpDX.Direct3D11.Filter.MinPointMagLinearMipPoint;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.None)
			{
				return SharpDX.Direct3D11.Filter.MinMagMipPoint;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Point)
			{
				return SharpDX.Direct3D11.Filter.MinMagMipPoint;
			}
			throw new Exception(jjkxj.mudtt(40650) + textureFilter.ToString() + jjkxj.mudtt(40658));
		}
		if (current.Filter == SharpDX.Direct3D11.Filter.MinMagPointMipLinear)
		{
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Anisotropic)
			{
				return SharpDX.Direct3D11.Filter.Anisotropic;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Linear)
			{
				return SharpDX.Direct3D11.Filter.MinPointMagMipLinear;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.None)
			{
				return SharpDX.Direct3D11.Filter.MinMagPointMipLinear;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Point)
			{
				return SharpDX.Direct3D11.Filter.MinMagPointMipLinear;
			}
			throw new Exception(jjkxj.mudtt(40650) + textureFilter.ToString() + jjkxj.mudtt(40658));
		}
		if (current.Filter == SharpDX.Direct3D11.Filter.MinPointMagLinearMipPoint)
		{
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Anisotropic)
			{
				return SharpDX.Direct3D11.Filter.Anisotropic;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Linear)
			{
				return SharpDX.Direct3D11.Filter.MinPointMagLinearMipPoint;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.None)
			{
				return SharpDX.Direct3D11.Filter.MinMagMipPoint;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Point)
			{
				return SharpDX.Direct3D11.Filter.MinMagMipPoint;
			}
			throw new Exception(jjkxj.mudtt(40650) + textureFilter.ToString() + jjkxj.mudtt(40658));
		}
		if (current.Filter == SharpDX.Direct3D11.Filter.MinPointMagMipLinear)
		{
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Anisotropic)
			{
				return SharpDX.Direct3D11.Filter.Anisotropic;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Linear)
			{
				return SharpDX.Direct3D11.Filter.MinPointMagMipLinear;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.None)
			{
				return SharpDX.Direct3D11.Filter.MinMagPointMipLinear;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Point)
			{
				return SharpDX.Direct3D11.Filter.MinMagPointMipLinear;
			}
			throw new Exception(jjkxj.mudtt(40650) + textureFilter.ToString() + jjkxj.mudtt(40658));
		}
		// Leaving Anisotropic, None gives MinMagMipPoint while Point gives MinPointMagMipLinear,
		// so these two requests give different results only in this row.
		if (current.Filter == SharpDX.Direct3D11.Filter.Anisotropic)
		{
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Anisotropic)
			{
				return SharpDX.Direct3D11.Filter.Anisotropic;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Linear)
			{
				return SharpDX.Direct3D11.Filter.MinPointMagLinearMipPoint;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.None)
			{
				return SharpDX.Direct3D11.Filter.MinMagMipPoint;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Point)
			{
				return SharpDX.Direct3D11.Filter.MinPointMagMipLinear;
			}
			throw new Exception(jjkxj.mudtt(40650) + textureFilter.ToString() + jjkxj.mudtt(40658));
		}
		// Filters not listed above fall back to MinMagMipPoint, without throwing.
		return SharpDX.Direct3D11.Filter.MinMagMipPoint;
	}

	/// <summary>
	/// Maps the current combined filter plus a requested mip mode to a new combined filter. Linear
	/// turns the mip part linear, and None or Point turn it to point, keeping min and mag.
	/// Anisotropic requests yield Anisotropic.
	/// </summary>
	private SharpDX.Direct3D11.Filter ResolveMipFilter(SharpDX.Direct3D11.SamplerStateDescription current, ElvaRo.RenderingDefinitions.TextureFilter textureFilter)
	{
		if (current.Filter == SharpDX.Direct3D11.Filter.MinLinearMagMipPoint)
		{
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Anisotropic)
			{
				return SharpDX.Direct3D11.Filter.Anisotropic;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Linear)
			{
				return SharpDX.Direct3D11.Filter.MinLinearMagPointMipLinear;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.None)
			{
				return SharpDX.Direct3D11.Filter.MinLinearMagMipPoint;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Point)
			{
				return SharpDX.Direct3D11.Filter.MinLinearMagMipPoint;
			}
			throw new Exception(jjkxj.mudtt(33229) + textureFilter.ToString() + jjkxj.mudtt(33556));
		}
		if (current.Filter == SharpDX.Direct3D11.Filter.MinLinearMagPointMipLinear)
		{
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Anisotropic)
			{
				return SharpDX.Direct3D11.Filter.Anisotropic;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Linear)
			{
				return SharpDX.Direct3D11.Filter.MinLinearMagPointMipLinear;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.None)
			{
				return SharpDX.Direct3D11.Filter.MinLinearMagMipPoint;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Point)
			{
				return SharpDX.Direct3D11.Filter.MinLinearMagMipPoint;
			}
			throw new Exception(jjkxj.mudtt(33229) + textureFilter.ToString() + jjkxj.mudtt(33556));
		}
		if (current.Filter == SharpDX.Direct3D11.Filter.MinMagLinearMipPoint)
		{
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Anisotropic)
			{
				return SharpDX.Direct3D11.Filter.Anisotropic;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Linear)
			{
				return SharpDX.Direct3D11.Filter.MinMagMipLinear;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.None)
			{
				return SharpDX.Direct3D11.Filter.MinMagLinearMipPoint;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Point)
			{
				return SharpDX.Direct3D11.Filter.MinMagLinearMipPoint;
			}
			throw new Exception(jjkxj.mudtt(33229) + textureFilter.ToString() + jjkxj.mudtt(33556));
		}
		if (current.Filter == SharpDX.Direct3D11.Filter.MinMagMipLinear)
		{
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Anisotropic)
			{
				return SharpDX.Direct3D11.Filter.Anisotropic;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Linear)
			{
				return SharpDX.Direct3D11.Filter.MinMagMipLinear;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.None)
			{
				return SharpDX.Direct3D11.Filter.MinMagLinearMipPoint;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Point)
			{
				return SharpDX.Direct3D11.Filter.MinMagLinearMipPoint;
			}
			throw new Exception(jjkxj.mudtt(33229) + textureFilter.ToString() + jjkxj.mudtt(33556));
		}
		// Example: MinMagMipPoint with Linear gives MinMagPointMipLinear, so the caller rebuilds
		// the sampler.
		if (current.Filter == SharpDX.Direct3D11.Filter.MinMagMipPoint)
		{
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Anisotropic)
			{
				return SharpDX.Direct3D11.Filter.Anisotropic;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Linear)
			{
				return SharpDX.Direct3D11.Filter.MinMagPointMipLinear;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.None)
			{
				return SharpDX.Direct3D11.Filter.MinMagMipPoint;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Point)
			{
				return SharpDX.Direct3D11.Filter.MinMagMipPoint;
			}
			throw new Exception(jjkxj.mudtt(33229) + textureFilter.ToString() + jjkxj.mudtt(33556));
		}
		if (current.Filter == SharpDX.Direct3D11.Filter.MinMagPointMipLinear)
		{
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Anisotropic)
			{
				return SharpDX.Direct3D11.Filter.Anisotropic;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Linear)
			{
				return SharpDX.Direct3D11.Filter.MinMagPointMipLinear;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.None)
			{
				return SharpDX.Direct3D11.Filter.MinMagMipPoint;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Point)
			{
				return SharpDX.Direct3D11.Filter.MinMagMipPoint;
			}
			throw new Exception(jjkxj.mudtt(33229) + textureFilter.ToString() + jjkxj.mudtt(33556));
		}
		if (current.Filter == SharpDX.Direct3D11.Filter.MinPointMagLinearMipPoint)
		{
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Anisotropic)
			{
				return SharpDX.Direct3D11.Filter.Anisotropic;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Linear)
			{
				return SharpDX.Direct3D11.Filter.MinPointMagMipLinear;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.None)
			{
				return SharpDX.Direct3D11.Filter.MinPointMagLinearMipPoint;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Point)
			{
				return SharpDX.Direct3D11.Filter.MinPointMagLinearMipPoint;
			}
			throw new Exception(jjkxj.mudtt(33229) + textureFilter.ToString() + jjkxj.mudtt(33556));
		}
		if (current.Filter == SharpDX.Direct3D11.Filter.MinPointMagMipLinear)
		{
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Anisotropic)
			{
				return SharpDX.Direct3D11.Filter.Anisotropic;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Linear)
			{
				return SharpDX.Direct3D11.Filter.MinPointMagMipLinear;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.None)
			{
				return SharpDX.Direct3D11.Filter.MinPointMagLinearMipPoint;
			}
			if (textureFilter == ElvaRo.RenderingDefinitions.TextureFilter.Point)
			{
				return SharpDX.Direct3D11.Filter.MinPointMagLinearMipPoint;
			}
			throw new Exception(jjkxj.mudtt(33229) + textureFilter.ToString() + jjkxj.mudtt(33556));
		}
		// Unlike the other two tables, an anisotropic sampler stays Anisotropic for any requested
		// mip mode, including values that would otherwise throw.
		if (current.Filter == SharpDX.Direct3D11.Filter.Anisotropic)
		{
			return SharpDX.Direct3D11.Filter.Anisotropic;
		}
		// Filters not listed above fall back to MinMagMipPoint.
		return SharpDX.Direct3D11.Filter.MinMagMipPoint;
	}

	/// <summary>
	/// Set State values as needed.
	/// </summary>
	/// <param name="unit">Unit number.</param>
	/// <param name="state">Engine state to set.</param>
	/// <param name="value">Value to set.</param>
	public override void mudvb(int unit, ElvaRo.RenderingDefinitions.SamplerState state, int value)
	{
	}

	/// <summary>
	/// Stores the flag in mtqfj and does nothing else.
	/// </summary>
	public override void mudzd(bool value)
	{
		mtqfj = value;
	}

	/// <summary>
	/// Selects the texture with the given index from the texture store; a negative index clears the selection.
	/// </summary>
	/// <param name="unit">Unit number.</param>
	/// <param name="index">Index of texture or picture.</param>
	public override void mudvy(int unit, int index)
	{
		// Any negative index clears the selection, so mtrko becomes null and no lookup happens.
		if (index < 0)
		{
			mtrko = null;
			return;
		}
		object x = mttfk.mttqx(index);
		// The `as` cast means an entry that is not a jjklo also leaves mtrko null instead of
		// throwing.
		mtrko = (x as jjklo);
	}

	/// <summary>
	/// Copies a byte array in to a texture. The texture has to be dynamic.
	/// </summary>
	/// <param name="index">Texture index.</param>
	/// <param name="source">Byte array containing texture data.</param>
	public override void mtqky(int index, byte[] source, int width, int height)
	{
		// The entry found in mttfk under this index is cast with `as` and handed to CopyToTexture.
		// The width and height arguments play no part in the copy; its size comes from the
		// texture's own description.
		jjklo texture = mttfk.mttqx(index) as jjklo;
		CopyToTexture(texture, source);
	}

	/// <summary>
	/// Writes source into the first subresource of the texture's mtqro. Bytes per row come from the
	/// texture width: 4 for B8G8R8A8_UNorm and 1 for any other format. Source must hold at least
	/// Height times that many bytes, otherwise Marshal.Copy throws an ArgumentOutOfRangeException.
	/// </summary>
	private void CopyToTexture(jjklo texture, byte[] source)
	{
		// A texture without mtqro is skipped silently.
		if (texture.mtqro == null)
		{
			return;
		}
		SharpDX.Direct3D11.Texture2D mtqro = texture.mtqro;
		// Mapping, copying and unmapping all happen under one lock on mtred, so two uploads cannot
		// interleave their use of it.
		lock (mtred)
		{
			// WriteDiscard gives a fresh buffer and drops the old contents, so every row has to be
			// rewritten in full.
			SharpDX.DataBox dataBox = mtred.MapSubresource(mtqro, 0, SharpDX.Direct3D11.MapMode.WriteDiscard, SharpDX.Direct3D11.MapFlags.None);
			SharpDX.Direct3D11.Texture2DDescription description = mtqro.Description;
			int num = 0;
			// num2 is the tightly packed row size in bytes; for example a 100-pixel-wide BGRA
			// texture gives 400.
			int num2 = description.Width * ((mtqro.Description.Format == SharpDX.DXGI.Format.B8G8R8A8_UNorm) ? 4 : 1);
			int rowPitch = dataBox.RowPitch;
			// When the driver pads rows, copying goes row by row: with 400-byte rows and a
			// RowPitch of 512, each row copies 400 bytes, then the destination advances 512 and
			// the source offset advances 400.
			if (0 < rowPitch - num2)
			{
				IntPtr intPtr = dataBox.DataPointer;
				int num3 = description.Height;
				for (int i = 0; i < num3; i++)
				{
					Marshal.Copy(source, num, intPtr, num2);
					intPtr += rowPitch;
					num += num2;
				}
			}
			else
			{
				// With no padding, the whole image is one contiguous block of Height times num2
				// bytes, copied in a single call.
				Marshal.Copy(source, 0, dataBox.DataPointer, description.Height * num2);
			}
			// The unmap is done inside the lock, before another thread can map the same resource.
			mtred.UnmapSubresource(mtqro, 0);
		}
	}

	/// <summary>
	/// Set the value for the matrix of the selected type.
	/// </summary>
	/// <param name="type">Type of the matrix.</param>
	/// <param name="value">Matrix to set.</param>
	public override void mudvt(jjkmb type, SharpDX.Matrix value)
	{
		// mtsgc and mtsgd each store their matrix and set a flag; neither flag is cleared here, so
		// once both have been set, every later update of either one recomputes the product.
		if (type == jjkmb.mtsgc)
		{
			mtqcl = value;
			mtqcn = true;
		}
		else if (type == jjkmb.mtsgd)
		{
			mtqcm = value;
			mtqco = true;
		}
		else if (type == jjkmb.mtsgm)
		{
			// mtsgm is stored transposed in mtrjw and returns at once, so it never triggers the
			// combined update below.
			mtrjw = SharpDX.Matrix.Transpose(value);
			return;
		}
		// The combined matrix is mtqcl times mtqcm in SharpDX order, then transposed, and mtrou
		// runs after mttty has its final value.
		if (mtqcn && mtqco)
		{
			mttty = mtqcl * mtqcm;
			mttty = SharpDX.Matrix.Transpose(mttty);
			mtrou();
		}
	}

	/// <summary>
	/// Sets view and projection matrices together.
	/// </summary>
	/// <param name="matrix">Combined view and projection matrix.</param>
	public override void muecv(SharpDX.Matrix matrix)
	{
		// Writes mttty directly from the given product and leaves mtqcl, mtqcm and their flags
		// alone, so a later mudvt call with both flags set replaces this value again.
		mttty = SharpDX.Matrix.Transpose(matrix);
		mtrou();
	}

	/// <summary>
	/// Set vsync to on or off.
	/// </summary>
	/// <param name="value">Vsync mode.</param>
	public override void mudvx(bool value)
	{
		// Only stores the requested vsync mode in m_bVSync.
		m_bVSync = value;
	}

	/// <summary>
	/// Keeps the first mesh of the list, disposes the others and clears the list,
	/// then shifts the kept mesh along x by the given offset.
	/// </summary>
	/// <param name="list">Meshes to process.</param>
	/// <param name="value">Offset along x.</param>
	/// <returns>The kept mesh, or null if there is none.</returns>
	public override jjksk mudyb(System.Collections.Generic.List<jjksk> list, float value)
	{
		// A null or empty list returns null without changing anything.
		if (list == null || list.Count == 0)
		{
			return null;
		}
		// When the first entry is null, null is returned before any entry is disposed or the list
		// is cleared.
		if (list[0] == null)
		{
			return null;
		}
		jjklc mesh = list[0] as jjklc;
		// A first mesh with mtrbb below 1 is disposed and the list cleared, returning null; here
		// only the first mesh is disposed.
		if (mesh.mtrbb < 1)
		{
			mesh.Dispose();
			list.Clear();
			return null;
		}
		// All entries after the first are disposed, so the caller must not use them after this
		// call.
		for (int i = 1; i < list.Count; i++)
		{
			jjklc other = list[i] as jjklc;
			other.Dispose();
		}
		list.Clear();
		// A zero offset returns the kept mesh with its vertices unchanged and no update flag set.
		if (value == 0f)
		{
			return mesh;
		}
		int num = 0;
		// Only the first non-null vertex array, in the order mtrac, mtqzt, mtqzv, mtqzy, mtqzw, is
		// shifted. Array elements are variables, so `+=` on a struct field changes the stored
		// vertex in place.
		if (mesh.mtrac != null)
		{
			num = mesh.mtrac.Length;
			for (int j = 0; j < num; j++)
			{
				// Example: with value 2.5, a vertex at X 10 moves to X 12.5.
				mesh.mtrac[j].X += value;
			}
			// The mtrac path sets mttrm instead of calling muect, which the other arrays use.
			mesh.mttrm = true;
		}
		else if (mesh.mtqzt != null)
		{
			num = mesh.mtqzt.Length;
			for (int k = 0; k < num; k++)
			{
				mesh.mtqzt[k].mtpzo += value;
			}
			mesh.muect();
		}
		else if (mesh.mtqzv != null)
		{
			num = mesh.mtqzv.Length;
			for (int l = 0; l < num; l++)
			{
				mesh.mtqzv[l].mtpzo += value;
			}
			mesh.muect();
		}
		else if (mesh.mtqzy != null)
		{
			num = mesh.mtqzy.Length;
			for (int m = 0; m < num; m++)
			{
				mesh.mtqzy[m].mtpzl.X += value;
			}
			mesh.muect();
		}
		else if (mesh.mtqzw != null)
		{
			num = mesh.mtqzw.Length;
			for (int n = 0; n < num; n++)
			{
				mesh.mtqzw[n].mtpzl.X += value;
			}
			mesh.muect();
		}
		return mesh;
	}

	/// <summary>
	/// Duplicate given mesh information and translate it by the given value.
	/// </summary>
	/// <param name="info">Mesh info to duplicate.</param>
	/// <param name="dx">Translation in axis x.</param>
	/// <param name="dy">Translation in axis y.</param>
	/// <returns>Resulting mesh info.</returns>
	public override jjksk mudxo(jjksk info, float dx, float dy)
	{
		// Anything that is not a jjklc, including null, gives null.
		jjklc source = info as jjklc;
		if (source == null)
		{
			return null;
		}
		info = null;
		// With no offset, the result of mtrdr is returned as it is.
		if (dx == 0f && dy == 0f)
		{
			return source.mtrdr();
		}
		jjklc copy = source.mtrdr();
		// TranslateMesh changes only the object mtrdr returned, not source.
		TranslateMesh(copy, dx, dy);
		return copy;
	}

	/// <summary>
	/// Adds dx and dy to the position of every vertex in the first non-null array, checked in the
	/// same order as mudyb. For example, dx 1 and dy -2 move a vertex from (3, 4) to (4, 2).
	/// </summary>
	private void TranslateMesh(jjklc mesh, float dx, float dy)
	{
		// Zero offsets return before any array is touched or any update is marked.
		if (dx == 0f && dy == 0f)
		{
			return;
		}
		int num = 0;
		if (mesh.mtrac != null)
		{
			num = mesh.mtrac.Length;
			for (int i = 0; i < num; i++)
			{
				mesh.mtrac[i].X += dx;
				mesh.mtrac[i].Y += dy;
			}
			// mtrac meshes are marked through mttrm and return early, so muect is not called for
			// them.
			mesh.mttrm = true;
			return;
		}
		if (mesh.mtqzt != null)
		{
			num = mesh.mtqzt.Length;
			for (int j = 0; j < num; j++)
			{
				// For these vertex types mtpzo receives dx and mtpzp receives dy.
				mesh.mtqzt[j].mtpzo += dx;
				mesh.mtqzt[j].mtpzp += dy;
			}
		}
		else if (mesh.mtqzv != null)
		{
			num = mesh.mtqzv.Length;
			for (int k = 0; k < num; k++)
			{
				mesh.mtqzv[k].mtpzo += dx;
				mesh.mtqzv[k].mtpzp += dy;
			}
		}
		else if (mesh.mtqzy != null)
		{
			num = mesh.mtqzy.Length;
			for (int l = 0; l < num; l++)
			{
				// These vertex types hold their position in mtpzl, whose X and Y are shifted
				// directly.
				mesh.mtqzy[l].mtpzl.X += dx;
				mesh.mtqzy[l].mtpzl.Y += dy;
			}
		}
		else if (mesh.mtqzw != null)
		{
			num = mesh.mtqzw.Length;
			for (int n = 0; n < num; n++)
			{
				mesh.mtqzw[n].mtpzl.X += dx;
				mesh.mtqzw[n].mtpzl.Y += dy;
			}
		}
		// muect runs for every mesh that reaches this point, even when none of the four arrays was
		// present.
		mesh.muect();
	}
}

/*
 * Sets up the Direct3D 11 side of tavum's rendering engine through SharpDX, covering sampler
 * filter mapping, texture uploads, matrix state, mesh offsetting and per-frame setup. Three lookup
 * methods take a sampler description's current Filter and one TextureFilter setting and return a
 * new Filter, each mostly changing one part of the filter. Texture writes map subresource 0 of a
 * texture's rbfbk under a lock on the device context rbfnz, the same context that rbrar uses to
 * bind targets, viewport and shaders. Matrix setters keep rbemi and rbemj with two flags and
 * rebuild rbics, then call rbfyp, once both have arrived. Mesh methods pick a tavuf's first
 * non-null array in a fixed order, shift its positions in place and mark the mesh through rbiag or
 * rbrfh.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using SharpDX.Direct3D11;
using SharpDX.Direct3D;
using SharpDX.DXGI;
using SharpDX.Mathematics.Interop;
using SharpDX;
using ElvaRo;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;

internal partial class tavum
	: RenderingEngineBase
	, tavwt
{
	/// <summary>
	/// Changes the minification part of the current filter and keeps the other parts. Linear makes
	/// it linear, Point and None make it point, Anisotropic always returns Anisotropic, and any
	/// other TextureFilter value throws. Example: MinMagPointMipLinear with Linear gives
	/// MinLinearMagPointMipLinear. With Point or None, several rows return MinMagMipPoint outright.
	/// For instance, MinPointMagLinearMipPoint with Point gives MinMagMipPoint.
	/// </summary>
	Filter rbgag(SamplerStateDescription description, TextureFilter filter)
	{
		if (description.Filter == Filter.MinLinearMagMipPoint)
		{
			if (filter == TextureFilter.Anisotropic) { return Filter.Anisotropic; }
			if (filter == TextureFilter.Linear) { return Filter.MinLinearMagMipPoint; }
			if (filter == TextureFilter.None) { return Filter.MinMagMipPoint; }
			if (filter == TextureFilter.Point) { return Filter.MinMagMipPoint; }
			// Only the four listed TextureFilter values are handled here. The message puts the
			// rejected value's name between two strings from tawgm.rbqwg.
			throw new Exception(tawgm.rbqwg(54666) + filter.ToString() + tawgm.rbqwg(54552));
		}
		if (description.Filter == Filter.MinLinearMagPointMipLinear)
		{
			if (filter == TextureFilter.Anisotropic) { return Filter.Anisotropic; }
			if (filter == TextureFilter.Linear) { return Filter.MinLinearMagPointMipLinear; }
			if (filter == TextureFilter.None) { return Filter.MinMagMipPoint; }
			if (filter == TextureFilter.Point) { return Filter.MinMagMipPoint; }
			throw new Exception(tawgm.rbqwg(54666) + filter.ToString() + tawgm.rbqwg(54552));
		}
		if (description.Filter == Filter.MinMagLinearMipPoint)
		{
			if (filter == TextureFilter.Anisotropic) { return Filter.Anisotropic; }
			if (filter == TextureFilter.Linear) { return Filter.MinMagLinearMipPoint; }
			if (filter == TextureFilter.None) { return Filter.MinPointMagLinearMipPoint; }
			if (filter == TextureFilter.Point) { return Filter.MinPointMagLinearMipPoint; }
			throw new Exception(tawgm.rbqwg(54666) + filter.ToString() + tawgm.rbqwg(54552));
		}
		if (description.Filter == Filter.MinMagMipLinear)
		{
			if (filter == TextureFilter.Anisotropic) { return Filter.Anisotropic; }
			if (filter == TextureFilter.Linear) { return Filter.MinMagMipLinear; }
			if (filter == TextureFilter.None) { return Filter.MinPointMagMipLinear; }
			if (filter == TextureFilter.Point) { return Filter.MinPointMagMipLinear; }
			throw new Exception(tawgm.rbqwg(54666) + filter.ToString() + tawgm.rbqwg(54552));
		}
		if (description.Filter == Filter.MinMagMipPoint)
		{
			if (filter == TextureFilter.Anisotropic) { return Filter.Anisotropic; }
			if (filter == TextureFilter.Linear) { return Filter.MinLinearMagMipPoint; }
			if (filter == TextureFilter.None) { return Filter.MinMagMipPoint; }
			if (filter == TextureFilter.Point) { return Filter.MinMagMipPoint; }
			throw new Exception(tawgm.rbqwg(54666) + filter.ToString() + tawgm.rbqwg(54552));
		}
		if (description.Filter == Filter.MinMagPointMipLinear)
		{
			if (filter == TextureFilter.Anisotropic) { return Filter.Anisotropic; }
			if (filter == TextureFilter.Linear) { return Filter.MinLinearMagPointMipLinear; }
			if (filter == TextureFilter.None) { return Filter.MinMagMipPoint; }
			if (filter == TextureFilter.Point) { return Filter.MinMagMipPoint; }
			throw new Exception(tawgm.rbqwg(54666) + filter.ToString() + tawgm.rbqwg(54552));
		}
		if (description.Filter == Filter.MinPointMagLinearMipPoint)
		{
			if (filter == TextureFilter.Anisotropic) { return Filter.Anisotropic; }
			if (filter == TextureFilter.Linear) { return Filter.MinMagLinearMipPoint; }
			if (filter == TextureFilter.None) { return Filter.MinMagMipPoint; }
			if (filter == TextureFilter.Point) { return Filter.MinMagMipPoint; }
			throw new Exception(tawgm.rbqwg(54666) + filter.ToString() + tawgm.rbqwg(54552));
		}
		if (description.Filter == Filter.MinPointMagMipLinear)
		{
			if (filter == TextureFilter.Anisotropic) { return Filter.Anisotropic; }
			if (filter == TextureFilter.Linear) { return Filter.MinMagMipLinear; }
			if (filter == TextureFilter.None) { return Filter.MinPointMagMipLinear; }
			if (filter == TextureFilter.Point) { return Filter.MinPointMagMipLinear; }
			throw new Exception(tawgm.rbqwg(54666) + filter.ToString() + tawgm.rbqwg(54552));
		}
		// An anisotropic current filter is treated as fully linear. Linear gives MinMagMipLinear,
		// and Point or None give MinPointMagMipLinear.
		if (description.Filter == Filter.Anisotropic)
		{
			if (filter == TextureFilter.Anisotropic) { return Filter.Anisotropic; }
			if (filter == TextureFilter.Linear) { return Filter.MinMagMipLinear; }
			if (filter == TextureFilter.None) { return Filter.MinPointMagMipLinear; }
			if (filter == TextureFilter.Point) { return Filter.MinPointMagMipLinear; }
			throw new Exception(tawgm.rbqwg(54666) + filter.ToString() + tawgm.rbqwg(54552));
		}
		// A current filter outside these nine, such as a comparison filter, falls through to
		// MinMagMipPoint. In that case the filter argument is not looked at.
		return Filter.MinMagMipPoint;
	}
	/// <summary>
	/// Follows the same scheme as rbgag, but for the magnification part. Linear makes magnification
	/// linear and Point or None make it point, while minification and mip are kept. Example:
	/// MinLinearMagPointMipLinear with Linear gives MinMagMipLinear. MinMagMipLinear with Point
	/// gives MinLinearMagPointMipLinear.
	/// </summary>
	Filter rbgah(SamplerStateDescription description, TextureFilter filter)
	{
		if (description.Filter == Filter.MinLinearMagMipPoint)
		{
			if (filter == TextureFilter.Anisotropic) { return Filter.Anisotropic; }
			if (filter == TextureFilter.Linear) { return Filter.MinMagLinearMipPoint; }
			if (filter == TextureFilter.None) { return Filter.MinLinearMagMipPoint; }
			if (filter == TextureFilter.Point) { return Filter.MinLinearMagMipPoint; }
			throw new Exception(tawgm.rbqwg(54495) + filter.ToString() + tawgm.rbqwg(54519));
		}
		if (description.Filter == Filter.MinLinearMagPointMipLinear)
		{
			if (filter == TextureFilter.Anisotropic) { return Filter.Anisotropic; }
			if (filter == TextureFilter.Linear) { return Filter.MinMagMipLinear; }
			if (filter == TextureFilter.None) { return Filter.MinLinearMagPointMipLinear; }
			if (filter == TextureFilter.Point) { return Filter.MinLinearMagPointMipLinear; }
			throw new Exception(tawgm.rbqwg(54495) + filter.ToString() + tawgm.rbqwg(54519));
		}
		if (description.Filter == Filter.MinMagLinearMipPoint)
		{
			if (filter == TextureFilter.Anisotropic) { return Filter.Anisotropic; }
			if (filter == TextureFilter.Linear) { return Filter.MinMagLinearMipPoint; }
			if (filter == TextureFilter.None) { return Filter.MinLinearMagMipPoint; }
			if (filter == TextureFilter.Point) { return Filter.MinLinearMagMipPoint; }
			throw new Exception(tawgm.rbqwg(54495) + filter.ToString() + tawgm.rbqwg(54519));
		}
		if (description.Filter == Filter.MinMagMipLinear)
		{
			if (filter == TextureFilter.Anisotropic) { return Filter.Anisotropic; }
			if (filter == TextureFilter.Linear) { return Filter.MinMagMipLinear; }
			if (filter == TextureFilter.None) { return Filter.MinLinearMagPointMipLinear; }
			if (filter == TextureFilter.Point) { return Filter.MinLinearMagPointMipLinear; }
			throw new Exception(tawgm.rbqwg(54495) + filter.ToString() + tawgm.rbqwg(54519));
		}
		if (description.Filter == Filter.MinMagMipPoint)
		{
			if (filter == TextureFilter.Anisotropic) { return Filter.Anisotropic; }
			if (filter == TextureFilter.Linear) { return Filter.MinPointMagLinearMipPoint; }
			if (filter == TextureFilter.None) { return Filter.MinMagMipPoint; }
			if (filter == TextureFilter.Point) { return Filter.MinMagMipPoint; }
			throw new Exception(tawgm.rbqwg(54495) + filter.ToString() + tawgm.rbqwg(54519));
		}
		if (description.Filter == Filter.MinMagPointMipLinear)
		{
			if (filter == TextureFilter.Anisotropic) { return Filter.Anisotropic; }
			if (filter == TextureFilter.Linear) { return Filter.MinPointMagMipLinear; }
			if (filter == TextureFilter.None) { return Filter.MinMagPointMipLinear; }
			if (filter == TextureFilter.Point) { return Filter.MinMagPointMipLinear; }
			throw new Exception(tawgm.rbqwg(54495) + filter.ToString() + tawgm.rbqwg(54519));
		}
		if (description.Filter == Filter.MinPointMagLinearMipPoint)
		{
			if (filter == TextureFilter.Anisotropic) { return Filter.Anisotropic; }
			if (filter == TextureFilter.Linear) { return Filter.MinPointMagLinearMipPoint; }
			if (filter == TextureFilter.None) { return Filter.MinMagMipPoint; }
			if (filter == TextureFilter.Point) { return Filter.MinMagMipPoint; }
			throw new Exception(tawgm.rbqwg(54495) + filter.ToString() + tawgm.rbqwg(54519));
		}
		if (description.Filter == Filter.MinPointMagMipLinear)
		{
			if (filter == TextureFilter.Anisotropic) { return Filter.Anisotropic; }
			if (filter == TextureFilter.Linear) { return Filter.MinPointMagMipLinear; }
			if (filter == TextureFilter.None) { return Filter.MinMagPointMipLinear; }
			if (filter == TextureFilter.Point) { return Filter.MinMagPointMipLinear; }
			throw new Exception(tawgm.rbqwg(54495) + filter.ToString() + tawgm.rbqwg(54519));
		}
		// From Anisotropic, Linear yields MinPointMagLinearMipPoint, so only magnification stays
		// linear. Point or None fall all the way to MinMagMipPoint.
		if (description.Filter == Filter.Anisotropic)
		{
			if (filter == TextureFilter.Anisotropic) { return Filter.Anisotropic; }
			if (filter == TextureFilter.Linear) { return Filter.MinPointMagLinearMipPoint; }
			if (filter == TextureFilter.None) { return Filter.MinMagMipPoint; }
			if (filter == TextureFilter.Point) { return Filter.MinMagMipPoint; }
			throw new Exception(tawgm.rbqwg(54495) + filter.ToString() + tawgm.rbqwg(54519));
		}
		return Filter.MinMagMipPoint;
	}
	/// <summary>
	/// Follows the same scheme for the mip part. Linear makes mip filtering linear and Point or
	/// None make it point, while minification and magnification are kept. Example: MinMagMipPoint
	/// with Linear gives MinMagPointMipLinear. MinMagMipLinear with None gives
	/// MinMagLinearMipPoint.
	/// </summary>
	Filter rbgai(SamplerStateDescription description, TextureFilter filter)
	{
		if (description.Filter == Filter.MinLinearMagMipPoint)
		{
			if (filter == TextureFilter.Anisotropic) { return Filter.Anisotropic; }
			if (filter == TextureFilter.Linear) { return Filter.MinLinearMagPointMipLinear; }
			if (filter == TextureFilter.None) { return Filter.MinLinearMagMipPoint; }
			if (filter == TextureFilter.Point) { return Filter.MinLinearMagMipPoint; }
			throw new Exception(tawgm.rbqwg(54497) + filter.ToString() + tawgm.rbqwg(54413));
		}
		if (description.Filter == Filter.MinLinearMagPointMipLinear)
		{
			if (filter == TextureFilter.Anisotropic) { return Filter.Anisotropic; }
			if (filter == TextureFilter.Linear) { return Filter.MinLinearMagPointMipLinear; }
			if (filter == TextureFilter.None) { return Filter.MinLinearMagMipPoint; }
			if (filter == TextureFilter.Point) { return Filter.MinLinearMagMipPoint; }
			throw new Exception(tawgm.rbqwg(54497) + filter.ToString() + tawgm.rbqwg(54413));
		}
		if (description.Filter == Filter.MinMagLinearMipPoint)
		{
			if (filter == TextureFilter.Anisotropic) { return Filter.Anisotropic; }
			if (filter == TextureFilter.Linear) { return Filter.MinMagMipLinear; }
			if (filter == TextureFilter.None) { return Filter.MinMagLinearMipPoint; }
			if (filter == TextureFilter.Point) { return Filter.MinMagLinearMipPoint; }
			throw new Exception(tawgm.rbqwg(54497) + filter.ToString() + tawgm.rbqwg(54413));
		}
		if (description.Filter == Filter.MinMagMipLinear)
		{
			if (filter == TextureFilter.Anisotropic) { return Filter.Anisotropic; }
			if (filter == TextureFilter.Linear) { return Filter.MinMagMipLinear; }
			if (filter == TextureFilter.None) { return Filter.MinMagLinearMipPoint; }
			if (filter == TextureFilter.Point) { return Filter.MinMagLinearMipPoint; }
			throw new Exception(tawgm.rbqwg(54497) + filter.ToString() + tawgm.rbqwg(54413));
		}
		if (description.Filter == Filter.MinMagMipPoint)
		{
			if (filter == TextureFilter.Anisotropic) { return Filter.Anisotropic; }
			if (filter == TextureFilter.Linear) { return Filter.MinMagPointMipLinear; }
			if (filter == TextureFilter.None) { return Filter.MinMagMipPoint; }
			if (filter == TextureFilter.Point) { return Filter.MinMagMipPoint; }
			throw new Exception(tawgm.rbqwg(54497) + filter.ToString() + tawgm.rbqwg(54413));
		}
		if (description.Filter == Filter.MinMagPointMipLinear)
		{
			if (filter == TextureFilter.Anisotropic) { return Filter.Anisotropic; }
			if (filter == TextureFilter.Linear) { return Filter.MinMagPointMipLinear; }
			if (filter == TextureFilter.None) { return Filter.MinMagMipPoint; }
			if (filter == TextureFilter.Point) { return Filter.MinMagMipPoint; }
			throw new Exception(tawgm.rbqwg(54497) + filter.ToString() + tawgm.rbqwg(54413));
		}
		if (description.Filter == Filter.MinPointMagLinearMipPoint)
		{
			if (filter == TextureFilter.Anisotropic) { return Filter.Anisotropic; }
			if (filter == TextureFilter.Linear) { return Filter.MinPointMagMipLinear; }
			if (filter == TextureFilter.None) { return Filter.MinPointMagLinearMipPoint; }
			if (filter == TextureFilter.Point) { return Filter.MinPointMagLinearMipPoint; }
			throw new Exception(tawgm.rbqwg(54497) + filter.ToString() + tawgm.rbqwg(54413));
		}
		if (description.Filter == Filter.MinPointMagMipLinear)
		{
			if (filter == TextureFilter.Anisotropic) { return Filter.Anisotropic; }
			if (filter == TextureFilter.Linear) { return Filter.MinPointMagMipLinear; }
			if (filter == TextureFilter.None) { return Filter.MinPointMagLinearMipPoint; }
			if (filter == TextureFilter.Point) { return Filter.MinPointMagLinearMipPoint; }
			throw new Exception(tawgm.rbqwg(54497) + filter.ToString() + tawgm.rbqwg(54413));
		}
		// Unlike the other two mappings, an anisotropic current filter stays Anisotropic whatever
		// filter is passed. It never reaches a throw.
		if (description.Filter == Filter.Anisotropic)
		{
			return Filter.Anisotropic;
		}
		return Filter.MinMagMipPoint;
	}

	/// <summary>
	/// The body is empty, so calls through this override change no sampler state.
	/// </summary>
	public override void rbqxo(int slot, ElvaRo.RenderingDefinitions.SamplerState samplerState, int filter)
	{
	}

	public override void rbrbq(bool enabled)
	{
		rbepg = enabled;
	}
	/// <summary>
	/// A negative index clears rbfuk. Otherwise rbfuk takes the entry from rbhoj.rbhzr, and a
	/// result that is not a tavur also leaves it null through the as cast.
	/// </summary>
	public override void rbqyl(int stage, int textureIndex)
	{
		if (textureIndex < 0)
		{
			rbfuk = null;
		}
		else
		{
			rbfuk = rbhoj.rbhzr(textureIndex) as tavur;
		}
	}


	/// <summary>
	/// width and height are not passed on. Row size and row count come from the texture's own
	/// description in the private overload.
	/// </summary>
	public override void rbeuv(int textureIndex, byte[] data, int width, int height)
	{
		rbeuv(rbhoj.rbhzr(textureIndex) as tavur, data);
	}
	/// <summary>
	/// Copies data into subresource 0 of the texture's rbfbk as tightly packed rows, one row of
	/// texels after another.
	/// </summary>
	void rbeuv(tavur texture, byte[] data)
	{
		// A tavur without rbfbk is skipped, and nothing is written.
		if (texture.rbfbk == null)
		{
			return;
		}
		Texture2D target = texture.rbfbk;
		// Map, copy and Unmap all run under the lock on rbfnz. Other code that locks the same
		// context therefore cannot use it between Map and Unmap.
		lock (rbfnz)
		{
			// WriteDiscard hands back memory whose old contents are gone, so every row is
			// rewritten below. Direct3D 11 accepts this map mode only on a dynamic texture with
			// CPU write access.
			DataBox box = rbfnz.MapSubresource(target, 0, SharpDX.Direct3D11.MapMode.WriteDiscard, SharpDX.Direct3D11.MapFlags.None);
			Texture2DDescription description = target.Description;
			int offset = 0;
			// Each texel takes four bytes for B8G8R8A8_UNorm and one byte for any other format.
			// For example, width 256 in BGRA gives 1024 bytes per row.
			int rowBytes = description.Width * (texture.rbfbk.Description.Format == SharpDX.DXGI.Format.B8G8R8A8_UNorm ? 4 : 1);
			int rowPitch = box.RowPitch;
			// When the driver pads rows, each row is copied on its own. For example, with RowPitch
			// 1280 and 1024 row bytes, the destination advances by 1280 and the source by 1024,
			// leaving the padding untouched. data must hold at least Height times rowBytes bytes,
			// or Marshal.Copy throws.
			if (0 < (rowPitch - rowBytes))
			{
				IntPtr pointer = box.DataPointer;
				int rows = description.Height;
				for (int row = 0; (row < rows); row = (row + 1))
				{
					Marshal.Copy(data, offset, pointer, rowBytes);
					pointer = (pointer + rowPitch);
					offset = (offset + rowBytes);
				}
			}
			else
			{
				// Without padding the rows are contiguous, so one copy of Height times rowBytes
				// bytes fills the whole subresource.
				Marshal.Copy(data, 0, box.DataPointer, (description.Height * rowBytes));
			}
			rbfnz.UnmapSubresource(target, 0);
		}
	}


	/// <summary>
	/// Keeps two matrices and combines them into rbics. rbgpq fills rbemi and rbgpr fills rbemj,
	/// each setting its own flag.
	/// </summary>
	public override void rbqyg(tavve transformType, Matrix matrix)
	{
		if (transformType == tavve.rbgpq)
		{
			rbemi = matrix;
			rbemk = true;
		}
		else if (transformType == tavve.rbgpr)
		{
			rbemj = matrix;
			rbeml = true;
		}
		else if (transformType == tavve.rbgqa)
		{
			// rbgqa only stores its transposed matrix in rbfts and returns. It touches neither
			// flag and does not recompute rbics.
			rbfts = Matrix.Transpose(matrix);
			return;
		}
		// Nothing is combined until rbgpq and rbgpr have each been set once. The flags are never
		// cleared here, so after that every call rebuilds rbics, even one with another transform
		// type.
		if (rbemk && rbeml)
		{
			// rbics becomes the transpose of rbemi times rbemj. rbfyp runs only after that
			// transpose is in place.
			rbics = Matrix.Multiply(rbemi, rbemj);
			rbics = Matrix.Transpose(rbics);
			rbfyp();
		}
	}
	/// <summary>
	/// Sets rbics directly and leaves the flags alone. Once both flags are set, a later rbgpq or
	/// rbgpr call through rbqyg replaces this value with the product again.
	/// </summary>
	public override void rbrfj(Matrix matrix)
	{
		rbics = Matrix.Transpose(matrix);
		rbfyp();
	}


	public override void rbqyk(bool vSync)
	{
		m_bVSync = vSync;
	}


	public override tawbn rbrao(List<tawbn> meshes, float offsetX)
	{
		// A null list, an empty list or a null first entry returns null and leaves the list as it
		// is.
		if (meshes == null || meshes.Count == 0 || meshes[0] == null)
		{
			return null;
		}
		// If the first mesh has rbfkx below 1, it is disposed, the list is emptied and null comes
		// back.
		if ((meshes[0] as tavuf).rbfkx < 1)
		{
			(meshes[0] as tavuf).Dispose();
			meshes.Clear();
			return null;
		}
		tavuf first = meshes[0] as tavuf;
		// Only the first mesh is kept. Every later entry is disposed, and the list is emptied.
		for (int i = 1; i < meshes.Count; i++)
		{
			(meshes[i] as tavuf).Dispose();
		}
		meshes.Clear();
		// A zero offset returns the first mesh unchanged.
		if (offsetX == 0f)
		{
			return first;
		}

		int count = 0;
		// Only the first non-null array, in the order rbfjy, rbfjp, rbfjr, rbfju, rbfjs, is
		// shifted, and only along X. For example, offsetX 2.5 moves an entry with X 10 to 12.5.
		if (first.rbfjy != null)
		{
			for (int j = 0; j < first.rbfjy.Length; j++)
			{
				first.rbfjy[j].X += offsetX;
			}
			// Changes to rbfjy are marked through rbiag. The other arrays call rbrfh after their
			// loop instead.
			first.rbiag = true;
		}
		else if (first.rbfjp != null)
		{
			count = first.rbfjp.Length;
			for (int k = 0; k < count; k++)
			{
				first.rbfjp[k].rbejo += offsetX;
			}
			first.rbrfh();
		}
		else if (first.rbfjr != null)
		{
			count = first.rbfjr.Length;
			for (int l = 0; l < count; l++)
			{
				first.rbfjr[l].rbejo += offsetX;
			}
			first.rbrfh();
		}
		else if (first.rbfju != null)
		{
			count = first.rbfju.Length;
			for (int m = 0; m < count; m++)
			{
				first.rbfju[m].rbejm.X += offsetX;
			}
			first.rbrfh();
		}
		else if (first.rbfjs != null)
		{
			count = first.rbfjs.Length;
			for (int n = 0; n < count; n++)
			{
				first.rbfjs[n].rbejm.X += offsetX;
			}
			first.rbrfh();
		}
		return first;
	}
	/// <summary>
	/// Returns a new mesh from rbfnn, shifted by rberr when either offset is non-zero; a null or
	/// non-tavuf input gives null. Setting mesh to null changes only the local parameter, not the
	/// caller's variable.
	/// </summary>
	public override tawbn rbrab(tawbn mesh, float offsetX, float offsetY)
	{
		tavuf source = mesh as tavuf;
		if (source == null)
		{
			return null;
		}
		mesh = null;
		if (offsetX == 0f && offsetY == 0f)
		{
			return source.rbfnn();
		}
		tavuf copy = source.rbfnn();
		rberr(copy, offsetX, offsetY);
		return copy;
	}


	/// <summary>
	/// Shifts X and Y of one array of mesh in place, choosing the array in the same order as rbrao.
	/// For example, offsets (3, -1) turn a point at (5, 5) into (8, 4).
	/// </summary>
	void rberr(tavuf mesh, float offsetX, float offsetY)
	{
		if (offsetX == 0f && offsetY == 0f)
		{
			return;
		}
		int count = 0;
		if (mesh.rbfjy != null)
		{
			count = mesh.rbfjy.Length;
			for (int i = 0; i < count; i++)
			{
				mesh.rbfjy[i].X += offsetX;
				mesh.rbfjy[i].Y += offsetY;
			}
			// rbfjy is flagged through rbiag, and the method returns before rbrfh.
			mesh.rbiag = true;
			return;
		}
		if (mesh.rbfjp != null)
		{
			count = mesh.rbfjp.Length;
			for (int j = 0; j < count; j++)
			{
				mesh.rbfjp[j].rbejo += offsetX;
				mesh.rbfjp[j].rbejp += offsetY;
			}
		}
		else if (mesh.rbfjr != null)
		{
			count = mesh.rbfjr.Length;
			for (int k = 0; k < count; k++)
			{
				mesh.rbfjr[k].rbejo += offsetX;
				mesh.rbfjr[k].rbejp += offsetY;
			}
		}
		else if (mesh.rbfju != null)
		{
			count = mesh.rbfju.Length;
			for (int l = 0; l < count; l++)
			{
				mesh.rbfju[l].rbejm.X += offsetX;
				mesh.rbfju[l].rbejm.Y += offsetY;
			}
		}
		else if (mesh.rbfjs != null)
		{
			count = mesh.rbfjs.Length;
			for (int n = 0; n < count; n++)
			{
				mesh.rbfjs[n].rbejm.X += offsetX;
				mesh.rbfjs[n].rbejm.Y += offsetY;
			}
		}
		// Reached for the other four arrays, and also when all five arrays are null.
		mesh.rbrfh();
	}
	/// <summary>
	/// Prepares state for a new frame drawn at the back buffer size m_iBackBufferW by
	/// m_iBackBufferH.
	/// </summary>
	public override void rbrar(bool clear)
	{
		rbfvv = true;
		// rbfqb is created on first use and reset with rbhrl afterwards, so the same instance is
		// reused across frames.
		if (rbfqb == null)
		{
			rbfqb = new tawaj();
		}
		else
		{
			rbfqb.rbhrl();
		}
		if (rbfus != null)
		{
			// rbfus receives the current FrameCount before rbfgu runs.
			rbfus.rbfha(FrameCount);
			rbfus.rbfgu();
		}
		rbgao(this.m_iBackBufferW, this.m_iBackBufferH);
		rbfyp();
		rbfyq
		(
			1f,
			default(PointFloat),
			true,
			0,
			1f,
			true,
			0
		);
		// rbfok is bound to geometry shader constant slot 0 only when rbfqq or rbfqr exists. In
		// Direct3D 11 this constant buffer binding stays in place even though the shader itself is
		// unbound at the end.
		if (rbfqq != null || rbfqr != null)
		{
			rbfnz.GeometryShader.SetConstantBuffer(0, rbfok);
		}
		// If rbfyh rejects rbfpd for the back buffer size, a replacement from rbgam is installed
		// through rbgaf. rbrdi uses the same rbfyh check on textures.
		if (!rbfyh(rbfpd, this.m_iBackBufferW, this.m_iBackBufferH))
		{
			rbgaf(rbgam(this.m_iBackBufferW, this.m_iBackBufferH));
		}
		rbfnz.OutputMerger.SetRenderTargets(rbfoa);
		// The viewport origin comes from rbfpg, while its size is always the full back buffer,
		// with a depth range of 0 to 1.
		rbfnz.Rasterizer.SetViewport(rbfpg.X, rbfpg.Y, this.m_iBackBufferW, this.m_iBackBufferH, 0f, 1f);
		rbfpz = true;
		// These fields are put back to Undefined, null or -1 on every call. No value from the
		// previous frame carries over in them.
		this.rbfvb = PrimitiveTopology.Undefined;
		this.rbfvc = null;
		this.rbfvd.Width = -1f;
		this.rbfve.rbejy = -1F;
		this.rbfvf = null;
		this.rbfvg = null;
		this.rbfvi = null;
		this.rbfvj = null;
		this.rbfvh = null;
		// No geometry shader stays bound at the start of the frame.
		this.rbfnz.GeometryShader.Set(null);
	}

	public override bool rbrca()
	{
		return false;
	}

	/// <summary>
	/// For a tavuf, rbgbf may replace source through ref, and rbfke of the resulting mesh is
	/// returned. Any other input gives null.
	/// </summary>
	public override object rbrbl(object context, tawbn mesh, bool flag)
	{
		tavuf source = mesh as tavuf;
		if (source != null)
		{
			rbgbf(ref source);
			return source.rbfke;
		}
		return null;
	}
	/// <summary>
	/// Works the same as rbrbg, except that the index is discarded.
	/// </summary>
	public override object rbrbk(object context, tawbn mesh, bool flag)
	{
		int index;
		return rbrbg(context, mesh, flag, out index);
	}

	/// <summary>
	/// The return value is always null, so the real output is index. index stays -1 for a mesh that
	/// is not a tavuf, and otherwise is rbfkm read after rbery.
	/// </summary>
	public override object rbrbg(object context, tawbn mesh, bool flag, out int index)
	{
		tavuf source = mesh as tavuf;
		index = -1;
		if (source != null)
		{
			// rbiaf is set true exactly when rbfho is null. rbrfh then runs before rbery, which
			// receives the mesh by ref with false.
			source.rbiaf = (source.rbfho == null);
			source.rbrfh();
			this.rbery(ref source, false);
			index = source.rbfkm;
			return null;
		}
		return null;
	}

	public override bool rbqxj()
	{
		return false;
	}

	public override void rbrdg(object context, int[][] data, int width, int height, bool flag, int[,] map)
	{
	}
	/// <summary>
	/// textureIndex stays -1 unless three conditions hold: the mesh is a tavuf, its rbeke is
	/// non-negative, and that texture's rbfbk passes rbfyh for the given width and height.
	/// </summary>
	public override void rbrdi(tawbn mesh, out int textureIndex, int width, int height)
	{
		tavuf source = mesh as tavuf;
		textureIndex = -1;
		if (source != null)
		{
			if (0 <= source.rbeke)
			{
				tavur texture = rbhoj.rbhzr(source.rbeke) as tavur;
				if (this.rbfyh(texture.rbfbk, width, height))
				{
					textureIndex = source.rbeke;
				}
			}
		}
	}
}

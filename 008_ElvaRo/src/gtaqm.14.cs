/*
 * Draws rectangles through a dedicated pixel-shader pass and fills Direct3D 11 buffers with
 * vertex, index and series data. The rectangle path builds blend and depth states, binds shaders,
 * a sampler and three shader resources, and draws a four-vertex strip. It then restores the saved
 * blend description and unbinds those resources. Triangles can be depth-keyed against a view point
 * in parallel, with their indices or vertices reordered to match, and a merge routine interleaves
 * already sorted runs of keys. Series and line writers map a buffer with write-discard, fill it
 * through raw pointers in a fixed per-vertex layout and unmap it, always while holding a lock on
 * the device context.
 */
#define QA_CHECKS

using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using ElvaRo.RenderingDefinitions;
using SharpDX;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using Buffer = SharpDX.Direct3D11.Buffer;
using MapFlags = SharpDX.Direct3D11.MapFlags;
using MapMode = SharpDX.Direct3D11.MapMode;
using PrimitiveTopology = SharpDX.Direct3D.PrimitiveTopology;
using RectangleRD = ElvaRo.RenderingDefinitions.RectangleRD;

internal partial class gtaqm : ElvaRo.RenderingEngine.RenderingEngineBase, gtast
{
	/// <summary>
	/// Draws a rectangle with the multi-channel pixel shader.
	/// </summary>
	/// <param name="rectangle">Rectangle to draw.</param>
	public override void xwzkc(RectangleRD rectangle)
	{
		xwzal();
		// The current blend description is kept in fcwka and a copy from ceige is edited, so the
		// caller's description can be put back at the end of the method.
		fcwka = fcwcu;
		fcwcu = ceige(fcwcu);

		// Blend State
		// Disable Independent blending for all render targets (all 8); i.e. use RenderTarget[0] for all 8
		fcwcu.IndependentBlendEnable = false;
		// Standard alpha blending on target 0 for colour and alpha: result = source * sourceAlpha
		// + destination * (1 - sourceAlpha); e.g. a source alpha of 0.25 keeps 75% of what is
		// already there.
		fcwcu.RenderTarget[0].IsBlendEnabled = true;
		fcwcu.RenderTarget[0].BlendOperation = BlendOperation.Add;
		fcwcu.RenderTarget[0].AlphaBlendOperation = BlendOperation.Add;
		fcwcu.RenderTarget[0].SourceBlend = BlendOption.SourceAlpha;
		fcwcu.RenderTarget[0].SourceAlphaBlend = BlendOption.SourceAlpha;
		fcwcu.RenderTarget[0].DestinationBlend = BlendOption.InverseSourceAlpha;
		fcwcu.RenderTarget[0].DestinationAlphaBlend = BlendOption.InverseSourceAlpha;
		fcwcu.RenderTarget[0].RenderTargetWriteMask = ColorWriteMaskFlags.All;

		// With independent blending off, Direct3D applies target 0's settings to every target, so
		// these two lines do not change the result.
		fcwcu.RenderTarget[1].IsBlendEnabled = false;
		fcwcu.RenderTarget[2].IsBlendEnabled = false;

		// The previous state object is disposed before it is replaced. fcwjn records the new state
		// as bound, and fcwcw stays false until the end of the draw.
		if (fcwcv != null) fcwcv.Dispose();
		fcwcv = new BlendState(fcwbx, fcwcu);
		gtaql.dhdbn(fcwcv, fcwax);
		fcwax.OutputMerger.SetBlendState(fcwcv, null, -1);
		fcwjn = fcwcv;
		fcwcw = false;

		xwzim(gtaqz.kexvo, true);
		xwzim<gtarb>(gtaqz.kexvw, gtarb.dlhnm);
		xwzic(rectangle);

		// Depth stencil state
		DepthStencilStateDescription depthDesc = new DepthStencilStateDescription();

		// Stencil faces and masks are carried over from the current state before it is released;
		// the depth test, depth writes and the stencil switch are then set explicitly.
		if (fcwbg != null)
		{
			DepthStencilStateDescription previousDesc = fcwbg.Description;
			depthDesc.BackFace = previousDesc.BackFace;
			depthDesc.FrontFace = previousDesc.FrontFace;
			depthDesc.IsStencilEnabled = previousDesc.IsStencilEnabled;
			depthDesc.StencilReadMask = previousDesc.StencilReadMask;
			depthDesc.StencilWriteMask = previousDesc.StencilWriteMask;
			hnqcv(ref fcwbg);
		}

		depthDesc.DepthComparison = Comparison.LessEqual;
		depthDesc.DepthWriteMask = DepthWriteMask.All;
		depthDesc.IsDepthEnabled = true;
		depthDesc.IsStencilEnabled = false;

		hnqcv(ref fcwbg);
		fcwbg = new DepthStencilState(fcwbx, depthDesc);

		fcwax.OutputMerger.SetDepthStencilState(fcwbg, 1);
		// In SharpDX's argument order, fcwhi is the depth-stencil view and fcway the render
		// target.
		fcwax.OutputMerger.SetRenderTargets(fcwhi, fcway);

		// The sampler is rebuilt if it is missing or disposed. Slot 0 is then set to linear
		// filtering, with gtard.uoavv addressing on U and V.
		if (fcwbh == null || fcwbh.IsDisposed) ceibx(false);
		xwzip(0, ElvaRo.RenderingDefinitions.SamplerState.AddressU, gtard.uoavv);
		xwzip(0, ElvaRo.RenderingDefinitions.SamplerState.AddressV, gtard.uoavv);
		xwzip(0, ElvaRo.RenderingDefinitions.SamplerState.MinFilter, ElvaRo.RenderingDefinitions.TextureFilter.Linear);
		xwzip(0, ElvaRo.RenderingDefinitions.SamplerState.MagFilter, ElvaRo.RenderingDefinitions.TextureFilter.Linear);

		// The fcwj* fields cache what is currently bound on the context, so each device call is
		// made only when the object differs. A binding changed elsewhere without updating its
		// field would make these checks skip a needed call.
		if (fcwjm != fcwbh)
		{
			fcwax.PixelShader.SetSampler(0, fcwbh);
			fcwjm = fcwbh;
		}

		if (fcwjf != PrimitiveTopology.TriangleStrip)
		{
			fcwjf = PrimitiveTopology.TriangleStrip;
			fcwax.InputAssembler.PrimitiveTopology = fcwjf;
		}

		if (fcwjg != fcwgm)
		{
			fcwjg = fcwgm;
			fcwax.InputAssembler.InputLayout = fcwjg;
		}

		if (fcwjj != fcwdp)
		{
			fcwjj = fcwdp;
			fcwax.VertexShader.Set(fcwjj);
		}

		// The anti-aliasing mode picks the pixel shader: fcwem for pogra.msdtr, fcwel otherwise.
		if (m_AntiAliasState == ElvaRo.RenderingEngine.RenderingEngineBase.pogra.msdtr)
		{
			if (fcwjk != fcwem)
			{
				fcwjk = fcwem;
				fcwax.PixelShader.Set(fcwjk);
			}
		}
		else
		{
			if (fcwjk != fcwel)
			{
				fcwjk = fcwel;
				fcwax.PixelShader.Set(fcwjk);
			}
		}

		// Slots 4, 5 and 6 are bound only for this draw and are set back to null after it.
		fcwax.PixelShader.SetShaderResource(4, fcwjw);
		fcwax.PixelShader.SetShaderResource(5, fcwjx);
		fcwax.PixelShader.SetShaderResource(6, fcwjy);

		int color = ElvaRo.RenderingDefinitions.ColorRD.White.ivhfw();
		gtank[] vertices = new gtank[4];
		float uRight = 1f;
		float vBottom = 1f;
		float uLeft = 0f;
		float vTop = 0f;
		float left = rectangle.Left;
		float width = rectangle.Width;
		float height = rectangle.Height;
		float top = rectangle.Top;
		// The strip order is bottom-left, top-left, bottom-right, top-right: two triangles
		// covering the rectangle with texture coordinates 0 to 1. For example, left 10, top 20,
		// width 100 and height 50 give (10,70), (10,20), (110,70), (110,20).
		vertices[0] = new gtank(left, top + height, 0f, 1f, color, uLeft, vBottom);
		vertices[1] = new gtank(left, top, 0f, 1f, color, uLeft, vTop);
		vertices[2] = new gtank(left + width, top + height, 0f, 1f, color, uRight, vBottom);
		vertices[3] = new gtank(left + width, top, 0f, 1f, color, uRight, vTop);
		gtaqf quad = new gtaqf(this);
		quad.apfmk = vertices;
		quad.apflr = PrimitiveTopology.TriangleStrip;
		quad.apfmv = new uint[4] { 0u, 1u, 2u, 3u };
		ceieh(quad, false);
		ceiar(quad, true);
		// ceifi runs only when indices exist and the quad is flagged (wscah) or has no index
		// buffer yet.
		if (quad.apfmv != null && quad.apfmv.Length != 0 && (quad.wscah || quad.apfna == null))
		{
			ceifi(ref quad);
		}
		// With an index buffer, apfnf 32-bit indices are drawn; otherwise apflo vertices are drawn
		// directly.
		if (quad.apfna != null)
		{
			gtaql.dhdbn(fcwax, quad.apfna);
			fcwax.InputAssembler.SetIndexBuffer(quad.apfna, Format.R32_UInt, 0);
			fcwax.DrawIndexed(quad.apfnf, 0, 0);
		}
		else
		{
			fcwax.Draw(quad.apflo, 0);
		}
		// After the draw, the temporary quad is disposed, the saved blend description returns, the
		// shader slots are emptied, xwzim options are turned off, scissoring is disabled and ceibn
		// runs.
		quad.Dispose();
		fcwcu = fcwka;
		fcwcw = true;
		fcwax.PixelShader.SetShaderResource(4, null);
		fcwax.PixelShader.SetShaderResource(5, null);
		fcwax.PixelShader.SetShaderResource(6, null);
		xwzim(gtaqz.kexvo, false);
		xwzim(gtaqz.kexvr, false);
		fcwbn.IsScissorEnabled = false;
		fcwcx = true;
		ceibn();
	}

	/// <summary>
	/// Rebuilds the index list in sorted triangle order. There is one parallel work item per
	/// triangle (indices.Length / 3), and the results go into a fresh array that then replaces the
	/// caller's.
	/// </summary>
	private void ceier(ref uint[] indices, eavdz[] sortedTriangles)
	{
		eavfs reorder = new eavfs();
		reorder.xvqsw = sortedTriangles;
		reorder.xvqsx = new uint[indices.Length];
		reorder.xvqsy = indices;
		Parallel.For(0, indices.Length / 3, reorder.clrfu);
		indices = reorder.xvqsx;
	}

	/// <summary>
	/// Merges runs of fcwks into fcwkr by descending jktgw; run j stays open while positions[j]
	/// &lt;= ends[j], so ends are inclusive. Each pass emits the open run with the largest current
	/// key, plus every later run whose key ties it. For example, runs [5,3] and [4,3] emit 5, then
	/// 4, then both 3s. capacity only presizes the tie list.
	/// </summary>
	private void ceies(int[] positions, int[] ends, int capacity)
	{
		List<int> equalPositions = new List<int>(capacity);
		int outIndex = 0;
		for (int pass = 0; pass < fcwks.Length; pass++)
		{
			int best = 0;
			float bestValue = float.MinValue;
			int start = 0;
			for (int j = 0; j < positions.Length; j++)
			{
				if (positions[j] <= ends[j])
				{
					start = j;
					break;
				}
			}
			for (int k = start; k < positions.Length; k++)
			{
				int position = positions[k];
				if (position > ends[k])
				{
					continue;
				}
				if (bestValue < fcwks[position].jktgw)
				{
					best = k;
					bestValue = fcwks[position].jktgw;
					equalPositions.Clear();
				}
				else if (fcwks[position].jktgw == bestValue)
				{
					equalPositions.Add(k);
				}
			}
			if (best >= 0)
			{
				fcwkr[outIndex++] = fcwks[positions[best]];
				positions[best]++;
			}
			int count = equalPositions.Count;
			for (int l = 0; l < count; l++)
			{
				int equal = equalPositions[l];
				fcwkr[outIndex++] = fcwks[positions[equal]];
				positions[equal]++;
			}
			// Stops as soon as every output slot is filled; otherwise at most fcwks.Length passes
			// run.
			if (fcwkr.Length == outIndex)
			{
				break;
			}
			equalPositions.Clear();
		}
	}

	/// <summary>
	/// Keys triangles against viewPoint and rewrites the geometry in sorted order. fcwks and fcwkr
	/// are reused between calls and reallocated only when the triangle count changes. The keys are
	/// filled in parallel and sorted by the key type's own ordering. Then either the index array
	/// or, for unindexed geometry, a new vertex array replaces the caller's.
	/// </summary>
	private void ceiet<TVertex>(ref TVertex[] vertices, ref uint[] indices, Vector3 viewPoint) where TVertex : gtans
	{
		eavft<TVertex> sorter = new eavft<TVertex>();
		sorter.kogpp = viewPoint;
		// The count comes from indices when present, otherwise from vertices; 30 entries give 10
		// triangles, and a remainder below three is dropped. With both null the count is zero and
		// vertices becomes an empty array.
		int count = ((indices != null) ? indices.Length : ((vertices != null) ? vertices.Length : 0));
		int triangleCount = count / 3;
		if (fcwks == null || fcwks.Length != triangleCount)
		{
			fcwks = new eavdz[triangleCount];
			fcwkr = new eavdz[triangleCount];
		}
		sorter.kogpq = fcwks;
		sorter.kogpo = vertices;
		sorter.kogpn = indices;
		Parallel.For(0, triangleCount, sorter.gxfke);
		Array.Sort(sorter.kogpq, 0, sorter.kogpq.Length);
		if (indices != null)
		{
			ceier(ref indices, sorter.kogpq);
			return;
		}
		eavfu<TVertex> reorder = new eavfu<TVertex>();
		reorder.vbujz = sorter;
		reorder.vbujy = new TVertex[count];
		Parallel.For(0, triangleCount, reorder.nweie);
		vertices = reorder.vbujy;
	}

	/// <summary>
	/// Binds the pipeline for drawing lines from lineBuffer; a null buffer changes nothing. Both
	/// modes use a line list and pixel shader fcwek, and bind fcwjp to vertex shader slot 3.
	/// </summary>
	private void ceieu(gtaqb lineBuffer, bool instanced, float lineWidth)
	{
		if (lineBuffer != null)
		{
			if (fcwjf != PrimitiveTopology.LineList)
			{
				fcwjf = PrimitiveTopology.LineList;
				fcwax.InputAssembler.PrimitiveTopology = fcwjf;
			}
			// Instanced lines use a 4-byte stride and choose the geometry shader by width: fcwew
			// above 1, fcwex otherwise. For example, width 1.5 picks fcwew and width 1 picks
			// fcwex.
			if (instanced)
			{
				if (fcwjg != fcwha)
				{
					fcwjg = fcwha;
					fcwax.InputAssembler.InputLayout = fcwjg;
				}
				if (fcwjj != fcwds)
				{
					fcwjj = fcwds;
					fcwax.VertexShader.Set(fcwjj);
				}
				if (1f < lineWidth)
				{
					if (fcwjl != fcwew)
					{
						fcwjl = fcwew;
						fcwax.GeometryShader.Set(fcwjl);
					}
				}
				else if (fcwjl != fcwex)
				{
					fcwjl = fcwex;
					fcwax.GeometryShader.Set(fcwjl);
				}
				fcwax.InputAssembler.SetVertexBuffers(0, new VertexBufferBinding(lineBuffer.ieipy, 4, 0));
			}
			else
			{
				// Non-instanced lines use an 8-byte stride and always use geometry shader fcwew,
				// whatever the width.
				if (fcwjg != fcwhb)
				{
					fcwjg = fcwhb;
					fcwax.InputAssembler.InputLayout = fcwjg;
				}
				if (fcwjj != fcwdu)
				{
					fcwjj = fcwdu;
					fcwax.VertexShader.Set(fcwjj);
				}
				if (fcwjl != fcwew)
				{
					fcwjl = fcwew;
					fcwax.GeometryShader.Set(fcwjl);
				}
				fcwax.InputAssembler.SetVertexBuffers(0, new VertexBufferBinding(lineBuffer.ieipy, 8, 0));
			}
			if (fcwjk != fcwek)
			{
				fcwjk = fcwek;
				fcwax.PixelShader.Set(fcwjk);
			}
			fcwax.VertexShader.SetShaderResource(3, fcwjp);
		}
	}

	/// <summary>
	/// Fills the target's buffer with every series in layout. For each series, row data is used if
	/// present, then float chunks, then double chunks; a series with none is not written. Series
	/// run in parallel only when npywq is set and there is more than one.
	/// </summary>
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	internal unsafe void ceiev(gtaqj target, double[][,] rowData, float[][][] floatData, double[][][,] chunkData, gtatg layout)
	{
		eavfv writer = new eavfv();
		writer.ulnuh = rowData;
		writer.ulnui = layout;
		writer.ulnuj = floatData;
		writer.ulnuk = chunkData;
		DataBox dataBox;
		lock (fcwax)
		{
			dataBox = fcwax.MapSubresource(target.jvakr.ieipy, 0, MapMode.WriteDiscard, MapFlags.None);
		}
		// target and layout flags are cleared before writing, and wscaf is set once all series are
		// written, just before unmapping.
		target.apfoi = false;
		writer.ulnui.npywn = false;
		// npywa offsets are added to a float pointer, so they count floats, not bytes; an offset
		// of 8 starts 32 bytes in.
		writer.ulnul = (float*)dataBox.DataPointer.ToPointer();
		int seriesCount = writer.ulnui.npyvu.Length;
		if (writer.ulnui.npywq && 1 < seriesCount)
		{
			Parallel.For(0, seriesCount, writer.fajsq);
		}
		else
		{
			for (int i = 0; i < seriesCount; i++)
			{
				if (writer.ulnuh[i] != null)
				{
					ceiew(writer.ulnuh[i], writer.ulnui, i, writer.ulnul + writer.ulnui.npywa[i]);
				}
				else if (writer.ulnuj[i] != null)
				{
					ceiey(writer.ulnuj[i], writer.ulnui, i, writer.ulnul + writer.ulnui.npywa[i]);
				}
				else if (writer.ulnuk[i] != null)
				{
					ceiex(writer.ulnuk[i], writer.ulnui, i, writer.ulnul + writer.ulnui.npywa[i]);
				}
			}
		}
		target.wscaf = true;
		lock (fcwax)
		{
			fcwax.UnmapSubresource(target.jvakr.ieipy, 0);
		}
	}

	/// <summary>
	/// Writes a series stored as rows of four doubles, each row holding two points (x, y, x, y). x
	/// is measured from the starting row's first x, so the first x is 0, and y from the layout
	/// origin; both are scaled and narrowed to float. Nothing is written if npyvz or npywl is below
	/// 1.
	/// </summary>
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	private static unsafe void ceiew(double[,] data, gtatg layout, int index, float* output)
	{
		if (data == null || layout.npyvz[index] < 1 || layout.npywl[index] < 1)
		{
			return;
		}
		int rowCount = data.GetLength(0);
		int row = layout.npywd[index];
		_ = layout.npywf[index];
		double xOrigin = data[row, 0];
		double xScale = layout.npyvy[index, 0];
		double yOrigin = layout.npyvx[index, 1];
		double yScale = layout.npyvy[index, 1];
		*output++ = (float)((data[row, 0] - xOrigin) * xScale);
		*output++ = (float)((data[row, 1] - yOrigin) * yScale);
		*output++ = (float)((data[row, 2] - xOrigin) * xScale);
		*output++ = (float)((data[row, 3] - yOrigin) * yScale);
		// npywl counts points and a row holds two, so npywl / 2 rows are written, including the
		// first row above. For example, npywl 6 gives three rows and 12 floats, and npywl 1 writes
		// just the first row.
		int remaining = layout.npywl[index] / 2;
		while (0 < --remaining)
		{
			row++;
			// The rows act as a ring: the walk from row npywd wraps to row 0.
			if (row == rowCount)
			{
				row = 0;
			}
			float x = (float)((data[row, 0] - xOrigin) * xScale);
			*output++ = x;
			*output++ = (float)((data[row, 1] - yOrigin) * yScale);
			*output++ = (float)((data[row, 2] - xOrigin) * xScale);
			*output++ = (float)((data[row, 3] - yOrigin) * yScale);
		}
	}

	/// <summary>
	/// Writes a series kept as chunks of (x, y) rows, starting at chunk npywd, row npywm, and
	/// wrapping to chunk 0 after the last chunk. x is measured from the first written x and y from
	/// the layout origin. With npywi set, exactly npywl points are written; otherwise whole chunks
	/// are written until at least npywl points have gone out.
	/// </summary>
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	private static unsafe void ceiex(double[][,] chunks, gtatg layout, int index, float* output)
	{
		if (chunks != null && layout.npyvz[index] >= 1 && layout.npywl[index] >= 1)
		{
			int chunkIndex = layout.npywd[index];
			_ = layout.npywf[index];
			int startRow = layout.npywm[index];
			int pointCount = layout.npywl[index];
			double[,] chunk = chunks[chunkIndex];
			int endRow = chunk.GetLength(0);
			bool done = false;
			// If the series fits inside its first chunk, only that range is written and later
			// chunks are not visited.
			if (layout.npywi[index] && startRow + pointCount <= endRow)
			{
				endRow = startRow + pointCount;
				done = true;
			}
			double xOrigin = chunk[startRow, 0];
			double xScale = layout.npyvy[index, 0];
			double yOrigin = layout.npyvx[index, 1];
			double yScale = layout.npyvy[index, 1];
			for (int i = startRow; i < endRow; i++)
			{
				*output++ = (float)((chunk[i, 0] - xOrigin) * xScale);
				*output++ = (float)((chunk[i, 1] - yOrigin) * yScale);
			}
			if (!done)
			{
				int written = endRow - startRow;
				int chunkCount = chunks.GetLength(0);
				while (!done)
				{
					if (pointCount <= written)
					{
						break;
					}
					chunkIndex++;
					if (chunkIndex == chunkCount)
					{
						chunkIndex = 0;
					}
					chunk = chunks[chunkIndex];
					endRow = chunk.GetLength(0);
					written += endRow;
					// The final chunk is cut so that the total equals npywl. For example, npywl 10
					// with a 6-row first chunk starting at row 2 gives 4 points; a next chunk of 8
					// would make 12, so only its first 6 rows are written.
					if (layout.npywi[index] && pointCount < written)
					{
						endRow -= written - pointCount;
						done = true;
					}
					for (int j = 0; j < endRow; j++)
					{
						*output++ = (float)((chunk[j, 0] - xOrigin) * xScale);
						*output++ = (float)((chunk[j, 1] - yOrigin) * yScale);
					}
				}
			}
		}
	}

	/// <summary>
	/// Copies raw floats, unshifted and unscaled, from chunk npywd at index npywm; here npywl
	/// counts floats. Copying continues through later chunks, wrapping to 0, until chunk npywf has
	/// been copied or npywl values are out.
	/// </summary>
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	private static unsafe void ceiey(float[][] chunks, gtatg layout, int index, float* output)
	{
		int count = layout.npywl[index];
		if (chunks != null && layout.npyvz[index] >= 1 && count >= 1)
		{
			int chunkIndex = layout.npywd[index];
			int lastChunk = layout.npywf[index];
			int startIndex = layout.npywm[index];
			int end = chunks[chunkIndex].Length;
			// With npywi set, a range that fits in the first chunk ends there and makes it the
			// last chunk. For example, start 2 and count 3 in a 10-float chunk copy indices 2 to 4
			// only.
			if (layout.npywi[index] && count < end)
			{
				end = startIndex + count;
				if (chunks[chunkIndex].Length >= end)
				{
					lastChunk = chunkIndex;
				}
				else
				{
					end = chunks[chunkIndex].Length;
				}
			}
			for (int i = startIndex; i < end; i++)
			{
				*output++ = chunks[chunkIndex][i];
			}
			int written = end - startIndex;
			int chunkCount = chunks.GetLength(0);
			while (chunkIndex++ != lastChunk && written < count)
			{
				if (chunkIndex == chunkCount)
				{
					chunkIndex = 0;
				}
				end = chunks[chunkIndex].Length;
				int j = 0;
				// Later chunks are cut off once npywl values have been copied in total.
				while (j < end && written++ < count)
				{
					*output++ = chunks[chunkIndex][j];
					j++;
				}
			}
		}
	}

	/// <summary>
	/// Uploads geometry by its runtime type: mesh geometry goes into the given buffer, line
	/// geometry into its own apfln buffer, and any other type is ignored.
	/// </summary>
	internal static void ceiez(DeviceContext deviceContext, Buffer buffer, gtaqd geometry)
	{
		if (geometry is gtaqf meshGeometry)
		{
			ceifc(deviceContext, buffer, meshGeometry);
			return;
		}
		if (geometry is gtaqe lineGeometry)
		{
			ceifb(deviceContext, lineGeometry);
		}
	}

	/// <summary>
	/// Returns the direction between two points in radians, with the y difference taken as from
	/// minus to, so a step toward smaller Y is positive. For example, (0,0) to (1,-1) gives π/4 and
	/// (0,0) to (0,2) gives -π/2.
	/// </summary>
	private static float ceifa(PointFloat from, PointFloat to)
	{
		return (float)Math.Atan2(from.Y - to.Y, to.X - from.X);
	}

	/// <summary>
	/// Writes line points into the line's own buffer, using only the first non-null point array.
	/// Each vertex holds x, y, any extra values, then the angle to the next point, which is NaN for
	/// the first and last points. apfmf is cleared and refilled with the indices whose Pos has a
	/// NaN coordinate.
	/// </summary>
	internal static unsafe void ceifb(DeviceContext deviceContext, gtaqe lineGeometry)
	{
		lineGeometry.nuofp();
		lock (deviceContext)
		{
			Buffer buffer = (Buffer)lineGeometry.apfln;
			DataBox dataBox = deviceContext.MapSubresource(buffer, 0, MapMode.WriteDiscard, MapFlags.None);
			IntPtr address = new IntPtr(dataBox.DataPointer.ToInt64());
			float* output = (float*)address.ToPointer();
			int* intOutput = (int*)output;
			lineGeometry.apfmf.Clear();
			if (lineGeometry.apflt != null)
			{
				// Plain points use three floats each: x, y, angle.
				for (int i = 0; i < lineGeometry.apflt.Length; i++)
				{
					*output = lineGeometry.apflt[i].X;
					output[1] = lineGeometry.apflt[i].Y;
					if (float.IsNaN(lineGeometry.apflt[i].X) || float.IsNaN(lineGeometry.apflt[i].Y))
					{
						lineGeometry.apfmf.Add(i);
					}
					float angle = float.NaN;
					if (0 < i && i < lineGeometry.apflt.Length - 1)
					{
						angle = ceifa(lineGeometry.apflt[i], lineGeometry.apflt[i + 1]);
					}
					output[2] = angle;
					output += 3;
				}
			}
			else if (lineGeometry.apflw != null)
			{
				// Each point takes four slots: x, y, an int from koqiz, angle.
				for (int j = 0; j < lineGeometry.apflw.Length; j++)
				{
					*output = lineGeometry.apflw[j].koqiy.X;
					output[1] = lineGeometry.apflw[j].koqiy.Y;
					if (float.IsNaN(lineGeometry.apflw[j].Pos.X) || float.IsNaN(lineGeometry.apflw[j].Pos.Y))
					{
						lineGeometry.apfmf.Add(j);
					}
					output += 2;
					intOutput = (int*)output;
					*intOutput = lineGeometry.apflw[j].koqiz;
					output = (float*)++intOutput;
					float angle = float.NaN;
					if (0 < j && j < lineGeometry.apflw.Length - 1)
					{
						if (lineGeometry.apflw[j].koqiy != lineGeometry.apflw[j + 1].koqiy)
						{
							angle = ceifa(lineGeometry.apflw[j].koqiy, lineGeometry.apflw[j + 1].koqiy);
						}
						else
						{
							int skip = 0;
							// Repeated positions give no direction, so the scan moves to the next
							// distinct point and stops at the last one. For example, at j 1 with
							// points 1 and 2 equal, the angle points toward point 3.
							while (j + skip < lineGeometry.apflw.Length - 2 && lineGeometry.apflw[j + skip].koqiy == lineGeometry.apflw[j + skip + 1].koqiy)
							{
								skip++;
							}
							angle = ceifa(lineGeometry.apflw[j].koqiy, lineGeometry.apflw[j + skip + 1].koqiy);
						}
					}
					*output++ = angle;
				}
			}
			else if (lineGeometry.apflx != null)
			{
				// Each point takes four floats: x, y, scuuc, angle, with the same skip over
				// repeated positions.
				for (int k = 0; k < lineGeometry.apflx.Length; k++)
				{
					*output = lineGeometry.apflx[k].scuub.X;
					output[1] = lineGeometry.apflx[k].scuub.Y;
					if (float.IsNaN(lineGeometry.apflx[k].Pos.X) || float.IsNaN(lineGeometry.apflx[k].Pos.Y))
					{
						lineGeometry.apfmf.Add(k);
					}
					output += 2;
					*output++ = lineGeometry.apflx[k].scuuc;
					float angle = float.NaN;
					if (0 < k && k < lineGeometry.apflx.Length - 1)
					{
						if (lineGeometry.apflx[k].scuub != lineGeometry.apflx[k + 1].scuub)
						{
							angle = ceifa(lineGeometry.apflx[k].scuub, lineGeometry.apflx[k + 1].scuub);
						}
						else
						{
							int skip = 0;
							while (k + skip < lineGeometry.apflx.Length - 2 && lineGeometry.apflx[k + skip].scuub == lineGeometry.apflx[k + skip + 1].scuub)
							{
								skip++;
							}
							angle = ceifa(lineGeometry.apflx[k].scuub, lineGeometry.apflx[k + skip + 1].scuub);
						}
					}
					*output++ = angle;
				}
			}
			else if (lineGeometry.apfly != null)
			{
				// Each point takes four floats: x, y, dswto, angle. Repeated positions are not
				// skipped here, so equal neighbours give Atan2(0, 0), which is 0.
				for (int l = 0; l < lineGeometry.apfly.Length; l++)
				{
					*output = lineGeometry.apfly[l].dswtn.X;
					output[1] = lineGeometry.apfly[l].dswtn.Y;
					if (float.IsNaN(lineGeometry.apfly[l].Pos.X) || float.IsNaN(lineGeometry.apfly[l].Pos.Y))
					{
						lineGeometry.apfmf.Add(l);
					}
					output += 2;
					*output++ = lineGeometry.apfly[l].dswto;
					float angle = float.NaN;
					if (0 < l && l < lineGeometry.apfly.Length - 1)
					{
						angle = ceifa(lineGeometry.apfly[l].dswtn, lineGeometry.apfly[l + 1].dswtn);
					}
					*output++ = angle;
				}
			}
			else if (lineGeometry.apflz != null)
			{
				// Each point takes five slots: x, y, an int from cqkco, jopvq, angle.
				for (int m = 0; m < lineGeometry.apflz.Length; m++)
				{
					*output = lineGeometry.apflz[m].jopvo.X;
					output[1] = lineGeometry.apflz[m].jopvo.Y;
					if (float.IsNaN(lineGeometry.apflz[m].Pos.X) || float.IsNaN(lineGeometry.apflz[m].Pos.Y))
					{
						lineGeometry.apfmf.Add(m);
					}
					output += 2;
					intOutput = (int*)output;
					*intOutput = lineGeometry.apflz[m].cqkco;
					output = (float*)++intOutput;
					*output++ = lineGeometry.apflz[m].jopvq;
					float angle = float.NaN;
					if (0 < m && m < lineGeometry.apflz.Length - 1)
					{
						angle = ceifa(lineGeometry.apflz[m].jopvo, lineGeometry.apflz[m + 1].jopvo);
					}
					*output++ = angle;
				}
			}
			deviceContext.UnmapSubresource(buffer, 0);
		}
	}

	/// <summary>
	/// Uploads mesh vertices according to apfmj. Kind yffdm is packed by hand, every other listed
	/// kind writes its array as is, and yffdo writes only the first apfmg elements.
	/// </summary>
	internal static unsafe void ceifc(DeviceContext deviceContext, Buffer buffer, gtaqf geometry)
	{
		geometry.nuofp();
		DataStream data = null;
		lock (deviceContext)
		{
			// Other kinds map through a DataStream, while yffdm maps through a DataBox inside its
			// case, so the buffer is mapped once either way. An unlisted kind is mapped and
			// unmapped with nothing written.
			if (geometry.apfmj != gtaqf.okowx.yffdm)
			{
				deviceContext.MapSubresource(buffer, MapMode.WriteDiscard, MapFlags.None, out data);
			}
			switch (geometry.apfmj)
			{
			case gtaqf.okowx.yffdm:
			{
				DataBox dataBox = deviceContext.MapSubresource(buffer, 0, MapMode.WriteDiscard, MapFlags.None);
				IntPtr address = new IntPtr(dataBox.DataPointer.ToInt64());
				float* output = (float*)address.ToPointer();
				int* intOutput = (int*)output;
				// Each packed vertex takes six 4-byte slots: two floats, an int from iyhnk, two
				// floats from iyhnl, then one skipped slot; 4 vertices fill 96 bytes.
				for (int j = 0; j < geometry.apfmk.Length; j++)
				{
					*output = geometry.apfmk[j].iyhni;
					output[1] = geometry.apfmk[j].iyhnj;
					output += 2;
					intOutput = (int*)output;
					*intOutput = geometry.apfmk[j].iyhnk;
					output = (float*)++intOutput;
					*output = geometry.apfmk[j].iyhnl.X;
					output[1] = geometry.apfmk[j].iyhnl.Y;
					output += 2;
					intOutput = (int*)output;
					++intOutput;
					output = (float*)intOutput;
				}
				break;
			}
			case gtaqf.okowx.yffdo:
				data.WriteRange(geometry.apfmm, 0, geometry.apfmg);
				break;
			case gtaqf.okowx.yffdp:
				data.WriteRange(geometry.apfmn);
				break;
			case gtaqf.okowx.yffdu:
				data.WriteRange(geometry.apfms);
				break;
			case gtaqf.okowx.yffdn:
				data.WriteRange(geometry.apfml);
				break;
			case gtaqf.okowx.yffdq:
				data.WriteRange(geometry.apfmo);
				break;
			case gtaqf.okowx.yffdr:
				data.WriteRange(geometry.apfmp);
				break;
			case gtaqf.okowx.yffds:
				data.WriteRange(geometry.apfmq);
				break;
			case gtaqf.okowx.yffdt:
				data.WriteRange(geometry.apfmr);
				break;
			}
			deviceContext.UnmapSubresource(buffer, 0);
		}
		data?.Dispose();
	}

	/// <summary>
	/// Replaces the buffer's contents with values: it maps with write-discard under the context
	/// lock, writes the whole array from the start and unmaps. The stream is disposed after the
	/// lock is released.
	/// </summary>
	internal static void ceifd<T>(DeviceContext deviceContext, Buffer buffer, T[] values) where T : struct
	{
		if (buffer != null)
		{
			_ = buffer.IsDisposed;
		}
		DataStream data;
		lock (deviceContext)
		{
			deviceContext.MapSubresource(buffer, MapMode.WriteDiscard, MapFlags.None, out data);
			data.WriteRange(values);
			deviceContext.UnmapSubresource(buffer, 0);
		}
		data.Dispose();
	}
}

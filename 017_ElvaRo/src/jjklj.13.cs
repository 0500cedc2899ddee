internal partial class jjklj : ElvaRo.RenderingEngine.RenderingEngineBase, jjknq
{
	/// <summary>
	/// Draws `rect` as one alpha-blended, depth-tested textured quad and then restores the state it
	/// changed. The current blend description is kept in `mtrma` and put back at the end. `mtrgd`
	/// stays false until the draw completes. The quad samples three shader resources bound to
	/// pixel-shader slots 4–6, and those slots are set back to null afterwards.
	/// </summary>
	public override void muebs(ElvaRo.RenderingDefinitions.RectangleRD rect)
	{
		mudzp();
		mtrma = mtrgb;
		mtrgb = mtrrs(mtrgb);
		// Render target 0 blends colour and alpha as src·a + dst·(1−a); targets 1 and 2 are
		// written without blending.
		mtrgb.IndependentBlendEnable = false;
		mtrgb.RenderTarget[0].IsBlendEnabled = true;
		mtrgb.RenderTarget[0].BlendOperation = SharpDX.Direct3D11.BlendOperation.Add;
		mtrgb.RenderTarget[0].AlphaBlendOperation = SharpDX.Direct3D11.BlendOperation.Add;
		mtrgb.RenderTarget[0].SourceBlend = SharpDX.Direct3D11.BlendOption.SourceAlpha;
		mtrgb.RenderTarget[0].SourceAlphaBlend = SharpDX.Direct3D11.BlendOption.SourceAlpha;
		mtrgb.RenderTarget[0].DestinationBlend = SharpDX.Direct3D11.BlendOption.InverseSourceAlpha;
		mtrgb.RenderTarget[0].DestinationAlphaBlend = SharpDX.Direct3D11.BlendOption.InverseSourceAlpha;
		mtrgb.RenderTarget[0].RenderTargetWriteMask = SharpDX.Direct3D11.ColorWriteMaskFlags.All;
		mtrgb.RenderTarget[1].IsBlendEnabled = false;
		mtrgb.RenderTarget[2].IsBlendEnabled = false;
		// The previous blend state object is disposed before it is replaced, so repeated calls do
		// not accumulate device objects.
		if (mtrgc != null)
		{
			mtrgc.Dispose();
		}
		mtrgc = new SharpDX.Direct3D11.BlendState(mtrfd, mtrgb);
		jjkli.mtrds(mtrgc, mtred);
		mtred.OutputMerger.SetBlendState(mtrgc, null, -1);
		mtrln = mtrgc;
		mtrgd = false;
		mtter(jjklw.mtsbs, true);
		this.mtter(jjklw.mtsca, jjkly.mtrbe);
		mttdv(rect);
		SharpDX.Direct3D11.DepthStencilStateDescription depthDescription = default(SharpDX.Direct3D11.DepthStencilStateDescription);
		// The stencil fields are copied from the existing state, but `IsStencilEnabled` is forced
		// to false below, so the quad never uses the stencil test.
		if (mtrem != null)
		{
			SharpDX.Direct3D11.DepthStencilStateDescription currentDescription = mtrem.Description;
			depthDescription.BackFace = currentDescription.BackFace;
			depthDescription.FrontFace = currentDescription.FrontFace;
			depthDescription.IsStencilEnabled = currentDescription.IsStencilEnabled;
			depthDescription.StencilReadMask = currentDescription.StencilReadMask;
			depthDescription.StencilWriteMask = currentDescription.StencilWriteMask;
			ElvaRo.RenderingEngine.RenderingEngineBase.mttqz(ref mtrem);
		}
		// LessEqual lets the quad pass where the depth buffer still holds its cleared value of 1.
		depthDescription.DepthComparison = SharpDX.Direct3D11.Comparison.LessEqual;
		depthDescription.DepthWriteMask = SharpDX.Direct3D11.DepthWriteMask.All;
		depthDescription.IsDepthEnabled = true;
		depthDescription.IsStencilEnabled = false;
		ElvaRo.RenderingEngine.RenderingEngineBase.mttqz(ref mtrem);
		mtrem = new SharpDX.Direct3D11.DepthStencilState(mtrfd, depthDescription);
		mtred.OutputMerger.SetDepthStencilState(mtrem, 1);
		mtred.OutputMerger.SetRenderTargets(mtrjl, mtree);
		// A sampler is created only when none exists or the old one was disposed; the four `mudvb`
		// calls then set clamp mode and linear filtering on slot 0.
		if (mtren == null || mtren.IsDisposed)
		{
			mtrpl(false);
		}
		mudvb(0, ElvaRo.RenderingDefinitions.SamplerState.AddressU, jjkma.mtsfx);
		mudvb(0, ElvaRo.RenderingDefinitions.SamplerState.AddressV, jjkma.mtsfx);
		mudvb(0, ElvaRo.RenderingDefinitions.SamplerState.MinFilter, ElvaRo.RenderingDefinitions.TextureFilter.Linear);
		mudvb(0, ElvaRo.RenderingDefinitions.SamplerState.MagFilter, ElvaRo.RenderingDefinitions.TextureFilter.Linear);
		// Each `mtrl*` field caches what is currently bound on the context, and the call is issued
		// only when the cached value differs. Code that binds state some other way must also
		// update these fields, or later calls will wrongly skip a rebind.
		if (mtrlm != mtren)
		{
			mtred.PixelShader.SetSampler(0, mtren);
			mtrlm = mtren;
		}
		if (mtrlf != SharpDX.Direct3D.PrimitiveTopology.TriangleStrip)
		{
			mtrlf = SharpDX.Direct3D.PrimitiveTopology.TriangleStrip;
			mtred.InputAssembler.PrimitiveTopology = mtrlf;
		}
		if (mtrlg != mtrit)
		{
			mtrlg = mtrit;
			mtred.InputAssembler.InputLayout = mtrlg;
		}
		if (mtrlj != mtqta)
		{
			mtrlj = mtqta;
			mtred.VertexShader.Set(mtrlj);
		}
		// The anti-alias state selects which of the two pixel shaders draws the quad.
		if (m_AntiAliasState == ElvaRo.RenderingEngine.RenderingEngineBase.xwbyy.mttyw)
		{
			if (mtrlk != mtrgs)
			{
				mtrlk = mtrgs;
				mtred.PixelShader.Set(mtrlk);
			}
		}
		else if (mtrlk != mtrgr)
		{
			mtrlk = mtrgr;
			mtred.PixelShader.Set(mtrlk);
		}
		mtred.PixelShader.SetShaderResource(4, mtrlw);
		mtred.PixelShader.SetShaderResource(5, mtrlx);
		mtred.PixelShader.SetShaderResource(6, mtrly);
		int color = ElvaRo.RenderingDefinitions.ColorRD.White.mtssf();
		jjkjh[] vertices = new jjkjh[4];
		float texRight = 1f;
		float texBottom = 1f;
		float texLeft = 0f;
		float texTop = 0f;
		float left = rect.Left;
		float width = rect.Width;
		float height = rect.Height;
		float top = rect.Top;
		// Vertex order bottom-left, top-left, bottom-right, top-right forms two triangles as a
		// strip. For Left=10, Top=20, Width=100, Height=50, the corners are (10,70), (10,20),
		// (110,70) and (110,20), with texture coordinates running from 0 to 1.
		vertices[0] = new jjkjh(left, top + height, 0f, 1f, color, texLeft, texBottom);
		vertices[1] = new jjkjh(left, top, 0f, 1f, color, texLeft, texTop);
		vertices[2] = new jjkjh(left + width, top + height, 0f, 1f, color, texRight, texBottom);
		vertices[3] = new jjkjh(left + width, top, 0f, 1f, color, texRight, texTop);
		jjklc drawData = new jjklc(this);
		drawData.mtqzt = vertices;
		drawData.mtran = SharpDX.Direct3D.PrimitiveTopology.TriangleStrip;
		drawData.mtrae = new uint[4] { 0u, 1u, 2u, 3u };
		mtqib(ref drawData, false);
		mtron(drawData, true);
		// Indices are uploaded when there are any and they are flagged dirty or have no GPU buffer
		// yet.
		if (drawData.mtrae != null && drawData.mtrae.Length != 0 && (drawData.mttrn || drawData.mtrai == null))
		{
			mtrrk(ref drawData);
		}
		// With an index buffer, `mtqal` (set by `mtrrk`) gives the index count; otherwise `mtrao`
		// gives the vertex count.
		if (drawData.mtrai != null)
		{
			jjkli.mtrds(mtred, drawData.mtrai);
			mtred.InputAssembler.SetIndexBuffer(drawData.mtrai, SharpDX.DXGI.Format.R32_UInt, 0);
			mtred.DrawIndexed(drawData.mtqal, 0, 0);
		}
		else
		{
			mtred.Draw(drawData.mtrao, 0);
		}
		drawData.Dispose();
		mtrgb = mtrma;
		mtrgd = true;
		mtred.PixelShader.SetShaderResource(4, null);
		mtred.PixelShader.SetShaderResource(5, null);
		mtred.PixelShader.SetShaderResource(6, null);
		mtter(jjklw.mtsbs, false);
		mtter(jjklw.mtsbv, false);
		mtret.IsScissorEnabled = false;
		mtrge = true;
		mtrpe();
	}

	/// <summary>
	/// Rebuilds the index list in the order of `sortedTriangles`, one parallel iteration per
	/// triangle (`indices.Length / 3`). The result goes into a fresh array, and the caller's
	/// reference is then pointed at it.
	/// </summary>
	private void mtrrc(ref uint[] indices, lhklz[] sortedTriangles)
	{
		lhkno reorderState = new lhkno();
		reorderState.mtrxv = sortedTriangles;
		reorderState.mtrxw = new uint[indices.Length];
		reorderState.mtrxx = indices;
		System.Threading.Tasks.Parallel.For(0, indices.Length / 3, reorderState.mtrxy);
		indices = reorderState.mtrxw;
	}

	/// <summary>
	/// Merges sorted runs of `mtrmt` into `mtrms`, highest `mtrvn` first. `positions[k]` is the
	/// next unread index of run k and `limits[k]` its inclusive last index. Each round emits the
	/// head with the largest value plus every other head that equals it. For example, heads of 5, 7
	/// and 7 emit both 7s in one round. Merging stops once `mtrms` is full.
	/// </summary>
	private void mtrrd(int[] positions, int[] limits, int capacity)
	{
		System.Collections.Generic.List<int> ties = new System.Collections.Generic.List<int>(capacity);
		int written = 0;
		for (int i = 0; i < mtrmt.Length; i++)
		{
			int best = -1;
			float bestDepth = float.MinValue;
			int j;
			// Finds the first run that is not yet exhausted; the scan below starts there.
			for (j = 0; j < positions.Length && positions[j] > limits[j]; j++)
			{
			}
			for (int k = j; k < positions.Length; k++)
			{
				int triangle = positions[k];
				if (triangle > limits[k])
				{
					continue;
				}
				// A strictly larger head replaces the best and discards any ties gathered for the
				// old, smaller value.
				if (bestDepth < mtrmt[triangle].mtrvn)
				{
					best = k;
					bestDepth = mtrmt[triangle].mtrvn;
					ties.Clear();
				}
				else if (mtrmt[triangle].mtrvn == bestDepth)
				{
					ties.Add(k);
				}
			}
			if (0 <= best)
			{
				mtrms[written++] = mtrmt[positions[best]];
				positions[best]++;
			}
			for (int l = 0; l < ties.Count; l++)
			{
				int tie = ties[l];
				mtrms[written++] = mtrmt[positions[tie]];
				positions[tie]++;
			}
			if (mtrms.Length == written)
			{
				break;
			}
			ties.Clear();
		}
	}

	/// <summary>
	/// Depth-sorts triangles relative to `viewPoint`. With indices, only the index list is
	/// reordered; without them, three consecutive vertices form a triangle and the vertices
	/// themselves are reordered.
	/// </summary>
	private void mtrre<TVertex>(ref TVertex[] vertices, ref uint[] indices, SharpDX.Vector3 viewPoint) where TVertex : jjksh
	{
		lhknp<TVertex> sortState = new lhknp<TVertex>();
		sortState.mtryb = viewPoint;
		int count = ((indices != null) ? indices.Length : ((vertices != null) ? vertices.Length : 0));
		int triangleCount = count / 3;
		// `mtrmt` and `mtrms` are instance fields reused across calls. They are reallocated only
		// when the triangle count changes, so concurrent calls on the same instance would share
		// them.
		if (mtrmt == null || mtrmt.Length != triangleCount)
		{
			mtrmt = new lhklz[triangleCount];
			mtrms = new lhklz[triangleCount];
		}
		sortState.mtrxv = mtrmt;
		sortState.mtrya = vertices;
		sortState.mtrxz = indices;
		// Per-triangle sort keys are filled in parallel, then ordered by `lhklz`'s own comparison.
		System.Threading.Tasks.Parallel.For(0, triangleCount, sortState.mtryc);
		System.Array.Sort(sortState.mtrxv, 0, sortState.mtrxv.Length);
		if (indices != null)
		{
			mtrrc(ref indices, sortState.mtrxv);
			return;
		}
		lhknq<TVertex> reorderState = new lhknq<TVertex>();
		reorderState.mtqmm = sortState;
		reorderState.mtryd = new TVertex[count];
		System.Threading.Tasks.Parallel.For(0, triangleCount, reorderState.mtrye);
		vertices = reorderState.mtryd;
	}

	/// <summary>
	/// Binds the pipeline for drawing `buffer` as a line strip; a null buffer leaves every binding
	/// unchanged. In compact mode each vertex is a 4-byte element and the geometry shader depends
	/// on line width. Otherwise vertices are 8 bytes and `mtrhc` is always used.
	/// </summary>
	private void mtrrf(jjkla buffer, bool compact, float lineWidth)
	{
		if (buffer == null)
		{
			return;
		}
		if (mtrlf != SharpDX.Direct3D.PrimitiveTopology.LineStrip)
		{
			mtrlf = SharpDX.Direct3D.PrimitiveTopology.LineStrip;
			mtred.InputAssembler.PrimitiveTopology = mtrlf;
		}
		if (compact)
		{
			if (mtrlg != mtrjh)
			{
				mtrlg = mtrjh;
				mtred.InputAssembler.InputLayout = mtrlg;
			}
			if (mtrlj != mtrgi)
			{
				mtrlj = mtrgi;
				mtred.VertexShader.Set(mtrlj);
			}
			// Only widths above 1 select `mtrhc`; widths of 1 or less use `mtrhd`.
			if (1f < lineWidth)
			{
				if (mtrll != mtrhc)
				{
					mtrll = mtrhc;
					mtred.GeometryShader.Set(mtrll);
				}
			}
			else if (mtrll != mtrhd)
			{
				mtrll = mtrhd;
				mtred.GeometryShader.Set(mtrll);
			}
			mtred.InputAssembler.SetVertexBuffers(0, new SharpDX.Direct3D11.VertexBufferBinding(buffer.mtqzc, 4, 0));
		}
		else
		{
			if (mtrlg != mtrji)
			{
				mtrlg = mtrji;
				mtred.InputAssembler.InputLayout = mtrlg;
			}
			if (mtrlj != mtrgk)
			{
				mtrlj = mtrgk;
				mtred.VertexShader.Set(mtrlj);
			}
			if (mtrll != mtrhc)
			{
				mtrll = mtrhc;
				mtred.GeometryShader.Set(mtrll);
			}
			mtred.InputAssembler.SetVertexBuffers(0, new SharpDX.Direct3D11.VertexBufferBinding(buffer.mtqzc, 8, 0));
		}
		if (mtrlk != mtrgq)
		{
			mtrlk = mtrgq;
			mtred.PixelShader.Set(mtrlk);
		}
		mtred.VertexShader.SetShaderResource(3, mtrlp);
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
	internal unsafe void mtrrg(jjklg target, double[][,] pointArrays, float[][][] floatSegments, double[][][,] pointSegments, jjkod layout)
	{
		lhknr state = new lhknr();
		state.mtryf = pointArrays;
		state.mtryg = layout;
		state.mtryh = floatSegments;
		state.mtryi = pointSegments;
		SharpDX.Direct3D11.DeviceContext contextLock = mtred;
		bool lockTaken = false;
		SharpDX.DataBox dataBox;
		try
		{
			System.Threading.Monitor.Enter(contextLock, ref lockTaken);
			dataBox = mtred.MapSubresource(target.mtqxs.mtqzc, 0, SharpDX.Direct3D11.MapMode.WriteDiscard, SharpDX.Direct3D11.MapFlags.None);
		}
		finally
		{
			if (lockTaken)
			{
				System.Threading.Monitor.Exit(contextLock);
			}
		}
		target.mtrcl = false;
		state.mtryg.mtspj = false;
		state.mtryj = (float*)dataBox.DataPointer.ToPointer();
		int seriesCount = state.mtryg.mtpzj.Length;
		// Series are filled in parallel only when the layout asks for it and there is more than
		// one. Each series writes at its own float offset `mtsow[i]`, so the regions do not
		// overlap.
		if (state.mtryg.mtspm && 1 < seriesCount)
		{
			System.Threading.Tasks.Parallel.For(0, seriesCount, state.mtryk);
		}
		else
		{
			for (int i = 0; i < seriesCount; i++)
			{
				// Sources are tried in a fixed order: a plain point array first, then float
				// blocks, then point blocks; only the first non-null source is used.
				if (state.mtryf[i] != null)
				{
					mtrrh(state.mtryf[i], state.mtryg, i, state.mtryj + state.mtryg.mtsow[i]);
				}
				else if (state.mtryh[i] != null)
				{
					mtrrh(state.mtryh[i], state.mtryg, i, state.mtryj + state.mtryg.mtsow[i]);
				}
				else if (state.mtryi[i] != null)
				{
					mtrrh(state.mtryi[i], state.mtryg, i, state.mtryj + state.mtryg.mtsow[i]);
				}
			}
		}
		target.mttrl = true;
		contextLock = mtred;
		lockTaken = false;
		try
		{
			System.Threading.Monitor.Enter(contextLock, ref lockTaken);
			mtred.UnmapSubresource(target.mtqxs.mtqzc, 0);
		}
		finally
		{
			if (lockTaken)
			{
				System.Threading.Monitor.Exit(contextLock);
			}
		}
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
	private static unsafe void mtrrh(double[,] points, jjkod layout, int index, float* output)
	{
		if (points == null || layout.mtsov[index] < 1 || layout.mtsph[index] < 1)
		{
			return;
		}
		int rowCount = points.GetLength(0);
		int row = layout.mtsoz[index];
		double originX = points[row, 0];
		double scaleX = layout.mtsou[index, 0];
		double originY = layout.mtsot[index, 1];
		double scaleY = layout.mtsou[index, 1];
		*(output++) = (float)((points[row, 0] - originX) * scaleX);
		*(output++) = (float)((points[row, 1] - originY) * scaleY);
		*(output++) = (float)((points[row, 2] - originX) * scaleX);
		*(output++) = (float)((points[row, 3] - originY) * scaleY);
		int remaining = layout.mtsph[index] / 2;
		while (0 < remaining--)
		{
			row++;
			if (row == rowCount)
			{
				row = 0;
			}
			*(output++) = (float)((points[row, 0] - originX) * scaleX);
			*(output++) = (float)((points[row, 1] - originY) * scaleY);
			*(output++) = (float)((points[row, 2] - originX) * scaleX);
			*(output++) = (float)((points[row, 3] - originY) * scaleY);
		}
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
	private static unsafe void mtrrh(double[][,] blocks, jjkod layout, int index, float* output)
	{
		if (blocks == null || layout.mtsov[index] < 1 || layout.mtsph[index] < 1)
		{
			return;
		}
		int block = layout.mtsoz[index];
		int start = layout.mtspi[index];
		int total = layout.mtsph[index];
		double[,] points = blocks[block];
		int end = points.GetLength(0);
		bool done = false;
		// This fast path applies when the exact range fits inside the first block.
		if (layout.mtspe[index] && start + total <= end)
		{
			end = start + total;
			done = true;
		}
		double originX = points[start, 0];
		double scaleX = layout.mtsou[index, 0];
		double originY = layout.mtsot[index, 1];
		double scaleY = layout.mtsou[index, 1];
		for (int i = start; i < end; i++)
		{
			*(output++) = (float)((points[i, 0] - originX) * scaleX);
			*(output++) = (float)((points[i, 1] - originY) * scaleY);
		}
		if (done)
		{
			return;
		}
		int copied = end - start;
		int blockCount = blocks.GetLength(0);
		while (!done)
		{
			if (total <= copied)
			{
				break;
			}
			block++;
			if (block == blockCount)
			{
				block = 0;
			}
			points = blocks[block];
			end = points.GetLength(0);
			copied += end;
			// Trims the last block to the exact total. For total=10, start=3 and 8-row blocks: the
			// first block gives 5 points and the next block is cut to 5 rows, for 10 in all.
			if (layout.mtspe[index] && total < copied)
			{
				end -= copied - total;
				done = true;
			}
			for (int j = 0; j < end; j++)
			{
				*(output++) = (float)((points[j, 0] - originX) * scaleX);
				*(output++) = (float)((points[j, 1] - originY) * scaleY);
			}
		}
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
	private static unsafe void mtrrh(float[][] blocks, jjkod layout, int index, float* output)
	{
		int total = layout.mtsph[index];
		if (blocks == null || layout.mtsov[index] < 1 || total < 1)
		{
			return;
		}
		int block = layout.mtsoz[index];
		int lastBlock = layout.mtspb[index];
		int start = layout.mtspi[index];
		int end = blocks[block].Length;
		// If the requested total fits in the first block, that block becomes the last one, so the
		// loop below does not run.
		if (layout.mtspe[index] && total < end)
		{
			end = start + total;
			if (blocks[block].Length < end)
			{
				end = blocks[block].Length;
			}
			else
			{
				lastBlock = block;
			}
		}
		for (int i = start; i < end; i++)
		{
			*(output++) = blocks[block][i];
		}
		int copied = end - start;
		int blockCount = blocks.GetLength(0);
		// The comparison uses the block just finished, before the increment, so `lastBlock` itself
		// is included. The index wraps to 0 after the final block.
		while (block++ != lastBlock && copied < total)
		{
			if (block == blockCount)
			{
				block = 0;
			}
			end = blocks[block].Length;
			int k = 0;
			while (k < end && copied++ < total)
			{
				*(output++) = blocks[block][k];
				k++;
			}
		}
	}

	/// <summary>
	/// Uploads whichever array `dd.mtqzr` names. Every type except `mtqzt` goes through a
	/// DataStream. The stream is disposed after the context lock is released.
	/// </summary>
	internal static unsafe void UpdateCpuWritableBuffer(SharpDX.Direct3D11.DeviceContext context, SharpDX.Direct3D11.Buffer buffer, jjklc dd)
	{
		dd.mtraw();
		SharpDX.DataStream stream = null;
		lock (context)
		{
			if (dd.mtqzr != jjklc.qmcfl.mtqzt)
			{
				context.MapSubresource(buffer, SharpDX.Direct3D11.MapMode.WriteDiscard, SharpDX.Direct3D11.MapFlags.None, out stream);
			}
			switch (dd.mtqzr)
			{
			case jjklc.qmcfl.mtrab:
				stream.WriteRange(dd.mtrab);
				break;
			// Packs each vertex by hand as 24 bytes: two floats, an int, two floats, then an int.
			case jjklc.qmcfl.mtqzt:
			{
				SharpDX.DataBox dataBox = context.MapSubresource(buffer, 0, SharpDX.Direct3D11.MapMode.WriteDiscard, SharpDX.Direct3D11.MapFlags.None);
				System.IntPtr address = new System.IntPtr(dataBox.DataPointer.ToInt64());
				float* floatPtr = (float*)address.ToPointer();
				int* intPtr = (int*)floatPtr;
				for (int i = 0; i < dd.mtqzt.Length; i++)
				{
					*floatPtr = dd.mtqzt[i].mtpzo;
					floatPtr[1] = dd.mtqzt[i].mtpzp;
					floatPtr += 2;
					intPtr = (int*)floatPtr;
					*intPtr = dd.mtqzt[i].mtpzj;
					intPtr++;
					floatPtr = (float*)intPtr;
					*floatPtr = dd.mtqzt[i].mtpzs.X;
					floatPtr[1] = dd.mtqzt[i].mtpzs.Y;
					floatPtr += 2;
					intPtr = (int*)floatPtr;
					*intPtr = dd.mtqzt[i].mtpzt;
					intPtr++;
					floatPtr = (float*)intPtr;
				}
				break;
			}
			case jjklc.qmcfl.mtqzu:
				stream.WriteRange(dd.mtqzu);
				break;
			case jjklc.qmcfl.mtqzv:
				stream.WriteRange(dd.mtqzv);
				break;
			case jjklc.qmcfl.mtqzw:
				stream.WriteRange(dd.mtqzw);
				break;
			case jjklc.qmcfl.mtqzx:
				stream.WriteRange(dd.mtqzx);
				break;
			case jjklc.qmcfl.mtqzy:
				stream.WriteRange(dd.mtqzy);
				break;
			case jjklc.qmcfl.mtqzz:
				stream.WriteRange(dd.mtqzz);
				break;
			case jjklc.qmcfl.mtraa:
				stream.WriteRange(dd.mtraa);
				break;
			}
			context.UnmapSubresource(buffer, 0);
		}
		if (stream != null)
		{
			stream.Dispose();
		}
	}

	/// <summary>
	/// Writes the whole array from offset 0 while the context is locked.
	/// </summary>
	internal static void UpdateCpuWritableBuffer<T>(SharpDX.Direct3D11.DeviceContext Context, SharpDX.Direct3D11.Buffer DestBuffer, T[] InArray) where T : struct
	{
		SharpDX.DataStream dataStream;
		lock (Context)
		{
			Context.MapSubresource(DestBuffer, SharpDX.Direct3D11.MapMode.WriteDiscard, SharpDX.Direct3D11.MapFlags.None, out dataStream);
			dataStream.WriteRange(InArray);
			Context.UnmapSubresource(DestBuffer, 0);
		}
		dataStream.Dispose();
	}

	/// <summary>
	/// Locks the context first, then the buffer, the same order used below. Keeping this order
	/// everywhere avoids two threads each holding one lock while waiting for the other.
	/// </summary>
	internal static void UpdateCpuWritableBuffer<T>(SharpDX.Direct3D11.DeviceContext Context, System.Threading.SpinLock Lock, SharpDX.Direct3D11.Buffer DestBuffer, T[] InArray) where T : struct
	{
		SharpDX.DataStream dataStream;
		lock (Context)
		{
			lock (DestBuffer)
			{
				Context.MapSubresource(DestBuffer, SharpDX.Direct3D11.MapMode.WriteDiscard, SharpDX.Direct3D11.MapFlags.None, out dataStream);
				dataStream.WriteRange(InArray);
				Context.UnmapSubresource(DestBuffer, 0);
			}
		}
		dataStream.Dispose();
	}

	/// <summary>
	/// Copies `count * stride` bytes from the start of `data` into `destBuffer`. For example, 100
	/// elements of 24 bytes copy 2400 bytes. `data` must be an array of blittable elements, because
	/// pinning any other object makes `GCHandle.Alloc` throw.
	/// </summary>
	internal static void UpdateCpuWritableBuffer(SharpDX.Direct3D11.DeviceContext context, SharpDX.Direct3D11.Buffer destBuffer, System.Collections.IList data, int stride, int count, System.Threading.SpinLock contextLock)
	{
		if (data == null)
		{
			throw new System.ArgumentException(jjkxj.mudtt(57227));
		}
		int byteCount = count * stride;
		if (byteCount == 0 || destBuffer.IsDisposed)
		{
			return;
		}
		jjkli.mtrds(destBuffer, context);
		lock (context)
		{
			SharpDX.DataStream dataStream;
			// `mtrmc` chooses the strategy. Mode 0 pins `data` and frees the handle in `finally`.
			// Mode 1 also holds `data.SyncRoot` while pinning and copying. Any other value throws.
			switch (mtrmc)
			{
			case 0:
			{
				System.Runtime.InteropServices.GCHandle handle = System.Runtime.InteropServices.GCHandle.Alloc(data, System.Runtime.InteropServices.GCHandleType.Pinned);
				System.IntPtr address = handle.AddrOfPinnedObject();
				try
				{
					lock (destBuffer)
					{
						context.MapSubresource(destBuffer, SharpDX.Direct3D11.MapMode.WriteDiscard, SharpDX.Direct3D11.MapFlags.None, out dataStream);
						dataStream.WriteRange(address, byteCount);
						context.UnmapSubresource(destBuffer, 0);
					}
				}
				catch (System.Exception ex)
				{
					throw ex;
				}
				finally
				{
					handle.Free();
				}
				break;
			}
			case 1:
			{
				lock (data.SyncRoot)
				{
					System.Runtime.InteropServices.GCHandle handle = System.Runtime.InteropServices.GCHandle.Alloc(data, System.Runtime.InteropServices.GCHandleType.Pinned);
					System.IntPtr address = handle.AddrOfPinnedObject();
					lock (destBuffer)
					{
						context.MapSubresource(destBuffer, SharpDX.Direct3D11.MapMode.WriteDiscard, SharpDX.Direct3D11.MapFlags.None, out dataStream);
						dataStream.WriteRange(address, byteCount);
						context.UnmapSubresource(destBuffer, 0);
					}
					handle.Free();
				}
				break;
			}
			default:
				throw new System.ArgumentException(jjkxj.mudtt(57324));
			}
			dataStream.Dispose();
		}
	}

	/// <summary>
	/// Reads back the whole buffer, which needs CPU read access for a Read map. If the stream
	/// cannot be read, a zero-filled array of the buffer's length is returned.
	/// </summary>
	internal static byte[] mtrri(SharpDX.Direct3D11.DeviceContext context, SharpDX.Direct3D11.Buffer buffer)
	{
		context.MapSubresource(buffer, SharpDX.Direct3D11.MapMode.Read, SharpDX.Direct3D11.MapFlags.None, out SharpDX.DataStream stream);
		byte[] bytes = new byte[stream.Length];
		if (stream.CanRead)
		{
			stream.Read(bytes, 0, (int)stream.Length);
		}
		stream.Dispose();
		context.UnmapSubresource(buffer, 0);
		return bytes;
	}

	/// <summary>
	/// Takes no lock on the context, unlike the `UpdateCpuWritableBuffer` overloads.
	/// </summary>
	private static void mtrrj<T>(SharpDX.Direct3D11.DeviceContext context, SharpDX.Direct3D11.Resource resource, T[] data) where T : struct
	{
		context.MapSubresource(resource, 0, SharpDX.Direct3D11.MapMode.WriteDiscard, SharpDX.Direct3D11.MapFlags.None, out SharpDX.DataStream stream);
		stream.WriteRange(data);
		context.UnmapSubresource(resource, 0);
		stream.Dispose();
	}

	/// <summary>
	/// Keeps the GPU index buffer of `drawData` in step with `mtrae` and sets `mtqal` to the index
	/// count. Lists with fewer than 2 indices are skipped, but the dirty flag is still cleared.
	/// </summary>
	private void mtrrk(ref jjklc drawData)
	{
		bool dirty = drawData.mttrn;
		drawData.mttrn = false;
		if (drawData == null || drawData.mtrae == null || drawData.mtrae.Length <= 1)
		{
			return;
		}
		// Indices are 32-bit, so 4 indices need 16 bytes.
		int byteCount = drawData.mtrae.Length * 4;
		// The buffer is recreated only when it is missing, disposed or too small. A larger
		// existing buffer is reused, so capacity never shrinks.
		if (drawData.mtrai == null || drawData.mtrai.IsDisposed || drawData.mtrai.Description.SizeInBytes < byteCount)
		{
			ElvaRo.RenderingEngine.RenderingEngineBase.mttqz(ref drawData.mtrai);
			drawData.mtrai = SharpDX.Direct3D11.Buffer.Create(mtrfd, SharpDX.Direct3D11.BindFlags.IndexBuffer, drawData.mtrae, byteCount, SharpDX.Direct3D11.ResourceUsage.Dynamic, SharpDX.Direct3D11.CpuAccessFlags.Write, SharpDX.Direct3D11.ResourceOptionFlags.None, 0);
		}
		else if (dirty)
		{
			UpdateCpuWritableBuffer(drawData.mtrai, drawData.mtrae);
			drawData.mttrn = false;
		}
		drawData.mtqal = drawData.mtrae.Length;
	}

	/// <summary>
	/// Makes sure the depth texture matches the back-buffer size, then builds a fresh multisampled
	/// D24S8 view on each call. Depth is cleared to 1 and stencil to 0, which the LessEqual test in
	/// `muebs` relies on.
	/// </summary>
	private void mtrrl()
	{
		if (mtrjk == null || m_iBackBufferW != mtrjk.Description.Width || m_iBackBufferH != mtrjk.Description.Height)
		{
			mtrrm();
		}
		ElvaRo.RenderingEngine.RenderingEngineBase.mttqz(ref mtrjl);
		SharpDX.Direct3D11.DepthStencilViewDescription description = default(SharpDX.Direct3D11.DepthStencilViewDescription);
		description.Format = SharpDX.DXGI.Format.D24_UNorm_S8_UInt;
		description.Dimension = SharpDX.Direct3D11.DepthStencilViewDimension.Texture2DMultisampled;
		description.Texture2D.MipSlice = 0;
		mtrjl = new SharpDX.Direct3D11.DepthStencilView(mtrfd, mtrjk, description);
		mtred.ClearDepthStencilView(mtrjl, SharpDX.Direct3D11.DepthStencilClearFlags.Depth | SharpDX.Direct3D11.DepthStencilClearFlags.Stencil, 1f, 0);
	}
}

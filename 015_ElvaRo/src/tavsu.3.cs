/*
 * A Direct3D9 rendering engine that recolors line objects, chooses the surface to read back,
 * records back-buffer size changes and probes whether a hardware device is available. It also
 * clears the stencil buffer, disposes line, mesh and list objects, and builds grid surfaces, grid
 * line lists and ring outlines. Each builder takes the caller's object by reference, reuses it
 * when it is a tavsq and otherwise creates one and hands it back. The back-buffer width and height
 * fields set by rbrbw and rbrbx feed the projection built in rbrcc, and rbepg records whether the
 * last call changed the size.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using SharpDX;
using SharpDX.Direct3D9;

#region --- Direct3D9 rendering engine ---
internal partial class tavsu : RenderingEngineBase
{
	#region Line color

	private static void rbesi(
		ref ColorRD color,
		tavsq line, ref int oldLineColor)
	{
		// The per-index delegates passed to Parallel.For are instance methods of this object, so
		// the line and the packed color they work on must be stored in it before the loop starts.
		// If the line is null, or both vertex arrays are null or empty, oldLineColor keeps the
		// caller's value.
		xtxxn currentCache = new xtxxn();
		currentCache.rbexb = line;
		currentCache.rbewg = color.rbhbh();
		if (currentCache.rbexb != null)
		{
			currentCache.rbexb.LineColor = System.Drawing.Color.FromArgb(color.rbhbh());
			if (currentCache.rbexb.rbekk != null && currentCache.rbexb.rbekk.Length > 0)
			{
				// Only the first vertex's color is reported back, so a line with mixed vertex
				// colors loses the others. rbekk is preferred, and rbekl is used only when rbekk
				// is missing or empty.
				oldLineColor = currentCache.rbexb.rbekk[0].Color;
				// tavrp.rbegm is passed as the ParallelOptions of Parallel.For, so it limits how
				// the per-vertex work is spread over threads.
				Parallel.For(0, currentCache.rbexb.rbekk.Length, tavrp.rbegm, new Action<int>(currentCache.rbfaf));
			}
			else if (currentCache.rbexb.rbekl != null && currentCache.rbexb.rbekl.Length > 0)
			{
				oldLineColor = currentCache.rbexb.rbekl[0].Color;
				Parallel.For(0, currentCache.rbexb.rbekl.Length, tavrp.rbegm, new Action<int>(currentCache.rbfag));
			}
		}
	}

	#endregion

	#region Public Methods

	/// <summary>
	/// FixedWidthLine change color.
	/// </summary>
	/// <param name="objFixedWidthLine"></param>
	/// <param name="color"></param>
	/// <returns></returns>
	public override int rbrbu(tawbn objFixedWidthLine, int color)
	{
		// Objects that are not tavsr are left untouched and report 0, the same value returned when
		// both vertex arrays are empty.
		tavsr fixedWidthLine = objFixedWidthLine as tavsr;
		if (fixedWidthLine == null)
			return 0;

		int oldColor = 0;

		// Only one array is recolored: rbelf when it has elements, otherwise rbekl. The result is
		// the first vertex's color before the change, for example 0xFF0000FF when the line was
		// uniformly that color.
		if (fixedWidthLine.rbelf != null && fixedWidthLine.rbelf.Length > 0)
		{
			oldColor = fixedWidthLine.rbelf[0].Color;
			for (int i = 0; i < fixedWidthLine.rbelf.Length; i++)
				fixedWidthLine.rbelf[i].Color = color;
		}
		else if (fixedWidthLine.rbekl != null && fixedWidthLine.rbekl.Length > 0)
		{
			oldColor = fixedWidthLine.rbekl[0].Color;
			for (int i = 0; i < fixedWidthLine.rbekl.Length; i++)
				fixedWidthLine.rbekl[i].Color = color;
		}

		return oldColor;
	}

	public override int rbrbv()
	{
		// The surface is chosen in priority order: the save surface, then the aux surface, then,
		// for a WPF control, the cached rbeqa target. Whichever is chosen is wrapped in tavtc and
		// passed to rbhoj.rbhzp, whose int is returned.
		if (m_bUseSaveSurface)
			return rbhoj.rbhzp(new tavtc(rbepd), true);
		else if (m_bUseAuxSurface)
			return rbhoj.rbhzp(new tavtc(rbepb), true);
		else if (m_bIsWPFControl)
		{
			// rbeqa is fetched from the device only when it is missing or disposed. When it is
			// still valid, control falls through and render target 0 is fetched anew below.
			if (rbeqa == null || rbeqa.IsDisposed)
			{
				rbeqa = rbeph.GetRenderTarget(0);
				return rbhoj.rbhzp(new tavtc(rbeqa), true);
			}
		}

		return rbhoj.rbhzp(new tavtc(rbeph.GetRenderTarget(0)), true);
	}

	public override void rbrbw(int iW, int iH)
	{
		// rbepg becomes true only when the size differs from the stored one. Going from 800x600 to
		// 800x600 gives false, and going to 1024x600 gives true.
		rbepg = m_iBackBufferW != iW || m_iBackBufferH != iH;
		m_iBackBufferW = iW;
		m_iBackBufferH = iH;
		if (m_bIsWPFControl)
			m_bUseSaveSurface = true;
	}

	public override void rbrbx(int iW, int iH)
	{
		// Identical to rbrbw, except that a WPF control switches the save surface off here instead
		// of on.
		rbepg = m_iBackBufferW != iW || m_iBackBufferH != iH;
		m_iBackBufferW = iW;
		m_iBackBufferH = iH;
		if (m_bIsWPFControl)
			m_bUseSaveSurface = false;
	}

	public override bool rbrby()
	{
		return rbemt == DeviceType.Hardware;
	}

	public override bool rbrbz()
	{
		return rbeny;
	}

	public override bool rbrca()
	{
		return rbemu;
	}

	public static bool rbesj(bool isWPFControl)
	{
		// A zero handle skips the monitor search, so adapter 0 is tested with a Direct3D object
		// that is created and disposed inside the call.
		return rbesj(new System.IntPtr(0), isWPFControl, null);
	}

	private static SharpDX.Direct3D9.Direct3D rbesk(bool isWPFControl, tavsu rndr = null)
	{
		SharpDX.Direct3D9.Direct3D direct3D = null;
		// For WPF controls Direct3DEx is tried first, and the outcome is recorded on rndr.rbepi
		// when a renderer is given. On failure rbeoy is cleared as well and the plain Direct3D
		// object is tried next.
		if (isWPFControl)
		{
			try
			{
				direct3D = new SharpDX.Direct3D9.Direct3DEx();
				if (rndr != null)
					rndr.rbepi = true;
			}
			catch (System.Exception)
			{
				if (rndr != null)
				{
					rndr.rbepi = false;
					rndr.rbeoy = false;
				}
			}
		}
		if (direct3D == null)
		{
			try
			{
				// If this also throws, null is returned, and callers must treat null as no
				// Direct3D9 available.
				direct3D = new SharpDX.Direct3D9.Direct3D();
			}
			catch
			{
				//fails to create default Direct3D
			}
		}
		return direct3D;
	}

	private static bool rbesj(System.IntPtr parentHandle, bool isWPFControl, SharpDX.Direct3D9.Direct3D d3d9 = null)
	{
		// disposed marks an object created here, so only that one is disposed at the end. An
		// object supplied by the caller stays alive.
		bool disposed = false;

		if (d3d9 == null)
		{
			d3d9 = rbesk(isWPFControl, null);
			disposed = true;
		}

		if (d3d9 == null)
			return false; //can't create d3d9 context

		int adapter = 0;

		try
		{
			// The adapter search runs only for a nonzero window handle on a system with more than
			// one adapter. Any exception during the search leaves adapter 0 in use.
			if (parentHandle.ToInt64() != 0 && 1 < d3d9.AdapterCount)
			{
				//monitor nearest to the window
				System.IntPtr hmon = RenderingEngineBase.rbidj(parentHandle, 2u);

				//find the adapter that matches this monitor handle.
				for (int i = 0; i < d3d9.AdapterCount; i++)
				{
					if (hmon == d3d9.Adapters[i].Monitor)
					{
						adapter = i;
						break;
					}
				}
			}
		}
		catch (System.Exception)
		{
		}

		DisplayMode displayMode = d3d9.GetAdapterDisplayMode(adapter);
		// Tests for a hardware device in windowed mode with an A8R8G8B8 back buffer over the
		// adapter's current display format.
		bool result = d3d9.CheckDeviceType(adapter, DeviceType.Hardware, displayMode.Format, Format.A8R8G8B8, true);

		if (disposed)
			d3d9.Dispose();

		return result;
	}

	/// <summary>
	/// Clears the stencil buffer of the device.
	/// </summary>
	/// <param name="color"></param>
	/// <param name="stencilValue"></param>
	public override void rbhmh(ColorRD color, int stencilValue = 0)
	{
		if (rbeph != null)
		{
			SharpDX.Mathematics.Interop.RawColorBGRA clearColor = default(SharpDX.Mathematics.Interop.RawColorBGRA);
			clearColor.A = color.A;
			clearColor.B = color.B;
			clearColor.G = color.G;
			clearColor.R = color.R;
			// ClearFlags.Stencil limits the clear to the stencil buffer, so the color copied above
			// and the depth value 1.0 have no effect. Only stencilValue is written.
			rbeph.Clear(ClearFlags.Stencil, clearColor, 1.0f, stencilValue);
		}
	}

	public override void rbrcb(int id)
	{
		m_iRemoteDeskTopVendorId = id;
	}

	public override void rbrcc()
	{
		// Top and bottom are passed as height and 0, so y grows downward in pixel units. For a
		// 1024x768 back buffer, x spans 0 to 1024 and y spans 0 to 768, with depth from 0 to 1.
		rbics = Matrix.OrthoOffCenterLH(0, m_iBackBufferW, m_iBackBufferH, 0, 0, 1);
		rbqxw(null);
	}

	public override void rbrcd()
	{
	}

	/// <summary>
	/// Dispose object.
	/// </summary>
	/// <param name="obj"></param>
	public static void rbesl(object obj)
	{
		// tavsr is tested before tavsq, so an object that is both is disposed once through the
		// tavsr branch.
		tavsr objFixedLine = obj as tavsr;
		tavsq objNormalLine = obj as tavsq;
		if (objFixedLine != null)
		{
			objFixedLine.Dispose();
		}
		else if (objNormalLine != null)
		{
			objNormalLine.Dispose();
		}
		else if (obj is Mesh)
			(obj as Mesh).Dispose();
		else if (obj is IList)
		{
			// Lists are walked recursively, so nested lists are handled as well. Null and any
			// other type are ignored.
			foreach (object item in obj as IList)
			{
				rbesl(item);
			}
		}
	}

	/// <summary>
	/// Prepare Simple 3D object.
	/// </summary>
	public override void rbrce(
		ref tawbn objSimple3D,
		ref tawbn objIndicesObject,
		jjbmd modeID,
		int vertexCount,
		ColorRD color,
		tavws coordinateTransform,
		int direction,
		bool invertX,
		bool invertZ,
		int columnCount,
		int rowCount,
		ref Vector3[][] vertices,
		ref int[] colors,
		Vector2[][] texture,
		int facets,
		bool use32BitIdx,
		ref int OldVertexCount,
		ref int OldFacetCount,
		ref int OldRowCount,
		ref int OldColumnCount,
		bool ignoreFacets,

		bool useOpenGL,
		bool useHeightColors,
		bool generateTexture,
		bool isInvalid,
		bool useOnlyVertexColors,

		ref object OldVertexBuffer,
		ref object OldIndexBuffer,
		ref tavvy OldRenderMode,
		float[,] surfaceValues
		)
	{
		// A new object starts in render mode rbelq and is written back through the ref parameter
		// immediately, so the caller keeps it even if a later step throws.
		tavsq simple3D = null;
		if (objSimple3D is tavsq)
			simple3D = objSimple3D as tavsq;
		else
		{
			simple3D = new tavsq(this);
			simple3D.rbekj = tavvy.rbelq;
			objSimple3D = simple3D;
		}

		// These are cell counts, not vertex counts. With 4 rows and 3 columns the grid has 3 by 2
		// cells, 12 triangles and 36 indices.
		int iIndexCountX = rowCount - 1;
		int iIndexCountY = columnCount - 1;

		bool useCoordinates = false;
		ushort[] prevTrianglesShort = null;
		uint[] prevTrianglesLong = null;

		// The earlier triangle arrays are captured now because the index rebuild below overwrites
		// them on simple3D when simple3D is its own index source.
		tavsq indicesSource = null;
		if (objIndicesObject is tavsq)
			indicesSource = objIndicesObject as tavsq;
		else
			indicesSource = simple3D;
		if (indicesSource != null)
		{
			prevTrianglesShort = indicesSource.rbekb;
			prevTrianglesLong = indicesSource.rbekc;
		}

		if (modeID == jjbmd.rbgte)
		{
			// In this mode the vertices carry texture coordinates in rbekn, the colored array is
			// dropped and the render mode becomes rbelt. Each vertex array is reallocated only
			// when vertexCount changes.
			simple3D.rbekk = null;
			if (simple3D.rbekn == null || simple3D.rbekn.Length != vertexCount)
			{
				simple3D.rbekn = new tavtj[vertexCount];
			}
			simple3D.rbekj = tavvy.rbelt;
			useCoordinates = true;
		}
		else if (modeID == jjbmd.rbihf || modeID == default(jjbmd) || modeID == jjbmd.rbgrr || modeID == jjbmd.rbgrq)
		{
			// For these modes the vertices live in rbekk and first receive one uniform color.
			// useCoordinates is still false in this branch, so the fill always runs, and mode
			// rbgrq replaces the colors per vertex further down.
			simple3D.rbekn = null;
			if (simple3D.rbekk == null || simple3D.rbekk.Length != vertexCount)
			{
				simple3D.rbekk = new tavth[vertexCount];
			}
			int colorValue = color.rbhbh();
			if (!useCoordinates)
			{
				for (int i = 0; i < vertexCount; i++)
					simple3D.rbekk[i].Color = colorValue;
			}
		}

		bool useVertexColors = modeID == jjbmd.rbgrq;
		int total = 0;

		if (useCoordinates)
		{
			// Texture extents default to 1 by 1. When rbenz is set, rbidn derives them from the
			// transformed area size. With texX 1 and 5 columns stepX is 0.25, so column 1 gets U
			// 0.25, or 0.75 when X is inverted.
			float texX = 1.0f;
			float texY = 1.0f;
			if (rbenz)
			{
				SizeFloat area = coordinateTransform.rbivb();
				RenderingEngineBase.rbidn((int)area.Width, (int)area.Height, out texX, out texY);
			}
			float stepX = texX / (columnCount - 1);
			float stepY = texY / (rowCount - 1);
			bool bInvertX = invertX;
			bool bInvertZ = invertZ;

			if (bInvertX && bInvertZ)
			{
				// Vertices are stored row by row, so output index total equals row * columnCount +
				// column, while the input is indexed [column][row]. invertX flips U, and V is
				// flipped when invertZ is false. Supplied texture coordinates are flipped against
				// 1.0, and generated ones against texX or texY.
				for (int row = 0; row < rowCount; row++)
				{
					for (int column = 0; column < columnCount; column++)
					{
						simple3D.rbekn[total].rbejm = vertices[column][row];
						if (texture != null)
						{
							simple3D.rbekn[total].rbejt.X = 1.0f - texture[column][row].X;
							simple3D.rbekn[total].rbejt.Y = texture[column][row].Y;
						}
						else
						{
							simple3D.rbekn[total].rbejt.X = texX - column * stepX;
							simple3D.rbekn[total].rbejt.Y = row * stepY;
						}
						total++;
					}
				}
			}
			else if (bInvertX && !bInvertZ)
			{
				for (int row = 0; row < rowCount; row++)
				{
					for (int column = 0; column < columnCount; column++)
					{
						simple3D.rbekn[total].rbejm = vertices[column][row];
						if (texture != null)
						{
							simple3D.rbekn[total].rbejt.X = 1.0f - texture[column][row].X;
							simple3D.rbekn[total].rbejt.Y = 1.0f - texture[column][row].Y;
						}
						else
						{
							simple3D.rbekn[total].rbejt.X = texX - column * stepX;
							simple3D.rbekn[total].rbejt.Y = texY - row * stepY;
						}
						total++;
					}
				}
			}
			else if (!bInvertX && bInvertZ)
			{
				for (int row = 0; row < rowCount; row++)
				{
					for (int column = 0; column < columnCount; column++)
					{
						simple3D.rbekn[total].rbejm = vertices[column][row];
						if (texture != null)
						{
							simple3D.rbekn[total].rbejt.X = texture[column][row].X;
							simple3D.rbekn[total].rbejt.Y = texture[column][row].Y;
						}
						else
						{
							simple3D.rbekn[total].rbejt.X = column * stepX;
							simple3D.rbekn[total].rbejt.Y = row * stepY;
						}
						total++;
					}
				}
			}
			else
			{
				for (int row = 0; row < rowCount; row++)
				{
					for (int column = 0; column < columnCount; column++)
					{
						simple3D.rbekn[total].rbejm = vertices[column][row];
						if (texture != null)
						{
							simple3D.rbekn[total].rbejt.X = texture[column][row].X;
							simple3D.rbekn[total].rbejt.Y = 1.0f - texture[column][row].Y;
						}
						else
						{
							simple3D.rbekn[total].rbejt.X = column * stepX;
							simple3D.rbekn[total].rbejt.Y = texY - row * stepY;
						}
						total++;
					}
				}
			}
		}
		else if (modeID == jjbmd.rbihg)
		{
			//Surface grid
			simple3D.rbekn = null;
			// Each vertex here carries a scalar from surfaceValues[column, row] in rbeko, the
			// other two arrays are dropped and the render mode becomes rbelr. This branch is
			// reached only when useCoordinates is false, so the fill always runs.
			simple3D.rbekk = null;
			simple3D.rbekj = tavvy.rbelr;
			if (simple3D.rbeko == null || simple3D.rbeko.Length != vertexCount)
			{
				simple3D.rbeko = new tavti[vertexCount];
			}

			if (!useCoordinates)
			{
				for (int row = 0; row < rowCount; row++)
				{
					for (int column = 0; column < columnCount; column++)
					{
						simple3D.rbeko[total].Value = surfaceValues[column, row];
						simple3D.rbeko[total++].rbejm = vertices[column][row];
					}
				}
			}
		}
		else
		{
			// Positions are written into rbekk in the same row-major order. For rbgrq,
			// colors[total] must also be row-major with at least rowCount * columnCount entries.
			for (int row = 0; row < rowCount; row++)
			{
				for (int column = 0; column < columnCount; column++)
				{
					simple3D.rbekk[total].rbejm = vertices[column][row];
					if (useVertexColors)
					{
						simple3D.rbekk[total].Color = colors[total];
					}
					total++;
				}
			}
		}

		//Check whether the previous index buffer can be reused.
		IndexBuffer indexBuffer = OldIndexBuffer as IndexBuffer;
		// Indices are reused only when an index source exists, both stored counter pairs match,
		// the previous index buffer is alive and generateTexture is set.
		bool bSamePositions = indicesSource != null
			&& OldVertexCount == OldRowCount
			&& OldFacetCount == OldColumnCount
			&& indexBuffer != null
			&& !indexBuffer.IsDisposed
			&& generateTexture;
		// A source without any index array forces a rebuild even when every other condition
		// matches.
		if (indicesSource != null && indicesSource.rbekb == null && indicesSource.rbekc == null)
		{
			bSamePositions = false;
		}

		if (!bSamePositions)
		{
			// Each cell gives the triangles (r,c), (r,c+1), (r+1,c) and (r+1,c), (r,c+1),
			// (r+1,c+1). With 3 columns, cell 0,0 gives 0,1,3 and 3,1,4. facets must be at least 2
			// * cells, or the array is too small.
			uint[] tempTriangles = new uint[facets * 3];
			int tempTriCov = 0;

			for (int row = 0; row < iIndexCountX; row++)
			{
				for (int column = 0; column < iIndexCountY; column++)
				{
					tempTriangles[tempTriCov] = (uint)(row * columnCount + column);
					tempTriangles[tempTriCov + 1] = (uint)(row * columnCount + column + 1);
					tempTriangles[tempTriCov + 2] = (uint)((row + 1) * columnCount + column);
					tempTriangles[tempTriCov + 3] = tempTriangles[tempTriCov + 2];
					tempTriangles[tempTriCov + 4] = tempTriangles[tempTriCov + 1];
					tempTriangles[tempTriCov + 5] = (uint)((row + 1) * columnCount + column + 1);
					tempTriCov += 6;
				}
			}

			// Only the array matching the index width is written, 32-bit into rbekc or converted
			// by rbetw into rbekb. The other array keeps whatever it held before.
			if (rbeqg == xtxvx.rbevm)
			{
				simple3D.rbekc = tempTriangles;
			}
			else
			{
				simple3D.rbekb = rbetw(tempTriangles);
			}

			// Recording the counters lets the comparison above succeed on the next call with
			// unchanged dimensions.
			OldVertexCount = OldRowCount;
			OldFacetCount = OldColumnCount;
		}
		else
		{
			// The arrays captured from the index source are taken over unchanged.
			simple3D.rbekb = prevTrianglesShort;
			simple3D.rbekc = prevTrianglesLong;
		}

		// Under OpenGL the flag is inverted again, so it ends up equal to ignoreFacets.
		bool gridNot = !ignoreFacets;
		if (useOpenGL)
		{
			gridNot = !gridNot;
		}

		//Update also the temporary array.
		if (!useHeightColors && generateTexture)
		{
			// rbeue needs 32-bit indices. When rbeqg has its default value, the short indices in
			// rbekb are widened by rbeuc first. The vertex array passed matches the layout chosen
			// above.
			uint[] tricov = simple3D.rbekc;
			if (rbeqg == default(xtxvx))
			{
				tricov = rbeuc(simple3D.rbekb);
			}

			if (useCoordinates)
			{
				rbeue(simple3D.rbekn, tricov, gridNot);
			}
			else if (simple3D.rbekk != null)
			{
				rbeue(simple3D.rbekk, tricov, gridNot);
			}
			else if (simple3D.rbeko != null)
			{
				rbeue(simple3D.rbeko, tricov, gridNot);
			}
		}

		if (!generateTexture)
		{
			// rbqzo may return a different object, which is why simple3D is written back to
			// objSimple3D afterwards.
			simple3D = (tavsq)rbqzo(simple3D);
			if (!isInvalid && !useHeightColors)
			{
				if (useCoordinates)
				{
					rbeva(simple3D.rbekn, gridNot);
				}
				else if (simple3D.rbekk != null)
				{
					rbetz(simple3D.rbekk, gridNot);
				}
				else if (simple3D.rbeko != null)
				{
					rbetz(simple3D.rbeko, gridNot);
				}
			}
		}

		if (indicesSource != simple3D)
		{
			// The separate index source is handed to tawbn.rbgkz only after its arrays have been
			// copied, and never when it is simple3D itself.
			tawbn.rbgkz(indicesSource);
		}

		objSimple3D = simple3D;

		if (use32BitIdx)
		{
			// The GPU buffers are built only when use32BitIdx is set. The index buffer is rebuilt
			// only when the indices were regenerated or none is stored. OldRenderMode reports
			// rbelt for textured grids and rbelq otherwise, and it stays unchanged when
			// use32BitIdx is false.
			OldVertexBuffer = simple3D.rbekr = rbrbk(OldVertexBuffer, simple3D, false) as tavsn;
			if (!bSamePositions || simple3D.rbekq == null)
			{
				OldIndexBuffer = simple3D.rbekq = rbrbl(OldIndexBuffer, simple3D, false) as tavso;
			}
			if (simple3D.rbekj == tavvy.rbelt)
			{
				OldRenderMode = tavvy.rbelt;
				return;
			}
			OldRenderMode = tavvy.rbelq;
		}
	}

	public override void rbrcf(
		int columnCount,
		int rowCount,
		ref tawbn objGrid,
		ref Vector3[][] vertices,
		ref int[] colors,
		tavwb pattern,
		int color,
		float width,
		tavvz lineStyle,
		int patternScale,
		Vector3 offset,
		bool useColors,
		bool useValues,
		float[,] values)
	{
		tavsq grid = null;
		if (objGrid is tavsq)
		{
			grid = objGrid as tavsq;
		}
		else
		{
			grid = new tavsq(this);
			objGrid = grid;
		}

		// Horizontal segments number rowCount * (columnCount - 1) and vertical ones columnCount *
		// (rowCount - 1). With 3 columns and 2 rows that is 4 + 3 = 7 segments and 14 endpoints.
		int segmentCount = rowCount * (columnCount - 1) + columnCount * (rowCount - 1);
		Vector3 start;
		Vector3 end;

		if (pattern != default(tavwb))
		{
			// The patterned path collects line-list endpoints, two per segment with the offset
			// applied. For each vertex the segment to its right comes first, then the segment
			// below it. useValues takes precedence over useColors, and colors is indexed
			// row-major.
			int pointIndex = 0;
			Vector3[] points = new Vector3[segmentCount * 2];
			float[] pointValues = null;
			ColorRD[] pointColors = null;
			if (useValues)
			{
				pointValues = new float[segmentCount * 2];
			}
			else if (useColors)
			{
				pointColors = new ColorRD[segmentCount * 2];
			}

			for (int row = 0; row < rowCount; row++)
			{
				for (int column = 0; column < columnCount; column++)
				{
					if (column < columnCount - 1)
					{
						if (useValues)
							pointValues[pointIndex] = values[column, row];
						else if (useColors)
							pointColors[pointIndex] = ColorRD.FromArgb(colors[column + row * columnCount]);
						start = vertices[column][row];
						points[pointIndex].X = start.X + offset.X;
						points[pointIndex].Y = start.Y + offset.Y;
						points[pointIndex].Z = start.Z + offset.Z;

						if (useValues)
							pointValues[pointIndex + 1] = values[column + 1, row];
						else if (useColors)
							pointColors[pointIndex + 1] = ColorRD.FromArgb(colors[column + 1 + row * columnCount]);
						end = vertices[column + 1][row];
						points[pointIndex + 1].X = end.X + offset.X;
						points[pointIndex + 1].Y = end.Y + offset.Y;
						points[pointIndex + 1].Z = end.Z + offset.Z;
						pointIndex += 2;
					}
					if (row < rowCount - 1)
					{
						if (useValues)
							pointValues[pointIndex] = values[column, row];
						else if (useColors)
							pointColors[pointIndex] = ColorRD.FromArgb(colors[column + row * columnCount]);
						start = vertices[column][row];
						points[pointIndex].X = start.X + offset.X;
						points[pointIndex].Y = start.Y + offset.Y;
						points[pointIndex].Z = start.Z + offset.Z;

						if (useValues)
							pointValues[pointIndex + 1] = values[column, row + 1];
						else if (useColors)
							pointColors[pointIndex + 1] = ColorRD.FromArgb(colors[column + (row + 1) * columnCount]);
						end = vertices[column][row + 1];
						points[pointIndex + 1].X = end.X + offset.X;
						points[pointIndex + 1].Y = end.Y + offset.Y;
						points[pointIndex + 1].Z = end.Z + offset.Z;
						pointIndex += 2;
					}
				}
			}

			// The old grid object is released through rbhzt and replaced by a newly built line, so
			// the tavsq prepared above is not used on this path.
			RenderingEngineBase.rbhzt<tawbn>(ref objGrid);

			if (useValues)
			{
				objGrid = CreateValueLine(points, true, width, pattern, lineStyle, patternScale, tavwa.rbejn, pointValues);
				return;
			}
			if (useColors)
			{
				objGrid = rbqyx(points, true, width, pattern, lineStyle, patternScale, tavwa.rbejn, pointColors, tavwd.rbgtu);
				return;
			}
			objGrid = rbqyx(points, true, width, pattern, lineStyle, patternScale, tavwa.rbejn, ColorRD.FromArgb(color), tavwd.rbgtu);
			return;
		}

		grid.rbejz = lineStyle;
		grid.rbgfc = patternScale;
		grid.rbeka = tavwa.rbejn;
		grid.rbejy = width;
		if (lineStyle == tavvz.rbgto)
		{
			// With style rbgto the render mode is cast from one of two numbers, depending on
			// useValues. Every other style uses rbelm.
			grid.rbekj = (tavvy)(useValues ? 10 : 9);
		}
		else
		{
			grid.rbekj = tavvy.rbelm;
		}

		if (useValues)
		{
			int valueIndex = 0;
			if (lineStyle == tavvz.rbgsl)
			{
				// For the rbgsl style each segment keeps just its two endpoints, each carrying the
				// value at its vertex.
				grid.rbekm = new tavte[segmentCount * 2];
				for (int row = 0; row < rowCount; row++)
				{
					for (int column = 0; column < columnCount; column++)
					{
						if (column < columnCount - 1)
						{
							start = vertices[column][row];
							grid.rbekm[valueIndex].rbejo = start.X + offset.X;
							grid.rbekm[valueIndex].rbejp = start.Y + offset.Y;
							grid.rbekm[valueIndex].rbfbg = start.Z + offset.Z;
							grid.rbekm[valueIndex++].Value = values[column, row];
							end = vertices[column + 1][row];
							grid.rbekm[valueIndex].rbejo = end.X + offset.X;
							grid.rbekm[valueIndex].rbejp = end.Y + offset.Y;
							grid.rbekm[valueIndex].rbfbg = end.Z + offset.Z;
							grid.rbekm[valueIndex++].Value = values[column + 1, row];
						}
						if (row < rowCount - 1)
						{
							start = vertices[column][row];
							grid.rbekm[valueIndex].rbejo = start.X + offset.X;
							grid.rbekm[valueIndex].rbejp = start.Y + offset.Y;
							grid.rbekm[valueIndex].rbfbg = start.Z + offset.Z;
							grid.rbekm[valueIndex++].Value = values[column, row];
							end = vertices[column][row + 1];
							grid.rbekm[valueIndex].rbejo = end.X + offset.X;
							grid.rbekm[valueIndex].rbejp = end.Y + offset.Y;
							grid.rbekm[valueIndex].rbfbg = end.Z + offset.Z;
							grid.rbekm[valueIndex++].Value = values[column, row + 1];
						}
					}
				}
				return;
			}

			// Other styles let rbiex expand each segment into several points. The value is
			// interpolated linearly by point index: with 5 points and end values 2 and 6, points
			// 0, 1 and 4 get 2, 3 and 6. The colors passed to rbiex are not read back on this
			// path.
			List<tavte> valuePoints = new List<tavte>(segmentCount * 2 * 2);
			Vector3[] valueSegment = new Vector3[2];
			int[] valueSegmentColors = new int[] { 0, int.MaxValue };
			for (int row = 0; row < rowCount; row++)
			{
				for (int column = 0; column < columnCount; column++)
				{
					if (column < columnCount - 1)
					{
						start = vertices[column][row];
						end = vertices[column + 1][row];
						valueSegment[0].X = start.X + offset.X;
						valueSegment[0].Y = start.Y + offset.Y;
						valueSegment[0].Z = start.Z + offset.Z;
						valueSegment[1].X = end.X + offset.X;
						valueSegment[1].Y = end.Y + offset.Y;
						valueSegment[1].Z = end.Z + offset.Z;
						tawbl[] linePoints = rbiex(valueSegment, (uint[])null, true, lineStyle, patternScale, valueSegmentColors);
						for (int p = 0; p < linePoints.Length; p++)
						{
							float value = values[column, row] + (float)p / (float)(linePoints.Length - 1) * (values[column + 1, row] - values[column, row]);
							valuePoints.Add(new tavte(linePoints[p].rbejm, value));
						}
					}
					if (row < rowCount - 1)
					{
						start = vertices[column][row];
						end = vertices[column][row + 1];
						valueSegment[0].X = start.X + offset.X;
						valueSegment[0].Y = start.Y + offset.Y;
						valueSegment[0].Z = start.Z + offset.Z;
						valueSegment[1].X = end.X + offset.X;
						valueSegment[1].Y = end.Y + offset.Y;
						valueSegment[1].Z = end.Z + offset.Z;
						tawbl[] linePoints = rbiex(valueSegment, (uint[])null, true, lineStyle, patternScale, valueSegmentColors);
						for (int p = 0; p < linePoints.Length; p++)
						{
							float value = values[column, row] + (float)p / (float)(linePoints.Length - 1) * (values[column, row + 1] - values[column, row]);
							valuePoints.Add(new tavte(linePoints[p].rbejm, value));
						}
					}
				}
			}
			grid.rbekm = valuePoints.ToArray();
			return;
		}

		int lineIndex = 0;
		if (lineStyle == tavvz.rbgsl)
		{
			// For rbgsl each endpoint takes its own vertex color from the row-major colors array,
			// or the single color when useColors is false.
			grid.rbekl = new tavtd[segmentCount * 2];
			for (int row = 0; row < rowCount; row++)
			{
				for (int column = 0; column < columnCount; column++)
				{
					if (column < columnCount - 1)
					{
						start = vertices[column][row];
						grid.rbekl[lineIndex].rbejo = start.X + offset.X;
						grid.rbekl[lineIndex].rbejp = start.Y + offset.Y;
						grid.rbekl[lineIndex].rbfbg = start.Z + offset.Z;
						if (useColors)
							grid.rbekl[lineIndex].Color = colors[row * columnCount + column];
						else
							grid.rbekl[lineIndex].Color = color;
						end = vertices[column + 1][row];
						grid.rbekl[lineIndex + 1].rbejo = end.X + offset.X;
						grid.rbekl[lineIndex + 1].rbejp = end.Y + offset.Y;
						grid.rbekl[lineIndex + 1].rbfbg = end.Z + offset.Z;
						if (useColors)
							grid.rbekl[lineIndex + 1].Color = colors[row * columnCount + column + 1];
						else
							grid.rbekl[lineIndex + 1].Color = color;
						lineIndex += 2;
					}
					if (row < rowCount - 1)
					{
						start = vertices[column][row];
						grid.rbekl[lineIndex].rbejo = start.X + offset.X;
						grid.rbekl[lineIndex].rbejp = start.Y + offset.Y;
						grid.rbekl[lineIndex].rbfbg = start.Z + offset.Z;
						if (useColors)
							grid.rbekl[lineIndex].Color = colors[row * columnCount + column];
						else
							grid.rbekl[lineIndex].Color = color;
						end = vertices[column][row + 1];
						grid.rbekl[lineIndex + 1].rbejo = end.X + offset.X;
						grid.rbekl[lineIndex + 1].rbejp = end.Y + offset.Y;
						grid.rbekl[lineIndex + 1].rbfbg = end.Z + offset.Z;
						if (useColors)
							grid.rbekl[lineIndex + 1].Color = colors[(row + 1) * columnCount + column];
						else
							grid.rbekl[lineIndex + 1].Color = color;
						lineIndex += 2;
					}
				}
			}
			return;
		}

		List<tavtd> linePointList = new List<tavtd>(segmentCount * 2 * 2);
		Vector3[] segment = new Vector3[2];
		// This array is reused for every segment and overwritten before each rbiex call. The
		// colors returned per generated point are kept as they are.
		int[] segmentColors = new int[] { 0, 1 };
		for (int row = 0; row < rowCount; row++)
		{
			for (int column = 0; column < columnCount; column++)
			{
				if (column < columnCount - 1)
				{
					start = vertices[column][row];
					end = vertices[column + 1][row];
					segment[0].X = start.X + offset.X;
					segment[0].Y = start.Y + offset.Y;
					segment[0].Z = start.Z + offset.Z;
					segment[1].X = end.X + offset.X;
					segment[1].Y = end.Y + offset.Y;
					segment[1].Z = end.Z + offset.Z;
					if (useColors)
					{
						segmentColors[0] = colors[row * columnCount + column];
						segmentColors[1] = colors[row * columnCount + column + 1];
					}
					else
					{
						segmentColors[0] = color;
						segmentColors[1] = color;
					}
					tawbl[] linePoints = rbiex(segment, (uint[])null, true, lineStyle, patternScale, segmentColors);
					for (int p = 0; p < linePoints.Length; p++)
					{
						linePointList.Add(new tavtd(linePoints[p].rbejm, linePoints[p].Color));
					}
				}
				if (row < rowCount - 1)
				{
					start = vertices[column][row];
					end = vertices[column][row + 1];
					segment[0].X = start.X + offset.X;
					segment[0].Y = start.Y + offset.Y;
					segment[0].Z = start.Z + offset.Z;
					segment[1].X = end.X + offset.X;
					segment[1].Y = end.Y + offset.Y;
					segment[1].Z = end.Z + offset.Z;
					if (useColors)
					{
						segmentColors[0] = colors[row * columnCount + column];
						segmentColors[1] = colors[(row + 1) * columnCount + column];
					}
					else
					{
						segmentColors[0] = color;
						segmentColors[1] = color;
					}
					tawbl[] linePoints = rbiex(segment, (uint[])null, true, lineStyle, patternScale, segmentColors);
					for (int p = 0; p < linePoints.Length; p++)
					{
						linePointList.Add(new tavtd(linePoints[p].rbejm, linePoints[p].Color));
					}
				}
			}
		}
		grid.rbekl = linePointList.ToArray();
	}

	private tawbn CreateValueLine(Vector3[] points, bool isLineList, float width, tavwb pattern, tavvz lineStyle, int patternScale, tavwa capStyle, float[] values)
	{
		//Vertex index is encoded as color to look up the value afterwards.
		ColorRD[] indexColors = new ColorRD[values.Length];
		// Entry i gets the packed value i, so the color of each generated vertex can later select
		// its value.
		for (int i = 0; i < indexColors.Length; i++)
		{
			indexColors[i] = ColorRD.FromArgb(i);
		}

		tavsq line = (tavsq)rbqyx(points, isLineList, width, pattern, lineStyle, patternScale, capStyle, indexColors, tavwd.rbgtu);
		// Each output vertex's Color is used as an index into values, so a vertex whose color is 1
		// receives values[1]. Positions and rbejn are copied across, rbekk is dropped and rbrfh is
		// called once rbeko holds the vertices.
		line.rbeko = new tavti[line.rbekk.Length];
		for (int i = 0; i < line.rbekk.Length; i++)
		{
			line.rbeko[i].rbejm.X = line.rbekk[i].rbejm.X;
			line.rbeko[i].rbejm.Y = line.rbekk[i].rbejm.Y;
			line.rbeko[i].rbejm.Z = line.rbekk[i].rbejm.Z;
			line.rbeko[i].rbejn = line.rbekk[i].rbejn;
			line.rbeko[i].Value = values[line.rbekk[i].Color];
		}
		line.rbekk = null;
		line.rbrfh();
		return line;
	}

	#endregion

	#region Public Methods from DX8 Windings

	public override void rbrcg(ref tawbn objEllipsc, int segmentCount, List<Vector3[]> listVertices, int color, double lineWidth, Vector3 offsetPoint, double thickLineWidth = 0)
	{
		tavsq ellipse = null;
		if (objEllipsc is tavsq)
		{
			ellipse = objEllipsc as tavsq;
		}
		else
		{
			ellipse = new tavsq(this);
			objEllipsc = ellipse;
		}

		// The width decides the path, but the thick path draws with thickLineWidth, not lineWidth.
		if (lineWidth <= 1.0)
		{
			// A ring of n points yields n - 1 segments between consecutive points, and the ring
			// closes only if its last point repeats its first. segmentCount must cover the sum of
			// all n - 1, or the array is too small.
			ellipse.rbekl = new tavtd[segmentCount * 2];
			ellipse.rbekj = tavvy.rbelm;
			Vector3 start;
			Vector3 end;
			int vertexIndex = 0;
			foreach (Vector3[] ring in listVertices)
			{
				int pointCount = ring.Length;

				if (pointCount > 1)
				{
					for (int i = 1; i < pointCount; i++)
					{
						start = ring[i - 1];
						end = ring[i];

						ellipse.rbekl[vertexIndex].rbejo = start.X + offsetPoint.X;
						ellipse.rbekl[vertexIndex].rbejp = start.Y + offsetPoint.Y;
						ellipse.rbekl[vertexIndex].rbfbg = start.Z + offsetPoint.Z;
						ellipse.rbekl[vertexIndex].Color = color;
						vertexIndex++;

						ellipse.rbekl[vertexIndex].rbejo = end.X + offsetPoint.X;
						ellipse.rbekl[vertexIndex].rbejp = end.Y + offsetPoint.Y;
						ellipse.rbekl[vertexIndex].rbfbg = end.Z + offsetPoint.Z;
						ellipse.rbekl[vertexIndex].Color = color;
						vertexIndex++;
					}
				}
			}
		}
		else
		{
			List<tavsq> streams = new List<tavsq>(listVertices.Count);

			foreach (Vector3[] vector3s in listVertices)
			{
				// Each ring becomes its own non-list solid line. The old object is released
				// through tawbn.rbiae, and the result of rbers over all rings replaces it.
				tavsq stream = (tavsq)rbqyx(vector3s, false, (float)thickLineWidth, tavwb.rbejn, tavvz.rbgsl, 1, tavwa.rbejn, (ColorRD)color, tavwd.rbgtt);
				streams.Add(stream);
			}

			tawbn.rbiae(ref objEllipsc);

			objEllipsc = (tavsq)rbers(streams);
		}
	}

	#endregion
}
#endregion

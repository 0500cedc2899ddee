internal partial class jjklj : ElvaRo.RenderingEngine.RenderingEngineBase, jjknq
{
	/// <summary>
	/// Applies the matrix in place to every vertex of a jjklc mesh and does nothing for any other
	/// geometry type. Only the first non-null vertex array, tested in the order mtqzu, mtqzx,
	/// mtqzy, mtqzz, mtraa, is changed, and the loop runs mtrao times, so that array must hold at
	/// least mtrao entries. Positions (mtpzl) go through Vector3.Transform, which includes the
	/// matrix translation; normals (mtpzm) go through TransformNormal, which ignores translation so
	/// a moved mesh keeps its normal directions.
	/// </summary>
	protected override void muebj(jjksk geometry, ref SharpDX.Matrix transform)
	{
		jjklc mesh = geometry as jjklc;
		if (mesh != null)
		{
			for (int i = 0; i < mesh.mtrao; i++)
			{
				if (mesh.mtqzu != null)
				{
					// For mtqzu the position is rebuilt as a Vector3 from its X, Y and Z fields,
					// transformed, then assigned back, rather than being transformed by ref as in
					// the other branches.
					SharpDX.Vector3 value = new SharpDX.Vector3(mesh.mtqzu[i].mtpzl.X, mesh.mtqzu[i].mtpzl.Y, mesh.mtqzu[i].mtpzl.Z);
					SharpDX.Vector3.Transform(ref value, ref transform, out value);
					mesh.mtqzu[i].mtpzl = value;
					SharpDX.Vector3.TransformNormal(ref mesh.mtqzu[i].mtpzm, ref transform, out mesh.mtqzu[i].mtpzm);
				}
				else if (mesh.mtqzx != null)
				{
					SharpDX.Vector3.Transform(ref mesh.mtqzx[i].mtpzl, ref transform, out mesh.mtqzx[i].mtpzl);
				}
				else if (mesh.mtqzy != null)
				{
					SharpDX.Vector3.Transform(ref mesh.mtqzy[i].mtpzl, ref transform, out mesh.mtqzy[i].mtpzl);
					SharpDX.Vector3.TransformNormal(ref mesh.mtqzy[i].mtpzm, ref transform, out mesh.mtqzy[i].mtpzm);
				}
				else if (mesh.mtqzz != null)
				{
					SharpDX.Vector3.Transform(ref mesh.mtqzz[i].mtpzl, ref transform, out mesh.mtqzz[i].mtpzl);
					SharpDX.Vector3.TransformNormal(ref mesh.mtqzz[i].mtpzm, ref transform, out mesh.mtqzz[i].mtpzm);
				}
				else if (mesh.mtraa != null)
				{
					SharpDX.Vector3.Transform(ref mesh.mtraa[i].mtpzl, ref transform, out mesh.mtraa[i].mtpzl);
				}
			}
		}
	}

	/// <summary>
	/// Maps the mesh's Direct3D primitive topology to a jjknk value; any other topology, and any
	/// geometry that is not a jjklc, falls back to mtsld.
	/// </summary>
	public override jjknk muebv(jjksk geometry)
	{
		jjklc mesh = geometry as jjklc;
		if (mesh != null)
		{
			switch (mesh.mtran)
			{
			case SharpDX.Direct3D.PrimitiveTopology.PointList:
				return jjknk.mtslf;
			case SharpDX.Direct3D.PrimitiveTopology.LineList:
				return jjknk.mtslg;
			case SharpDX.Direct3D.PrimitiveTopology.LineListWithAdjacency:
				return jjknk.mtslk;
			case SharpDX.Direct3D.PrimitiveTopology.LineStrip:
				return jjknk.mtslh;
			case SharpDX.Direct3D.PrimitiveTopology.TriangleList:
				return jjknk.mtsli;
			case SharpDX.Direct3D.PrimitiveTopology.TriangleStrip:
				return jjknk.mtslj;
			default:
				return jjknk.mtsld;
			}
		}
		return jjknk.mtsld;
	}

	/// <summary>
	/// Overwrites the heights (mtpzn) of an existing grid mesh with a block of values, wrapping
	/// around the grid edges, and returns without creating anything when the geometry is not a
	/// jjklc. Cells are stored row-major with columnCount per row, matching the layout muebx
	/// builds. Example with rowCount 4, columnCount 5, rowOffset 3, columnOffset 4: values[1,2]
	/// lands at row (3+1)%4=0, column (4+2)%5=1, index 0*5+1=1. A block larger than the grid wraps
	/// onto cells it already wrote, and the later value wins; a rowCount or columnCount of zero
	/// makes the modulo throw.
	/// </summary>
	public override void muebw(ref jjksk geometry, double[,] values, uint rowOffset, uint columnOffset, uint rowCount, uint columnCount)
	{
		jjklc mesh = geometry as jjklc;
		if (mesh == null)
		{
			return;
		}
		uint valueRows = (uint)values.GetLength(0);
		uint valueColumns = (uint)values.GetLength(1);
		for (uint row = 0u; row < valueRows; row++)
		{
			for (uint column = 0u; column < valueColumns; column++)
			{
				uint targetRow = (rowOffset + row) % rowCount;
				uint targetColumn = (columnOffset + column) % columnCount;
				uint index = targetRow * columnCount + targetColumn;
				mesh.mtqzw[(int)index].mtpzn = (float)values[(int)row, (int)column];
			}
		}
		// muect runs once, after all cells are written, rather than once for each cell.
		mesh.muect();
	}

	/// <summary>
	/// Builds a height-field triangle mesh from a 2D array, creating a new jjklc and handing it
	/// back through the ref parameter when the geometry passed in is not one. Vertex (row, column)
	/// sits at x=row, y=column, z=value, and each grid cell becomes two triangles. The existing
	/// vertex and index arrays are reused when their lengths already match. Example for 3 rows by 4
	/// columns: 12 vertices, 2*3=6 cells, 12 triangles, 36 indices.
	/// </summary>
	public override void muebx(ref jjksk geometry, double[,] values)
	{
		jjklc mesh = geometry as jjklc;
		if (mesh == null)
		{
			mesh = new jjklc(this);
			geometry = mesh;
		}
		int rows = values.GetLength(0);
		int columns = values.GetLength(1);
		if (mesh.mtqzw == null || mesh.mtqzw.Length != rows * columns)
		{
			mesh.mtqzw = new jjkjf[rows * columns];
		}
		// Six indices per cell (two triangles of three). With one row or one column the count is
		// 0; with zero rows and more than one column it is negative and the allocation throws.
		int indexCount = (rows - 1) * (columns - 1) * 2 * 3;
		if (mesh.mtrae == null || mesh.mtrae.Length != indexCount)
		{
			mesh.mtrae = new uint[indexCount];
		}
		int indexPosition = 0;
		for (uint row = 0u; row < rows; row++)
		{
			for (uint column = 0u; column < columns; column++)
			{
				int vertexIndex = (int)(column + row * columns);
				mesh.mtqzw[vertexIndex] = new jjkjf((float)row, (float)column, (float)values[row, column]);
				// Cells are emitted only from vertices that have a right and a lower neighbour, so
				// the last row and the last column add no triangles.
				if (row < rows - 1 && column < columns - 1)
				{
					// In a 3x4 grid, the cell at row 0, column 0 gives corners 0, 4, 5 and 1, and
					// so the triangles (0,4,5) and (0,5,1); both triangles share the same winding.
					uint corner00 = (uint)(column + row * columns);
					uint corner10 = (uint)(column + (row + 1) * columns);
					uint corner11 = (uint)(column + 1 + (row + 1) * columns);
					uint corner01 = (uint)(column + 1 + row * columns);
					mesh.mtrae[indexPosition++] = corner00;
					mesh.mtrae[indexPosition++] = corner10;
					mesh.mtrae[indexPosition++] = corner11;
					mesh.mtrae[indexPosition++] = corner00;
					mesh.mtrae[indexPosition++] = corner11;
					mesh.mtrae[indexPosition++] = corner01;
				}
			}
		}
		// mtrao is the vertex count that muebj loops over, and mtqal is the index count.
		// TriangleList makes muebv report mtsli for this mesh.
		mesh.mtrao = mesh.mtqzw.Length;
		mesh.mtraq = 12;
		mesh.mtqzr = jjklc.qmcfl.mtqzw;
		mesh.mtqal = mesh.mtrae.Length;
		mesh.mtran = SharpDX.Direct3D.PrimitiveTopology.TriangleList;
		mesh.muect();
		mesh.mttrn = true;
	}

	/// <summary>
	/// Draws a mesh at a position with four shader parameters. It resolves the mesh, sets no-cull
	/// state, validates the mesh, binds the shaders, prepares buffers, fills the constants, sets
	/// the transform and state, and then issues the draw. Each early return skips everything after
	/// it. Any exception is caught and dropped, so a failed draw leaves nothing on screen and
	/// reports nothing.
	/// </summary>
	public override void mueby(ref jjksk geometry, ElvaRo.RenderingDefinitions.PointFloat position, float shaderParam0, float shaderParam1, float shaderParam2, float shaderParam3)
	{
		try
		{
			jjklc mesh = mtrpg(geometry);
			if (mesh == null)
			{
				return;
			}
			mtter(jjklw.mtsca, SharpDX.Direct3D11.CullMode.None);
			if (!mtrpf(mesh))
			{
				return;
			}
			// The geometry shader is unbound and its cache field cleared, so a later draw that
			// needs one sees the mismatch and binds it again.
			if (mtrll != null)
			{
				mtred.GeometryShader.Set(null);
				mtrll = null;
			}
			// mtrlj and mtrlk cache the last vertex and pixel shader set on the context, so a
			// shader is only set again when it differs from the cached one.
			if (mtrlj != mtrgj)
			{
				mtred.VertexShader.Set(mtrgj);
				mtrlj = mtrgj;
			}
			if (mtrlk != mtqth)
			{
				mtred.PixelShader.Set(mtqth);
				mtrlk = mtqth;
			}
			bool shouldAbort;
			if (!mtrph(mesh, out shouldAbort))
			{
				return;
			}
			mtrli.mtrvd = shaderParam0;
			mtrli.mtrve = shaderParam1;
			mtrli.mtrvf = shaderParam2;
			mtrli.mtrvg = shaderParam3;
			mtrov(1f, new ElvaRo.RenderingDefinitions.PointFloat(position.X, position.Y), true, 0, 1f, true, 0);
			// value starts at 0, so mtrfb.mtpyy gets 0 when mtqef is null.
			int value = 0;
			mtqef?.mtqtw(jjkxj.mudtt(51565), ref value);
			mtrfb.mtpyy = value;
			mtrpk(false);
			mtrpi(mesh, shouldAbort);
		}
		catch (System.Exception)
		{
		}
	}

	/// <summary>
	/// This method and the six that follow it share one shape: a base-class helper turns the three
	/// float parameters into point offsets and per-point flags, and mtqlm places those offsets at
	/// the origin.
	/// </summary>
	private jjkje[] mtqlf(ElvaRo.RenderingDefinitions.PointFloat origin, jjkmt style, float param1, float param2, float param3, int markedValue)
	{
		ElvaRo.RenderingEngine.RenderingEngineBase.mttvv(param1, param2, param3, out var offsets, out var flags);
		return mtqlm(origin, style, offsets, flags, markedValue);
	}

	private jjkje[] mtqlg(ElvaRo.RenderingDefinitions.PointFloat origin, jjkmt style, float param1, float param2, float param3, int markedValue)
	{
		ElvaRo.RenderingEngine.RenderingEngineBase.mttvx(param1, param2, param3, out var offsets, out var flags);
		return mtqlm(origin, style, offsets, flags, markedValue);
	}

	private jjkje[] mtqlh(ElvaRo.RenderingDefinitions.PointFloat origin, jjkmt style, float param1, float param2, float param3, int markedValue)
	{
		ElvaRo.RenderingEngine.RenderingEngineBase.mttvy(param1, param2, param3, out var offsets, out var flags);
		return mtqlm(origin, style, offsets, flags, markedValue);
	}

	private jjkje[] mtqli(ElvaRo.RenderingDefinitions.PointFloat origin, jjkmt style, float param1, float param2, float param3, int markedValue)
	{
		ElvaRo.RenderingEngine.RenderingEngineBase.mttvw(param1, param2, param3, out var offsets, out var flags);
		return mtqlm(origin, style, offsets, flags, markedValue);
	}

	private jjkje[] mtqlj(ElvaRo.RenderingDefinitions.PointFloat origin, jjkmt style, float param1, float param2, float param3, int markedValue)
	{
		ElvaRo.RenderingEngine.RenderingEngineBase.mttvz(param1, param2, param3, out var offsets, out var flags);
		return mtqlm(origin, style, offsets, flags, markedValue);
	}

	private jjkje[] mtqlk(ElvaRo.RenderingDefinitions.PointFloat origin, jjkmt style, float param1, float param2, float param3, int markedValue)
	{
		ElvaRo.RenderingEngine.RenderingEngineBase.mttwb(param1, param2, param3, out var offsets, out var flags);
		return mtqlm(origin, style, offsets, flags, markedValue);
	}

	private jjkje[] mtqll(ElvaRo.RenderingDefinitions.PointFloat origin, jjkmt style, float param1, float param2, float param3, int markedValue)
	{
		ElvaRo.RenderingEngine.RenderingEngineBase.mttwa(param1, param2, param3, out var offsets, out var flags);
		return mtqlm(origin, style, offsets, flags, markedValue);
	}

	/// <summary>
	/// Produces one jjkje per offset, at origin plus that offset. A flagged point takes markedValue
	/// in mtpzj and an unflagged one takes mtqgw. flags must be at least as long as offsets.
	/// Example: origin (10,20), offset (-2,3), flag true, markedValue 7 gives (8,23) with mtpzj 7.
	/// </summary>
	private static jjkje[] mtqlm(ElvaRo.RenderingDefinitions.PointFloat origin, jjkmt style, SharpDX.Vector2[] offsets, bool[] flags, int markedValue)
	{
		int count = offsets.Length;
		int flaggedValue = markedValue;
		jjkje[] array = new jjkje[count];
		int position = 0;
		for (int i = 0; i < count; i++)
		{
			float pt_x = origin.X + offsets[i].X;
			float pt_y = origin.Y + offsets[i].Y;
			array[position].mtpzo = pt_x;
			array[position].mtpzp = pt_y;
			array[position].mtpzj = (flags[i] ? flaggedValue : mtqgw);
			position++;
		}
		return array;
	}

	/// <summary>
	/// Sets up Direct2D on top of the Direct3D device, and does nothing when mtrnd is false. It
	/// throws if there is no device or if mtrna already marks Direct2D as set up. Because mtrna was
	/// false on entry, the call to mtrsq only computes the DPI (mtrnf) from the new factory, and it
	/// must run before mtrmy copies that DPI. mtrna and mtrne are set before mtrsm, because mtrsm
	/// only creates the render target when both are true.
	/// </summary>
	private void mtrsj()
	{
		if (!mtrnd)
		{
			return;
		}
		if (mtrfd == null || mtrna)
		{
			throw new System.Exception(jjkxj.mudtt(51533));
		}
		SharpDX.Direct2D1.DebugLevel debugLevel = SharpDX.Direct2D1.DebugLevel.None;
		// The factory is single-threaded or multi-threaded according to jjkim.mtpwj; the probe in
		// mtrsn uses the same choice.
		mtrmw = new SharpDX.Direct2D1.Factory(jjkim.mtpwj ? SharpDX.Direct2D1.FactoryType.SingleThreaded : SharpDX.Direct2D1.FactoryType.MultiThreaded, debugLevel);
		mtrsq();
		mtrmx = new SharpDX.DirectWrite.Factory(SharpDX.DirectWrite.FactoryType.Shared);
		mtrmy = default(SharpDX.Direct2D1.RenderTargetProperties);
		mtrmy.MinLevel = SharpDX.Direct2D1.FeatureLevel.Level_DEFAULT;
		mtrmy.Type = SharpDX.Direct2D1.RenderTargetType.Default;
		mtrmy.Usage = SharpDX.Direct2D1.RenderTargetUsage.None;
		mtrmy.PixelFormat = new SharpDX.Direct2D1.PixelFormat(SharpDX.DXGI.Format.Unknown, SharpDX.Direct2D1.AlphaMode.Premultiplied);
		mtrmy.DpiX = mtrnf.Width;
		mtrmy.DpiY = mtrnf.Height;
		mtrna = true;
		mtrne = true;
		mtrsm();
		mtrsu();
		mtrnc = true;
	}

	/// <summary>
	/// Reports 96 by 96 DPI until the Direct2D factory exists, and the factory's desktop DPI after
	/// that.
	/// </summary>
	private SharpDX.Size2F mtrsk()
	{
		if (mtrmw == null)
		{
			return new SharpDX.Size2F(96f, 96f);
		}
		return mtrmw.DesktopDpi;
	}

	/// <summary>
	/// Drops the Direct2D render target and clears mtrnc; mtrsx then releases mtrnp.
	/// </summary>
	private void mtrsl()
	{
		if (!mtrnd)
		{
			return;
		}
		mtrnc = false;
		ElvaRo.RenderingEngine.RenderingEngineBase.mttqz(ref mtrmz);
		mtrsx();
	}

	/// <summary>
	/// Creates the Direct2D render target over the DXGI surface of mtrfh, and needs both mtrnd and
	/// mtrna to be set. The target is only rebuilt while mtrne is true. mtrne also receives the
	/// success flag from mtrso, so a failed creation leaves it false and skips the antialias
	/// settings. When creation raises an exception, the target is released and a warning is posted,
	/// and the exception is rethrown only when mtrfu is set. The surface reference from
	/// QueryInterface is released in the finally block on every path.
	/// </summary>
	private void mtrsm()
	{
		if (!mtrnd || !mtrna)
		{
			return;
		}
		if (mtrfh == null)
		{
			throw new System.Exception(jjkxj.mudtt(51604));
		}
		SharpDX.DXGI.Surface surface = mtrfh.QueryInterface<SharpDX.DXGI.Surface>();
		try
		{
			if (mtrne)
			{
				mtrmy.PixelFormat.Format = SharpDX.DXGI.Format.Unknown;
				mtrmy.DpiX = mtrnf.Width;
				mtrmy.DpiY = mtrnf.Height;
				System.Exception native_exception = null;
				// mtrnh++ gives each created target its own number, which mtrso appends to the
				// target's Tag.
				mtrmz = mtrso(mtrnh++, mtrmw, surface, mtrmy, out mtrne, out native_exception);
				if (native_exception != null)
				{
					ElvaRo.RenderingEngine.RenderingEngineBase.mttqz(ref mtrmz);
					mttun(ElvaRo.WPF.ChartingMVVM.MessageSeverity.Warning, ElvaRo.WPF.ChartingMVVM.EngineMessageType.RequirementsNotMet, jjkvg.mttqg(ElvaRo.WPF.ChartingMVVM.EngineMessageType.TextureCreateError), string.Format(jjkxj.mudtt(51239), native_exception), this, this, System.DateTime.Now);
					if (mtrfu)
					{
						throw native_exception;
					}
				}
				if (mtrne && mtrmz != null)
				{
					mtrmz.AntialiasMode = SharpDX.Direct2D1.AntialiasMode.PerPrimitive;
					mtrmz.TextAntialiasMode = SharpDX.Direct2D1.TextAntialiasMode.Cleartype;
				}
			}
			mtrsy();
		}
		finally
		{
			ElvaRo.RenderingEngine.RenderingEngineBase.mttqz(ref surface);
		}
		// mtrnc is only set when no exception has left the try block.
		mtrnc = true;
	}

	/// <summary>
	/// Tests whether Direct2D can draw onto a shared 200x200 BGRA texture of the given device. It
	/// returns true only when the factory, the surface and a render target are all created and no
	/// exception was reported. Every object it makes is released in the finally block whatever the
	/// outcome, and it passes -1 as the tag index because this target is never kept.
	/// </summary>
	private static bool mtrsn(SharpDX.Direct3D11.Device device)
	{
		SharpDX.Direct2D1.Factory factory = null;
		SharpDX.DXGI.Surface surface = null;
		SharpDX.Direct3D11.Texture2D texture2D = null;
		SharpDX.Direct2D1.RenderTarget renderTarget = null;
		try
		{
			factory = new SharpDX.Direct2D1.Factory(jjkim.mtpwj ? SharpDX.Direct2D1.FactoryType.SingleThreaded : SharpDX.Direct2D1.FactoryType.MultiThreaded, SharpDX.Direct2D1.DebugLevel.None);
			if (factory == null)
			{
				return false;
			}
			SharpDX.Direct3D11.Texture2DDescription texture2DDescription = new SharpDX.Direct3D11.Texture2DDescription();
			texture2DDescription.ArraySize = 1;
			texture2DDescription.BindFlags = SharpDX.Direct3D11.BindFlags.ShaderResource | SharpDX.Direct3D11.BindFlags.RenderTarget;
			texture2DDescription.CpuAccessFlags = SharpDX.Direct3D11.CpuAccessFlags.None;
			texture2DDescription.Format = SharpDX.DXGI.Format.B8G8R8A8_UNorm;
			texture2DDescription.Height = 200;
			texture2DDescription.MipLevels = 1;
			texture2DDescription.OptionFlags = SharpDX.Direct3D11.ResourceOptionFlags.Shared;
			texture2DDescription.Usage = SharpDX.Direct3D11.ResourceUsage.Default;
			texture2DDescription.Width = 200;
			texture2DDescription.SampleDescription = new SharpDX.DXGI.SampleDescription(1, 0);
			texture2D = new SharpDX.Direct3D11.Texture2D(device, texture2DDescription);
			surface = texture2D.QueryInterface<SharpDX.DXGI.Surface>();
			if (surface == null)
			{
				return false;
			}
			SharpDX.Direct2D1.RenderTargetProperties properties = default(SharpDX.Direct2D1.RenderTargetProperties);
			properties.MinLevel = SharpDX.Direct2D1.FeatureLevel.Level_DEFAULT;
			properties.Type = SharpDX.Direct2D1.RenderTargetType.Default;
			properties.Usage = SharpDX.Direct2D1.RenderTargetUsage.None;
			properties.PixelFormat = new SharpDX.Direct2D1.PixelFormat(SharpDX.DXGI.Format.Unknown, SharpDX.Direct2D1.AlphaMode.Premultiplied);
			properties.DpiX = 96f;
			properties.DpiY = 96f;
			bool success = false;
			System.Exception native_exception = null;
			renderTarget = mtrso(-1, factory, surface, properties, out success, out native_exception);
			if (!success)
			{
				return false;
			}
			if (renderTarget == null)
			{
				return false;
			}
			if (texture2D == null)
			{
				return false;
			}
			if (native_exception != null)
			{
				return false;
			}
		}
		catch (System.Exception)
		{
			return false;
		}
		finally
		{
			ElvaRo.RenderingEngine.RenderingEngineBase.mttqz(ref factory);
			ElvaRo.RenderingEngine.RenderingEngineBase.mttqz(ref surface);
			ElvaRo.RenderingEngine.RenderingEngineBase.mttqz(ref texture2D);
			ElvaRo.RenderingEngine.RenderingEngineBase.mttqz(ref renderTarget);
		}
		return true;
	}

	/// <summary>
	/// Wraps render target creation so that failures come back through out parameters instead of
	/// being thrown. A SharpDXException clears success only for that one result code; any other
	/// SharpDX failure leaves success true but still returns the exception. Any non-SharpDX
	/// exception clears success and returns null.
	/// </summary>
	private static SharpDX.Direct2D1.RenderTarget mtrso(int index, SharpDX.Direct2D1.Factory factory, SharpDX.DXGI.Surface surface, SharpDX.Direct2D1.RenderTargetProperties properties, out bool success, out System.Exception exception)
	{
		SharpDX.Direct2D1.RenderTarget renderTarget = null;
		success = true;
		exception = null;
		try
		{
			renderTarget = new SharpDX.Direct2D1.RenderTarget(factory, surface, properties);
			renderTarget.Tag = jjkxj.mudtt(52006) + index;
		}
		catch (SharpDX.SharpDXException ex)
		{
			if (ex.ResultCode.Code == -2147467262)
			{
				success = false;
			}
			ElvaRo.RenderingEngine.RenderingEngineBase.mttqz(ref renderTarget);
			exception = ex;
		}
		catch (System.Exception ex2)
		{
			ElvaRo.RenderingEngine.RenderingEngineBase.mttqz(ref renderTarget);
			success = false;
			exception = ex2;
			renderTarget = null;
		}
		return renderTarget;
	}

	/// <summary>
	/// Tears down Direct2D in dependency order: flags first, then the render target (mtrsl), then
	/// the timer and Direct3D helpers (mtrsw), and the DirectWrite and Direct2D factories last.
	/// </summary>
	private void mtrsp()
	{
		if (mtrnd)
		{
			mtrna = false;
			mtrnc = false;
			mtrsl();
			mtrsw();
			ElvaRo.RenderingEngine.RenderingEngineBase.mttqz(ref mtrmx);
			ElvaRo.RenderingEngine.RenderingEngineBase.mttqz(ref mtrmw);
		}
	}

	/// <summary>
	/// Gives the DPI from mttvg for mtrfr, falls back to the factory's desktop DPI when its X is 0,
	/// and gives (0,0) when there is no factory.
	/// </summary>
	public ElvaRo.RenderingDefinitions.PointFloat mtrug
	{
		get
		{
			if (mtrmw != null)
			{
				ElvaRo.RenderingDefinitions.PointFloat rESOLUTION_REFERENCE = ElvaRo.RenderingEngine.RenderingEngineBase.mttvg(mtrfr);
				if (rESOLUTION_REFERENCE.X == 0f)
				{
					rESOLUTION_REFERENCE = new ElvaRo.RenderingDefinitions.PointFloat(mtrmw.DesktopDpi.Width, mtrmw.DesktopDpi.Height);
				}
				return new ElvaRo.RenderingDefinitions.PointFloat(rESOLUTION_REFERENCE.X, rESOLUTION_REFERENCE.Y);
			}
			return new ElvaRo.RenderingDefinitions.PointFloat(0f, 0f);
		}
	}

	/// <summary>
	/// When a factory exists, the DPI is 96 scaled by DpiHelper.DpiXFactor on both axes if
	/// m_bDpiAware is set, and plain 96 otherwise. mtrng is that DPI divided by 96; for example, a
	/// factor of 1.5 gives 144 DPI and an mtrng of (1.5,1.5). Once set up (mtrnc and mtrna), the
	/// DPI is pushed to the render target and mtrtb(true) runs.
	/// </summary>
	private void mtrsq()
	{
		if (mtrmw != null)
		{
			mtrnf = (m_bDpiAware ? new SharpDX.Size2F((float)ElvaRo.WPF.ChartingMVVM.DpiHelper.DpiXFactor * 96f, (float)ElvaRo.WPF.ChartingMVVM.DpiHelper.DpiXFactor * 96f) : new SharpDX.Size2F(96f, 96f));
			mtrng = new ElvaRo.RenderingDefinitions.PointFloat(mtrnf.Width, mtrnf.Height) / 96f;
		}
		if (mtrnc && mtrna)
		{
			if (mtrmw == null)
			{
				mtrnf = jjksq.mtttc(ElvaRo.RenderingEngine.RenderingEngineBase.mttvg(mtrfr));
			}
			if (mtrmz != null)
			{
				mtrmz.DotsPerInch = mtrnf;
			}
			mtrtb(true);
		}
	}

	/// <summary>
	/// This helper and the three after it pass the scale factor mtrng to jjkli to convert
	/// rectangles or single values; the bool chooses the X or the Y axis.
	/// </summary>
	private ElvaRo.RenderingDefinitions.RectangleRD mtrsr(ElvaRo.RenderingDefinitions.RectangleRD rect)
	{
		return jjkli.mtrdg(rect, mtrng);
	}

	private ElvaRo.RenderingDefinitions.RectangleRD mtrss(ElvaRo.RenderingDefinitions.RectangleRD rect)
	{
		return jjkli.mtrdh(rect, mtrng);
	}

	private float mtrss(float value, bool isX)
	{
		return jjkli.mtrdh(value, mtrng, isX);
	}

	private float mtrst(float value, bool isX)
	{
		return jjkli.mtrdi(value, mtrng, isX);
	}

	/// <summary>
	/// Fills a dot of radius 2 at the converted point; the radius is not converted. When mtrok is
	/// false, the call opens and closes its own BeginDraw/EndDraw pair. When mtrok is true, it must
	/// be called between a BeginDraw and EndDraw made elsewhere. The packed int colour goes to
	/// Color4, and a brush is created and disposed for each call.
	/// </summary>
	void jjknq.mueda(ElvaRo.RenderingDefinitions.PointFloat point, int color)
	{
		if (!mtrok)
		{
			mtrmz.BeginDraw();
		}
		using (SharpDX.Direct2D1.SolidColorBrush brush = new SharpDX.Direct2D1.SolidColorBrush(mtrmz, new SharpDX.Color4(color)))
		{
			mtrmz.FillEllipse(new SharpDX.Direct2D1.Ellipse(new SharpDX.Vector2(mtrst(point.X, true), mtrst(point.Y, false)), 2f, 2f), brush);
		}
		if (!mtrok)
		{
			mtrmz.EndDraw();
		}
	}

	/// <summary>
	/// Draws a line between the two converted points, using the same mtrok rule for
	/// BeginDraw/EndDraw and a brush for each call.
	/// </summary>
	void jjknq.muedc(ElvaRo.RenderingDefinitions.PointFloat start, ElvaRo.RenderingDefinitions.PointFloat end, int color)
	{
		SharpDX.Vector2 point = new SharpDX.Vector2(mtrst(start.X, true), mtrst(start.Y, false));
		SharpDX.Vector2 point2 = new SharpDX.Vector2(mtrst(end.X, true), mtrst(end.Y, false));
		if (!mtrok)
		{
			mtrmz.BeginDraw();
		}
		using (SharpDX.Direct2D1.SolidColorBrush brush = new SharpDX.Direct2D1.SolidColorBrush(mtrmz, new SharpDX.Color4(color)))
		{
			mtrmz.DrawLine(point, point2, brush);
		}
		if (!mtrok)
		{
			mtrmz.EndDraw();
		}
	}

	/// <summary>
	/// Outlines the rectangle after converting each edge on its own axis, using the same mtrok rule
	/// for BeginDraw/EndDraw.
	/// </summary>
	void jjknq.muede(ElvaRo.RenderingDefinitions.PointFloat topLeft, ElvaRo.RenderingDefinitions.PointFloat bottomRight, int color)
	{
		SharpDX.Mathematics.Interop.RawRectangleF rect = new SharpDX.Mathematics.Interop.RawRectangleF
		{
			Left = mtrst(topLeft.X, true),
			Right = mtrst(bottomRight.X, true),
			Top = mtrst(topLeft.Y, false),
			Bottom = mtrst(bottomRight.Y, false)
		};
		if (!mtrok)
		{
			mtrmz.BeginDraw();
		}
		using (SharpDX.Direct2D1.SolidColorBrush brush = new SharpDX.Direct2D1.SolidColorBrush(mtrmz, new SharpDX.Color4(color)))
		{
			mtrmz.DrawRectangle(rect, brush);
		}
		if (!mtrok)
		{
			mtrmz.EndDraw();
		}
	}

	/// <summary>
	/// Outlines an ellipse rotated by angle about its converted centre, with radii of half the
	/// width and half the height converted per axis. Matrix3x2.Rotation reads angle in radians.
	/// </summary>
	void jjknq.muedg(ElvaRo.RenderingDefinitions.PointFloat center, float width, float height, float angle, int color)
	{
		SharpDX.Vector2 point = new SharpDX.Vector2(mtrst(center.X, true), mtrst(center.Y, false));
		float radiusX = mtrst(width / 2f, true);
		float radiusY = mtrst(height / 2f, false);
		if (!mtrok)
		{
			mtrmz.BeginDraw();
		}
		mtrmz.Transform = SharpDX.Matrix3x2.Rotation(angle, point);
		using (SharpDX.Direct2D1.SolidColorBrush brush = new SharpDX.Direct2D1.SolidColorBrush(mtrmz, new SharpDX.Color4(color)))
		{
			mtrmz.DrawEllipse(new SharpDX.Direct2D1.Ellipse(point, radiusX, radiusY), brush);
		}
		// The transform is reset to identity so that later drawing on the shared target is not
		// rotated.
		mtrmz.Transform = SharpDX.Matrix3x2.Identity;
		if (!mtrok)
		{
			mtrmz.EndDraw();
		}
	}

	bool jjknq.muelz
	{
		get
		{
			return mtrfs;
		}
		set
		{
			mtrnj = value;
		}
	}

	/// <summary>
	/// Starts a new timer on the dispatcher mtruf and rebuilds the Direct3D helper objects. The old
	/// timer is stopped and unhooked, and each helper is disposed before it is replaced, so
	/// repeated calls replace objects rather than add new ones.
	/// </summary>
	private void mtrsu()
	{
		if (mtroe != null)
		{
			mtroe.Stop();
			mtroe.Tick -= mtrsv;
		}
		mtroe = new System.Windows.Threading.DispatcherTimer(System.Windows.Threading.DispatcherPriority.Normal, mtruf);
		mtroe.Tick += mtrsv;
		// TimeSpan counts 100-nanosecond ticks, so 3,000,000 ticks is 0.3 seconds.
		mtroe.Interval = new System.TimeSpan(3000000L);
		mtroe.Start();
		// Point sampling at mip level 0 only; reads outside the texture return the transparent
		// black border.
		SharpDX.Direct3D11.SamplerStateDescription description = default(SharpDX.Direct3D11.SamplerStateDescription);
		description.AddressU = SharpDX.Direct3D11.TextureAddressMode.Border;
		description.AddressV = SharpDX.Direct3D11.TextureAddressMode.Border;
		description.AddressW = SharpDX.Direct3D11.TextureAddressMode.Border;
		description.BorderColor = new SharpDX.Mathematics.Interop.RawColor4(0f, 0f, 0f, 0f);
		description.ComparisonFunction = SharpDX.Direct3D11.Comparison.Never;
		description.Filter = SharpDX.Direct3D11.Filter.MinMagMipPoint;
		description.MaximumAnisotropy = 1;
		description.MaximumLod = 0f;
		description.MinimumLod = 0f;
		description.MipLodBias = 0f;
		mtrnr?.Dispose();
		mtrnr = new SharpDX.Direct3D11.SamplerState(mtrfd, description);
		// 16 bytes, the smallest size Direct3D 11 allows for a constant buffer; it is dynamic and
		// CPU-writable so it can be updated through Map.
		int num = 16;
		mtrns?.Dispose();
		mtrns = new SharpDX.Direct3D11.Buffer(mtrfd, num, SharpDX.Direct3D11.ResourceUsage.Dynamic, SharpDX.Direct3D11.BindFlags.ConstantBuffer, SharpDX.Direct3D11.CpuAccessFlags.Write, SharpDX.Direct3D11.ResourceOptionFlags.None, 0);
		SharpDX.D3DCompiler.CompilationResult compilationResult = mtrpw(jjkxj.mudtt(52032), jjkxj.mudtt(52131), jjkxj.mudtt(52159));
		// A failed shader compile throws with the compiler message and result code, before any
		// pixel shader is replaced.
		if (compilationResult.HasErrors)
		{
			throw new System.Exception(jjkxj.mudtt(86088) + compilationResult.Message + jjkxj.mudtt(86171) + compilationResult.ResultCode.ToString() + jjkxj.mudtt(86248));
		}
		mtrnq?.Dispose();
		mtrnq = new SharpDX.Direct3D11.PixelShader(mtrfd, compilationResult.Bytecode, null);
		mtrnq.DebugName = jjkxj.mudtt(52131);
		ElvaRo.RenderingEngine.RenderingEngineBase.mttqz(ref compilationResult);
		mtrte();
		// The shader-resource-view and blend descriptions are built only on the first call, while
		// mtrnv is still null.
		if (mtrnv == null)
		{
			mtrnv = new jjkjh[4];
			mtrnw = default(SharpDX.Direct3D11.ShaderResourceViewDescription);
			mtrnw.Buffer = new SharpDX.Direct3D11.ShaderResourceViewDescription.BufferResource
			{
				ElementCount = 1,
				ElementOffset = 0,
				ElementWidth = 1,
				FirstElement = 0
			};
			// The views read single-channel A8_UNorm 2D textures with one mip level.
			mtrnw.Format = SharpDX.DXGI.Format.A8_UNorm;
			mtrnw.Dimension = SharpDX.Direct3D.ShaderResourceViewDimension.Texture2D;
			mtrnw.Texture2D = new SharpDX.Direct3D11.ShaderResourceViewDescription.Texture2DResource
			{
				MipLevels = 1,
				MostDetailedMip = 0
			};
			// Colour uses standard alpha blending, src*srcAlpha + dst*(1-srcAlpha). Alpha keeps
			// the larger of the two values, since both factors are One and the operation is
			// Maximum; for example, 0.4 drawn over 0.7 stays 0.7.
			mtrnx = default(SharpDX.Direct3D11.BlendStateDescription);
			mtrnx.AlphaToCoverageEnable = false;
			mtrnx.IndependentBlendEnable = true;
			mtrnx.RenderTarget[0].IsBlendEnabled = true;
			mtrnx.RenderTarget[0].SourceBlend = SharpDX.Direct3D11.BlendOption.SourceAlpha;
			mtrnx.RenderTarget[0].DestinationBlend = SharpDX.Direct3D11.BlendOption.InverseSourceAlpha;
			mtrnx.RenderTarget[0].BlendOperation = SharpDX.Direct3D11.BlendOperation.Add;
			mtrnx.RenderTarget[0].SourceAlphaBlend = SharpDX.Direct3D11.BlendOption.One;
			mtrnx.RenderTarget[0].DestinationAlphaBlend = SharpDX.Direct3D11.BlendOption.One;
			mtrnx.RenderTarget[0].AlphaBlendOperation = SharpDX.Direct3D11.BlendOperation.Maximum;
			mtrnx.RenderTarget[0].RenderTargetWriteMask = SharpDX.Direct3D11.ColorWriteMaskFlags.All;
		}
	}

	private void mtrsv(object sender, System.EventArgs e)
	{
	}

	/// <summary>
	/// Undoes mtrsu: the timer is stopped, unhooked and nulled, mtrtb(true) runs, and the buffers,
	/// shader, sampler and constant buffer are released.
	/// </summary>
	private void mtrsw()
	{
		if (mtroe != null)
		{
			mtroe.Stop();
			mtroe.Tick -= mtrsv;
			mtroe = null;
		}
		mtrtb(true);
		ElvaRo.RenderingEngine.RenderingEngineBase.mttqz(ref mtrnp);
		ElvaRo.RenderingEngine.RenderingEngineBase.mttqz(ref mtrof);
		mtrtd();
		ElvaRo.RenderingEngine.RenderingEngineBase.mttqz(ref mtrny);
		ElvaRo.RenderingEngine.RenderingEngineBase.mttqz(ref mtrnq);
		ElvaRo.RenderingEngine.RenderingEngineBase.mttqz(ref mtrnr);
		ElvaRo.RenderingEngine.RenderingEngineBase.mttqz(ref mtrns);
	}

	/// <summary>
	/// Releases only mtrnp; mtrsl calls it after dropping the render target.
	/// </summary>
	private void mtrsx()
	{
		ElvaRo.RenderingEngine.RenderingEngineBase.mttqz(ref mtrnp);
	}
}

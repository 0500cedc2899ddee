/*
 * Implements a Direct3D 11 rendering engine on SharpDX. The constructor sets defaults and then
 * blocks while a background thread initializes the engine. The public overrides do several jobs:
 * resize the render targets, read the current target back as BGRA bytes, rewrite per-vertex shade
 * or count fields, draw a part into the depth-stencil buffer only, and merge several parts into
 * one by concatenating their vertex and index arrays. Drawing shares the device context mtred with
 * the cached bound objects mtrlj, mtrlf, mtrlg, mtrlk and mtrll, so repeated binds are skipped.
 * Dispose stops the worker dispatcher and then disposes the parts it still tracks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Threading;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.ChartingMVVM;
using SharpDX;
using SharpDX.Direct3D11;
using SharpDX.Direct3D;
using SharpDX.DXGI;
using SharpDX.Mathematics.Interop;
using SharpDX.DirectWrite;
using Format = SharpDX.DXGI.Format;
using Buffer = SharpDX.Direct3D11.Buffer;
using Factory = SharpDX.DirectWrite.Factory;
using FactoryType = SharpDX.DirectWrite.FactoryType;
using ScaleMode = ElvaRo.RenderingDefinitions.ScaleMode;
using Device = SharpDX.Direct3D11.Device;

internal partial class jjklj : ElvaRo.RenderingEngine.RenderingEngineBase, jjknq
{
	/// <summary>
	/// Assigns field defaults, then runs the initializer's mtrwd on a background thread and waits
	/// for it. If mtrwc is not signalled within the limit, the constructor throws and the instance
	/// is never finished. On success, mtrki takes the current value of the shared counter mtrkg and
	/// the live counter mtrkh goes up; Dispose lowers mtrkh again.
	/// </summary>
	public jjklj() : base()
	{
		mtrdx = new System.Collections.Generic.List<jjkkq>();
		mtrdz = new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f);
		mtrei = -1;
		mtrej = -1;
		mtrek = -1;
		mtrfa = 21;
		mtrfe = new SharpDX.DXGI.SampleDescription(0, 0);
		mtrfr = System.IntPtr.Zero;
		mtrfv = ElvaRo.WPF.ChartingMVVM.GPUPreference.PreferHighPerformanceGraphics;
		mtrga = true;
		mtqfj = true;
		mtrgd = true;
		mtrge = true;
		mtrgn = new SharpDX.Direct3D11.PixelShader[3];
		mtrjw = SharpDX.Matrix.Identity;
		mtrjy = 21;
		mtrjz = 1;
		mtrka = 1;
		mtrkb = 32;
		mtrkc = -1;
		mtrkd = -1;
		mtrke = -1;
		mtqdi = new ElvaRo.WPF.ChartingMVVM.RDLight3DList();
		mtrki = -1;
		mtrkk = true;
		// Thread-owner tracking is off here. The lock in mtroc is created with tracking on, so
		// re-entering that lock from the owning thread throws instead of deadlocking.
		mtrku = new System.Threading.SpinLock(false);
		mtrkv = new jjkrf();
		mtrkz = true;
		mtrla = true;
		mtrle = -1f;
		mtrlh = new ElvaRo.RenderingDefinitions.RectangleRD(0f, 0f, -1f, -1f);
		mtrlz = true;
		mtrmk = new System.Diagnostics.Stopwatch();
		mtrmo = (System.IntPtr)0;
		mtrnc = mtrnb;
		mtrnd = true;
		// 96 by 96 is the standard Windows logical DPI, that is, a scale of 1.
		mtrnf = new SharpDX.Size2F(96f, 96f);
		mtrng = new ElvaRo.RenderingDefinitions.PointFloat(1f, 1f);
		mtrni = true;
		mtrnj = true;
		mtroa = new System.Collections.Generic.Dictionary<jjkol, SharpDX.DirectWrite.TextFormat>();
		// Keys are compared with jjklm rather than the key type's default equality, so two
		// distinct key objects can share one entry.
		mtrob = new System.Collections.Generic.Dictionary<jjkln, jjkll>(new jjklm());
		mtroc = new System.Threading.SpinLock(true);
		mtrod = 30;
		mtrog = lhkme.mtrbe;
		// The initializer holds a back-reference to this engine so that its thread method can fill
		// in the engine's fields.
		lhkmf initializer = new lhkmf();
		initializer.mtqmi = this;
		{
			#region rendering engine initialization

			m_listBlacklistedAdapters = new System.Collections.Generic.List<ElvaRo.RenderingEngine.RenderingEngineBase.xwbyt>();
			initializer.mtrwc = new System.Threading.ManualResetEvent(false);
			var thereadInitEngine = new System.Threading.Thread(initializer.mtrwd);
			// As a background thread, the initializer does not keep the process alive if the
			// application exits during initialization.
			thereadInitEngine.IsBackground = true;
			thereadInitEngine.Start();
			// The timeout is in milliseconds, so 20 * 1000 is 20 seconds.
			if (!initializer.mtrwc.WaitOne(20 * 1000))
			{
				//20 seconds timeout for rendering engine initialization
				throw new System.Exception(jjkxj.mudtt(6915));
			}

			initializer.mtrwc.Dispose();
			#endregion
		}
		mtrkw = null;
		mtrki = mtrkg;
		mtrkg++;
		mtrkh++;
		m_uiAntiAliasFactor = 32;
	}

	/// <summary>
	/// mtqwi is raised first, so other code can see that disposal has begun. mtqwh is set only at
	/// the very end, and it guards the mtrkh decrement so that a second Dispose call does not lower
	/// the live count twice.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		mtqwi = true;
		if(disposing)
		{
			{
				var dispatcher = mtrld;
				if(dispatcher != null)
				{
					// Shutdown is asynchronous. The loop polls every 10 ms, and after mtrnu
					// milliseconds it logs a warning and carries on rather than blocking disposal.
					dispatcher.BeginInvokeShutdown(System.Windows.Threading.DispatcherPriority.Render);
					int tick = System.Environment.TickCount;
					while(!dispatcher.HasShutdownFinished)
					{
						System.Threading.Thread.Sleep(10);
						if(tick + mtrnu < System.Environment.TickCount)
						{
							mttun(ElvaRo.WPF.ChartingMVVM.MessageSeverity.Warning, ElvaRo.WPF.ChartingMVVM.EngineMessageType.WorkerThreadShutdownFailure, jjkxj.mudtt(7000), jjkxj.mudtt(7093), this, this, System.DateTime.Now);
							break;
						}
					}
					mtrld = null;
				}
				mtrro();
				if(mtrec != null)
				{
					lock(mtrec)
					{
						// For a live entry, the target is disposed and then set to null, which
						// makes IsAlive false. On the next pass the same node is removed by
						// RemoveLast, so each live entry takes two iterations.
						while(mtrec.Last != null)
						{
							var temp = mtrec.Last.Value;
							if(temp.IsAlive && temp.Target != null)
							{
								jjklc part = temp.Target as jjklc;
								jjksk part2 = temp.Target as jjksk;
								// mttrj runs on the part before Dispose releases its resources.
								part2.mttrj();
								part.Dispose();
								temp.Target = null;
							}
							else
							{
								mtrec.RemoveLast();
							}
						}
						mtrec.Clear();
					}
				}
			}
		}
		mtrkw = null;
		mtrfx = null;
		mtrld = null;
		mtrfr = System.IntPtr.Zero;
		mtrgm = null;
		mtrjg = null;
		mtrdw = null;
		mtrgo = null;
		mtrdw = null;
		mtrgo = null;
		mtree = null;
		mtrff = (SharpDX.DXGI.Format)0;
		m_uiFrameCount = 0;
		m_lFrameCountFailed = 0;
		mtrec = null;
		if(!mtqwh)
		{
			mtrkh--;
		}
		mtrkv = null;
		mtrgf = null;
		mtrmo = System.IntPtr.Zero;
		base.Dispose(disposing);
		mtqwh = true;
	}

	#region public methods

	/// <summary>
	/// Recreates the targets at the stored back-buffer size and then unbinds any geometry shader.
	/// Clearing mtrll keeps the cached binding in step with the device.
	/// </summary>
	public override void mudzp()
	{
		mtrqt(m_iBackBufferW, m_iBackBufferH);
		mtrou();
		if(mtrll != null)
		{
			mtred.GeometryShader.Set(null);
			mtrll = null;
		}
	}

	#region set render target size
	/// <summary>
	/// Returns true only if the texture exists, is not disposed and matches both dimensions
	/// exactly. mudvc uses this check to reuse mtrfh instead of rebuilding it.
	/// </summary>
	private bool mtrol(Texture2D tex, int iW, int iH)
	{
		if(tex == null || tex.IsDisposed || tex.Description.Width != iW || tex.Description.Height != iH)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Because of Conditional("DEBUG"), calls to either overload are removed entirely from
	/// non-DEBUG builds, along with the evaluation of their arguments.
	/// </summary>
	[Conditional("DEBUG")]
	private void mtrom(Texture2D tex, string text)
	{
	}

	[Conditional("DEBUG")]
	private void mtrom(jjklo cache, string text)
	{
	}

	/// <summary>
	/// Stores the new size first, then chooses one of three paths: auxiliary surface, save surface,
	/// or direct target. mtqfj is cleared in every path.
	/// </summary>
	public override void mudvc(int iWidth, int iHeight)
	{
		m_iBackBufferW = iWidth;
		m_iBackBufferH = iHeight;
		if(m_bUseAuxSurface)
		{
			mttqz(ref mtrfj);
			mtrfj = mtrqs(iWidth, iHeight);
			mttfk.mttqw(mtrei, 1);
			mtrqk(mtrfj, false);
		}
		else if(m_bUseSaveSurface)
		{
			// If the save slot is the same as the current slot, it is reset first so that the
			// following release does not act on the slot mtrei still uses.
			if(mtrek == mtrei)
			{
				mtrek = -1;
			}
			mttfk.mttqz(ref mtrek);
			mtrfi = mtrqs(iWidth, iHeight);
			jjklo cache = new jjklo(this, mtrfi, true);

			// mtrej remembers the slot. A later call with neither surface flag set binds that
			// slot's cache again and then clears mtrej.
			mtrej = mtrei;
			mttfk.mttqw(mtrei, 1);
			mtrqk(cache);
		}
		else
		{
			if(0 <= mtrej)
			{
				var cache = mttfk.mttqx(mtrej) as jjklo;
				mtrqk(cache);
				mtrej = -1;
			}
			// The direct target is rebuilt only when it is missing, disposed or the wrong size.
			if(!mtrol(mtrfh, iWidth, iHeight))
			{
				mttqz(ref mtrfh);
				var cache = mtrqr(iWidth, iHeight);
				mtrqk(cache);
				if(m_bFrontBufferAvailableChanged && m_bFrontBufferAvailable)
				{
					m_bFrontBufferAvailableChanged = false;
				}
			}
		}
		mtqfj = false;
	}
	#endregion

	/// <summary>
	/// Scans the vertex positions of a jjklc part and writes the smallest squared distance to ray
	/// into distance. No square root is taken. The return value is result as left by the final
	/// iteration. For example, with ray (0,0,0) and vertices (1,0,0) then (0,2,0), distance becomes
	/// 1 and the method returns 4. A part with no vertices gives float.MaxValue in distance and NaN
	/// as the result.
	/// </summary>
	public override float mudwz(jjksk part, ref SharpDX.Vector3 ray, ref float distance)
	{
		jjklc part2 = part as jjklc;
		if(part2 != null)
		{
			float result = float.NaN;
			var vrt = part2.mtqzy;
			int total = vrt.Length;
			distance = float.MaxValue;
			for(int i = 0;i < total;i++)
			{
				SharpDX.Vector3 vec3;
				vec3.X = vrt[i].mtpzl.X;
				vec3.Y = vrt[i].mtpzl.Y;
				vec3.Z = vrt[i].mtpzl.Z;

				result = SharpDX.Vector3.DistanceSquared(ray, vec3);
				if(result < distance)
				{
					distance = result;
				}
			}

			return result;
		}
		return float.NaN;
	}

	#region get render surface
	/// <summary>
	/// With bb at zero or above, that slot is read directly. Otherwise a slot is obtained from
	/// mudzi and released with mttqz after the conversion. It returns null when the cache is
	/// missing or mtqxf is set.
	/// </summary>
	public override jjknp mudzb(int bb = -1)
	{
		jjklo pCache = null;
		int i = -1;
		if(0 <= bb)
		{
			pCache = mttfk.mttqx(bb) as jjklo;
		}
		else
		{
			i = mudzi();
			pCache = mttfk.mttqx(i) as jjklo;
		}

		if(pCache != null && !pCache.mtqxf)
		{
			jjknp result = mtrrx(pCache, null);
			if(0 <= i)
			{
				mttfk.mttqz(i);
			}
			return result;
		}
		return null;
	}

	public override jjknp mudyz(ElvaRo.WPF.ChartingMVVM.BitmapAntialiasOptions options)
	{
		return mtrrx(mtrfh, options);
	}

	/// <summary>
	/// Copies the render target into a staging texture mapped for CPU reads and returns tightly
	/// packed 4-byte pixels. When there is no target or no context, it returns null with both sizes
	/// set to -1.
	/// </summary>
	public override byte[] mudza(out int iW, out int iH, out ElvaRo.WPF.ChartingMVVM.PixelFormat pixelFormat)
	{
		pixelFormat = ElvaRo.WPF.ChartingMVVM.PixelFormat.None;
		iW = -1;
		iH = -1;
		if(mtrfh == null || mtred == null)
		{
			return null;
		}
		//no HalfFloat or Format.R8_UNorm support for LockBits in WPF, always output in BGRA
		pixelFormat = ElvaRo.WPF.ChartingMVVM.PixelFormat.BGRA;

		SharpDX.Direct3D11.Texture2DDescription desc = mtrfh.Description;
		SharpDX.Direct3D11.Texture2D stage = mtrpp(mtrfh);
		SharpDX.DataStream ds;
		SharpDX.DataBox db = mtred.MapSubresource(stage, 0, 0, SharpDX.Direct3D11.MapMode.Read, SharpDX.Direct3D11.MapFlags.None, out ds);
		int iImgW = desc.Width;
		int iImgH = desc.Height;

		IntPtr scan0 = ds.DataPointer;
		int strideBytes = iImgW * 4;
		byte[] rgbaData = new byte[strideBytes * iImgH];

		// The GPU may pad each row. For example, at width 100 the stride is 400 bytes, but
		// RowPitch could be 512; each row then copies 400 bytes and the source pointer moves ahead
		// 512.
		if(strideBytes != db.RowPitch)
		{
			int byteIndex = 0;
			for(int i = 0;i < iImgH;i++)
			{
				System.Runtime.InteropServices.Marshal.Copy(scan0, rgbaData, byteIndex, strideBytes);
				scan0 += db.RowPitch;
				byteIndex += strideBytes;
			}
		}
		else
		{
			Marshal.Copy(scan0, rgbaData, 0, rgbaData.Length);
		}
		// The map is released before the stream and the staging copy are disposed.
		mtred.UnmapSubresource(stage, 0);
		ds.Dispose();
		stage.Dispose();

		iW = iImgW;
		iH = iImgH;

		return rgbaData;
	}
	#endregion

	#region set number of indices to draw
	/// <summary>
	/// Writes iIndexCount into mtpzj of every entry in mtqzv and returns the value the first entry
	/// held before. It returns 0 for non-jjklc parts or an empty array; muect still runs on an
	/// empty array.
	/// </summary>
	public override int mudzh(jjksk part, int iIndexCount)
	{
		jjklc vPart = part as jjklc;
		if(vPart == null)
			return 0;

		int iOldTriangles = 0;
		if(vPart.mtqzv != null && vPart.mtqzv.Length > 0)
		{
			iOldTriangles = vPart.mtqzv[0].mtpzj;

			for(int i = 0;i < vPart.mtqzv.Length;i++)
			{
				vPart.mtqzv[i].mtpzj = iIndexCount;
			}
		}

		vPart.muect();
		return iOldTriangles;
	}

	/// <summary>
	/// A jjklc part is recoloured directly and the previous shade is returned. For a jjksp, the
	/// method walks up the mttsq chain, building each node's mtrzl with mudxc if it is missing,
	/// recolours each node, and returns -1.
	/// </summary>
	public override int mtqil(object part, ElvaRo.RenderingDefinitions.ColorRD color)
	{
		if(part is jjklc)
		{
			jjklc vPart = part as jjklc;
			return mtqil(ref color, ref vPart);
		}
		else if(part is jjksp)
		{
			for(jjksp sparent = part as jjksp;sparent != null;sparent = sparent.mttsq)
			{
				jjklc vPart = sparent.mtrzl as jjklc;
				if(vPart == null)
				{
					mudxc(sparent);
					vPart = sparent.mtrzl as jjklc;
				}
				mtqil(ref color, ref vPart);
			}
		}
		return -1;
	}

	/// <summary>
	/// Writes the converted colour into the first non-empty of mtqzy or mtqzx. If both are empty,
	/// it writes into the single field mtrag, provided mtrab has elements. It returns the value
	/// held by the first element before the change, or 0 when nothing matched.
	/// </summary>
	private int mtqil(ref ElvaRo.RenderingDefinitions.ColorRD color, ref jjklc vPart)
	{
		int iOldShade = 0;
		int iNewShade = color.mtssf();
		if(vPart.mtqzy != null && vPart.mtqzy.Length > 0)
		{
			iOldShade = vPart.mtqzy[0].mtpzj;

			for(int i = 0;i < vPart.mtqzy.Length;i++)
			{
				vPart.mtqzy[i].mtpzj = iNewShade;
			}
		}
		else if(vPart.mtqzx != null && vPart.mtqzx.Length > 0)
		{
			iOldShade = vPart.mtqzx[0].mtpzj;

			for(int i = 0;i < vPart.mtqzx.Length;i++)
			{
				vPart.mtqzx[i].mtpzj = iNewShade;
			}
		}
		else if(vPart.mtrab != null && vPart.mtrab.Length > 0)
		{
			iOldShade = vPart.mtrag;
			vPart.mtrag = iNewShade;
		}
		vPart.muect();
		mtqib(ref vPart, false);
		return iOldShade;
	}

	/// <summary>
	/// Colour channels go from 0–255 to 0–1; for example, 255 becomes 1.0 and 128 about 0.502.
	/// Depth and stencil are cleared only when a depth-stencil view exists.
	/// </summary>
	public override void mtsre(ElvaRo.RenderingDefinitions.ColorRD color, float fZValue = 1.0f, int iStencil = 0)
	{
		RawColor4 itelaClearColor;
		itelaClearColor.A = color.A / 255.0f;
		itelaClearColor.B = color.B / 255.0f;
		itelaClearColor.G = color.G / 255.0f;
		itelaClearColor.R = color.R / 255.0f;
		mtred.ClearRenderTargetView(mtree, itelaClearColor);

		if(mtrjl != null)
		{
			mtred.ClearDepthStencilView(mtrjl, DepthStencilClearFlags.Depth | DepthStencilClearFlags.Stencil, fZValue, (byte)iStencil);
		}
	}
	#endregion

	#region decode previously encoded data
	/// <summary>
	/// Draws the part into the depth-stencil buffer only. It skips null or non-jjklc parts, parts
	/// with a zero vertex count or stride, and parts tagged mtrbu. First the depth-stencil is
	/// rebuilt if its size differs from mtrfh.
	/// </summary>
	public override void mtteq(jjksk part)
	{
		if(part == null)
			return;
		jjklc vPart = part as jjklc;
		if(vPart == null || vPart.mtrao == 0 || vPart.mtraq == 0 || vPart.mtqzr == jjklc.qmcfl.mtrbu)
			return;
		if(mtrjk == null || mtrfh.Description.Width != mtrjk.Description.Width || mtrfh.Description.Height != mtrjk.Description.Height)
		{
			mtrrl();
		}

		var depthDesc = new DepthStencilStateDescription();
		if(mtrem != null)
		{
			depthDesc = mtrem.Description;
		}

		// Depth writes are forced on for this pass. The state is rebuilt with lhkma.mtrvq after
		// the draw.
		depthDesc.DepthWriteMask = DepthWriteMask.All;
		mttqz(ref mtrem);
		mtrem = mtrrn(lhkma.mtrvp, depthDesc);

		if(vPart.mtqzs == null || vPart.mtqzs.IsDisposed)
		{
			mtrqu(ref vPart);
		}
		// Line topologies get the threshold mtrdz, which is (0.5, 0.5) from the constructor. Every
		// other topology gets a zero point.
		ElvaRo.RenderingDefinitions.PointFloat fThreshold = (vPart.mtran == SharpDX.Direct3D.PrimitiveTopology.LineList || vPart.mtran == SharpDX.Direct3D.PrimitiveTopology.LineStrip) ? mtrdz : new ElvaRo.RenderingDefinitions.PointFloat();
		mtrov(1.0f, fThreshold);

		if(mtrlj != mtqsu)
		{
			mtred.VertexShader.Set(mtqsu);
			mtrlj = mtqsu;
		}
		var oldCullMode = mtret.CullMode;

		// Culling is turned off for this draw so that faces pointing either way still write depth.
		// The original mode is put back at the end.
		if(oldCullMode != CullMode.None)
		{
			mtret.CullMode = CullMode.None;
			mttqz(ref mtres);
			mtres = new RasterizerState(mtrfd, mtret);
		}

		mtqib(ref vPart, true);
		mtron(vPart);

		if(mtrlf != vPart.mtran)
		{
			mtred.InputAssembler.PrimitiveTopology = vPart.mtran;
			mtrlf = vPart.mtran;
		}
		if(mtrlg != vPart.mtqzs)
		{
			mtred.InputAssembler.InputLayout = vPart.mtqzs;
			mtrlg = vPart.mtqzs;
		}
		mtred.Rasterizer.State = mtres;
		mtred.OutputMerger.SetDepthStencilState(mtrem, 1);
		// Only the depth-stencil view is bound, and the pixel and geometry shaders are unbound
		// below, so the draw touches depth and stencil and no colour.
		mtred.OutputMerger.SetRenderTargets(mtrjl);

		if(mtrlk != null)
		{
			mtred.PixelShader.Set(null);
			mtrlk = null;
		}
		if(mtrll != null)
		{
			mtred.GeometryShader.Set(null);
			mtrll = null;
		}

		// Indexed parts draw mtqal indices as 32-bit values. Other parts draw mtrao vertices.
		if(vPart.mtrai != null)
		{
			mtred.InputAssembler.SetIndexBuffer(vPart.mtrai, Format.R32_UInt, 0);
			mtred.DrawIndexed(vPart.mtqal, 0, 0);
		}
		else
		{
			mtred.Draw(vPart.mtrao, 0);
		}

		//restore modified states
		depthDesc = mtrem.Description;
		mttqz(ref mtrem);
		mtrem = mtrrn(lhkma.mtrvq, depthDesc);
		mtred.OutputMerger.SetDepthStencilState(mtrem, 1);
		// The colour target mtree is bound again next to the depth view.
		mtred.OutputMerger.SetRenderTargets(mtrjl, mtree);

		if(oldCullMode != CullMode.None)
		{
			mtret.CullMode = oldCullMode;
			mttqz(ref mtres);
			mtres = new RasterizerState(mtrfd, mtret);
			mtred.Rasterizer.State = mtres;
		}
	}

	/// <summary>
	/// Binds the part's vertex streams starting at slot 0, with all offsets at zero. On the default
	/// path the work runs under a lock on mtred. In the other path no lock is taken, mtrqw runs
	/// only when mttrm is set, and the second stride comes from mtrar.
	/// </summary>
	private void mtron(jjklc vPart, bool repassSRVOnly = true)
	{
		if(repassSRVOnly)
		{
			lock(mtred)
			{
				if(vPart.mtraj != null)
				{
					// Slot count is 2, plus 2 when mtqba is set, plus 1 for a jjkld. A transformed
					// jjkld therefore uses 5 slots in this order: mtqxs, mtraj, mtrbg, mtrak, then
					// mtral or mtram. The input layout must expect that order.
					int iBindingCount = 2;
					bool bTransformed = vPart.mtqba != null;
					if(bTransformed)
						iBindingCount += 2;
					jjkld vPart2 = vPart as jjkld;
					if(vPart2 != null)
						iBindingCount++;

					mtrqw(vPart);
					Buffer[] aBuffers = new Buffer[iBindingCount];
					int[] aBufferStrides = new int[iBindingCount];
					int[] aBufferOffsets = new int[iBindingCount];

					int iBindingIndex = 0;
					aBuffers[iBindingIndex] = vPart.mtqxs;
					aBufferStrides[iBindingIndex] = vPart.mtraq;
					iBindingIndex++;

					aBuffers[iBindingIndex] = vPart.mtraj;
					if(bTransformed)
					{
						// The second stream's stride is 12 bytes for transformed parts and 8 bytes
						// otherwise. The final slot uses 8 bytes for mtral and 12 bytes for mtram.
						aBufferStrides[iBindingIndex] = 12;
					}
					else
					{
						aBufferStrides[iBindingIndex] = 8;
					}
					iBindingIndex++;

					if(vPart2 != null)
					{
						aBuffers[iBindingIndex] = vPart2.mtrbg;
						aBufferStrides[iBindingIndex] = 4;
						iBindingIndex++;
					}

					if(bTransformed)
					{
						aBuffers[iBindingIndex] = vPart.mtrak;
						aBufferStrides[iBindingIndex] = 4;
						iBindingIndex++;

						if(vPart.mtral != null)
						{
							aBuffers[iBindingIndex] = vPart.mtral;
							aBufferStrides[iBindingIndex] = 8;

						}
						else
						{
							aBuffers[iBindingIndex] = vPart.mtram;
							aBufferStrides[iBindingIndex] = 12;
						}
						iBindingIndex++;
					}

					mtred.InputAssembler.SetVertexBuffers(0, aBuffers, aBufferStrides, aBufferOffsets);

				}
				else
				{
					var vertexBufferBinding = new VertexBufferBinding(vPart.mtqxs, vPart.mtraq, 0);
					mtred.InputAssembler.SetVertexBuffers(0, vertexBufferBinding);
				}
			}
		}
		else
		{
			if(vPart.mtraj != null)
			{

				if(vPart.mttrm)
				{
					mtrqw(vPart);
				}
				int[] aBufferStrides = new int[2] { vPart.mtraq, vPart.mtrar };
				int[] aBufferOffsets = new int[2] { 0, 0 };
				Buffer[] aBuffers = new Buffer[2] { vPart.mtqxs, vPart.mtraj };
				mtred.InputAssembler.SetVertexBuffers(0, aBuffers, aBufferStrides, aBufferOffsets);

			}
			else
			{
				var vertexBufferBinding = new VertexBufferBinding(vPart.mtqxs, vPart.mtraq, 0);
				mtred.InputAssembler.SetVertexBuffers(0, vertexBufferBinding);
			}

		}

		if(vPart != null && vPart.mtqxs != null)
		{
			vPart.mtqxs.mtqyw();
		}
	}
	#endregion

	/// <summary>
	/// Clears only the stencil bits to iStencil. Since the flags name stencil alone, the depth
	/// value passed is not applied.
	/// </summary>
	public override void mttdh(ElvaRo.RenderingDefinitions.ColorRD color, int iStencil = 0)
	{
		if(mtrjk == null || mtrfh.Description.Width != mtrjk.Description.Width || mtrfh.Description.Height != mtrjk.Description.Height)
		{
			mtrrl();
		}
		mtred.ClearDepthStencilView(mtrjl, SharpDX.Direct3D11.DepthStencilClearFlags.Stencil, 0, (byte)iStencil);
	}

	#region combine models

	/// <summary>
	/// Combines legacy models to new combined part.
	/// </summary>
	/// <param name="obs">Models to combine.</param>
	/// <param name="bToBlink">If destroy models <c>true</c>.</param>
	/// <returns>Combined part object.</returns>
	/// <exception cref="ArgumentException">Model type is not supported.</exception>
	public override jjksk mtqhv(System.Collections.Generic.List<jjksk> obs, bool closePolygon = false, bool bToBlink = true)
	{
		if(obs == null || obs.Count == 0)
		{
			return null;
		}
		jjklc part = null;
		if(obs.Count == 1)
		{
			if(obs[0] == null)
				return null;
			part = obs[0] as jjklc;
			if(part == null)
				throw new System.ArgumentException(jjkxj.mudtt(6909));

			if(bToBlink)
			{
				obs.Clear();
			}
			else
			{
				part = part.mtrdr();
			}
			return part;
		}

		System.Collections.Generic.List<jjklc> list = new System.Collections.Generic.List<jjklc>(obs.Count - 1);
		jjklc objA = null;
		int iPointsCount = 0;
		int iIndicesCount = 0;
		int iMaxPointIndex = 0;
		int iTotalCount = obs.Count;
		for(int i = 0;i < iTotalCount;i++)
		{
			objA = obs[i] as jjklc;
			if(objA == null)
				continue;
			if(objA.mtrvl != 0)
				return null;

			int pCntObjA = objA.mtrbb;
			if(pCntObjA == 0)
			{
				if(bToBlink)
				{
					objA.Dispose();
				}
			}
			else
			{
				if(part == null)
				{
					if(bToBlink)
					{
						part = objA;
					}
					else
					{
						part = objA.mtrdr();
					}
				}
				else
				{
					list.Add(objA);
				}
				iPointsCount += pCntObjA;
				// When mtrla is false and closePolygon is set, each part after list index 0
				// reserves 6 extra vertices and 6 extra indices for the bridge built below.
				if(!mtrla && closePolygon && i != 0)
					iPointsCount += 6;
				if(objA.mtrae != null)
				{
					iIndicesCount += objA.mtrae.Length;
					if(!mtrla && closePolygon && i != 0)
						iIndicesCount += 6;
					objA.mttrn = true;
				}
				iMaxPointIndex += objA.mtrap;
			}
		}

		if(bToBlink)
		{
			obs.Clear();
		}
		obs = null;

		if(part == null)
		{
			return null;
		}

		// Indexed path. Only the point array mtrac, plus mtrbl for jjkld, is concatenated. For
		// example, a base mtrap of 10 with parts of 5 and 7 gives a size of 22, with copies placed
		// at 10 and 15.
		if(0 < iMaxPointIndex && part.mtrac != null && part.mtrac.Length != 0)
		{
			//indexed model, combine point array to parent model
			jjkld pPart2 = part as jjkld;
			if(part.mtrac != null)
			{
				System.Array.Resize(ref part.mtrac, iMaxPointIndex);
			}
			if(pPart2 != null)
			{
				pPart2.mtrbk(iMaxPointIndex);
			}

			int iNextStart = part.mtrap;
			int iCpyCount = 0;
			foreach(var _part in list)
			{
				iCpyCount = _part.mtrap;
				if(0 < iCpyCount)
				{
					System.Array.Copy(_part.mtrac, 0, part.mtrac, iNextStart, iCpyCount);
					var lPart2 = _part as jjkld;
					if(lPart2 != null)
					{
						System.Array.Copy(lPart2.mtrbl, 0, pPart2.mtrbl, iNextStart, iCpyCount);
					}

					iNextStart += iCpyCount;
				}
				if(bToBlink)
				{
					_part.Dispose();
				}
			}
			part.mtrap = iMaxPointIndex;
			part.mttrm = true;
			part.muect();
			list.Clear();
			return part;
		}

		// The first non-null array on the base sets the vertex kind and its byte stride: mtqzt 24,
		// mtqzv 12, mtqzy 28, mtqzz 28, mtqzx 16. Every other part must fill the same array.
		try
		{
			int iPartCount = 0;
			int iNextIndex = 0;
			int iOldMeshupCount = 0;
			if(part.mtrae != null)
			{
				iOldMeshupCount = part.mtrae.Length;
			}
			if(part.mtqzt != null)
			{
				iNextIndex = part.mtqzt.Length;
				System.Array.Resize(ref part.mtqzt, iPointsCount);

				if(part.mtrae != null)
				{
					System.Array.Resize(ref part.mtrae, iIndicesCount);
				}
				foreach(var _part in list)
				{
					iPartCount = _part.mtqzt.Length;
					System.Array.Copy(_part.mtqzt, 0, part.mtqzt, iNextIndex, iPartCount);
					mtqhw(part, ref iOldMeshupCount, iNextIndex, _part);
					iNextIndex += iPartCount;
				}
				part.mtrao = part.mtqzt.Length;
				part.mtraq = 24;
				part.mtqzr = jjklc.qmcfl.mtqzt;
			}
			else if(part.mtqzv != null)
			{
				iNextIndex = part.mtqzv.Length;
				System.Array.Resize(ref part.mtqzv, iPointsCount);
				if(part.mtrae != null)
				{
					System.Array.Resize(ref part.mtrae, iIndicesCount);
				}
				foreach(var _part in list)
				{
					if(!mtrla)
					{
						if(closePolygon)
						{
							// Builds the bridge from the last two vertices already placed, the
							// midpoint of those two, and the first and third vertices of the next
							// part. These form the triangles (point01, point10, mid) and (mid,
							// point11, point00). This needs at least 2 placed vertices and 3 in
							// the next part.
							var point00 = part.mtqzv[iNextIndex - 1];
							var point01 = part.mtqzv[iNextIndex - 2];
							var middlePoint = new jjkje();
							middlePoint.mtpzo = (point00.mtpzo + point01.mtpzo) * 0.5f;
							middlePoint.mtpzp = (point00.mtpzp + point01.mtpzp) * 0.5f;
							middlePoint.mtpzj = point00.mtpzj;

							var point10 = _part.mtqzv[0];
							var point11 = _part.mtqzv[2];

							part.mtqzv[iNextIndex] = point01;
							part.mtqzv[iNextIndex + 1] = point10;
							part.mtqzv[iNextIndex + 2] = middlePoint;

							part.mtqzv[iNextIndex + 3] = middlePoint;
							part.mtqzv[iNextIndex + 4] = point11;
							part.mtqzv[iNextIndex + 5] = point00;

							if(part.mtrae != null)
							{
								part.mtrae[iOldMeshupCount] = (uint)iNextIndex;
								part.mtrae[iOldMeshupCount + 1] = (uint)iNextIndex + 1;
								part.mtrae[iOldMeshupCount + 2] = (uint)iNextIndex + 2;
								part.mtrae[iOldMeshupCount + 3] = (uint)iNextIndex + 3;
								part.mtrae[iOldMeshupCount + 4] = (uint)iNextIndex + 4;
								part.mtrae[iOldMeshupCount + 5] = (uint)iNextIndex + 5;
								iOldMeshupCount += 6;
							}

							iNextIndex += 6;
						}
					}
					iPartCount = _part.mtqzv.Length;
					System.Array.Copy(_part.mtqzv, 0, part.mtqzv, iNextIndex, iPartCount);
					mtqhw(part, ref iOldMeshupCount, iNextIndex, _part);
					iNextIndex += iPartCount;
				}
				part.mtrao = part.mtqzv.Length;
				part.mtraq = 12;
				part.mtqzr = jjklc.qmcfl.mtqzv;
			}
			else if(part.mtqzy != null)
			{
				iNextIndex = part.mtqzy.Length;
				System.Array.Resize(ref part.mtqzy, iPointsCount);
				if(part.mtrae != null)
				{
					System.Array.Resize(ref part.mtrae, iIndicesCount);
				}
				foreach(var _part in list)
				{
					iPartCount = _part.mtqzy.Length;
					System.Array.Copy(_part.mtqzy, 0, part.mtqzy, iNextIndex, iPartCount);
					mtqhw(part, ref iOldMeshupCount, iNextIndex, _part);
					iNextIndex += iPartCount;
				}
				part.mtrao = part.mtqzy.Length;
				part.mtraq = 28;
				part.mtqzr = jjklc.qmcfl.mtqzy;
			}
			else if(part.mtqzz != null)
			{
				iNextIndex = part.mtqzz.Length;
				System.Array.Resize(ref part.mtqzz, iPointsCount);
				if(part.mtrae != null)
				{
					System.Array.Resize(ref part.mtrae, iIndicesCount);
				}
				foreach(var _part in list)
				{
					iPartCount = _part.mtqzz.Length;
					System.Array.Copy(_part.mtqzz, 0, part.mtqzz, iNextIndex, iPartCount);
					mtqhw(part, ref iOldMeshupCount, iNextIndex, _part);
					iNextIndex += iPartCount;
				}
				part.mtrao = part.mtqzz.Length;
				part.mtraq = 28;
				part.mtqzr = jjklc.qmcfl.mtqzz;
			}
			else if(part.mtqzx != null)
			{
				iNextIndex = part.mtqzx.Length;
				System.Array.Resize(ref part.mtqzx, iPointsCount);
				if(part.mtrae != null)
				{
					System.Array.Resize(ref part.mtrae, iIndicesCount);
				}
				foreach(var _part in list)
				{
					iPartCount = _part.mtqzx.Length;
					System.Array.Copy(_part.mtqzx, 0, part.mtqzx, iNextIndex, iPartCount);
					mtqhw(part, ref iOldMeshupCount, iNextIndex, _part);
					iNextIndex += iPartCount;
				}
				part.mtrao = part.mtqzx.Length;
				part.mtraq = 16;
				part.mtqzr = jjklc.qmcfl.mtqzx;
			}

			if(part.mtrae != null)
			{
				// mtqal becomes the merged index count that mtteq uses with DrawIndexed.
				part.mtqal = part.mtrae.Length;
			}
		}
		catch(Exception)
		{
			throw;
		}

		if(bToBlink)
		{
			foreach(var _part in list)
			{
				if(_part != null)
				{
					_part.Dispose();
				}
			}
			list.Clear();
		}
		list = null;
		part.muect();
		part.mttrn = true;
		return part;
	}

	/// <summary>
	/// Appends the indices of _part and shifts each one by that part's first vertex position. For
	/// example, {0,1,2} appended at vertex 4 become {4,5,6}. Nothing happens when either part lacks
	/// indices.
	/// </summary>
	private static void mtqhw(jjklc part, ref int iOldMeshupCount, int iNextIndex, jjklc _part)
	{
		if(part.mtrae != null && _part.mtrae != null)
		{
			int iPartCount = _part.mtrae.Length;
			System.Array.Copy(_part.mtrae, 0, part.mtrae, iOldMeshupCount, iPartCount);
			for(int j = iOldMeshupCount;j < iOldMeshupCount + iPartCount;j++)
			{
				part.mtrae[j] += (uint)iNextIndex;
			}
			iOldMeshupCount += iPartCount;
			part.mttrn = true;
		}
	}

	/// <summary>
	/// Returns combined model with sorting
	/// </summary>
	/// <param name="list">List of transparent objects</param>
	/// <param name="focus">Sort focus</param>
	/// <returns>Combined part object.</returns>
	public override jjksk mtqhv(System.Collections.Generic.List<jjksk> list, float focus, bool bToBlink = true)
	{
		if(list == null || list.Count == 0 || list[0] == null)
		{
			return null;
		}
		int iSizeNormal = list.Count;
		if(iSizeNormal == 1)
		{
			return mudyb(list, focus) as jjklc;
		}

		jjklc part0 = list[0] as jjklc;
		list.RemoveAt(0);

		System.Collections.Generic.List<jjksk> list2 = new System.Collections.Generic.List<jjksk>(iSizeNormal);
		list2.Add(part0);
		part0 = mudyb(list2, focus) as jjklc;
		list2.Add(part0);
		list2.AddRange(list);

		list.Clear();
		return mtqhv(list2, bToBlink, true);
	}
	#endregion

	#region private DrawProgram methods

	/// <summary>
	/// Clamps the sort keys of the leading entries. In near mode, keys above fSortFocus are lowered
	/// to it; otherwise, keys below it are raised. The loop stops at the first key already on the
	/// correct side. For example, near mode with focus 5 turns [8,7,3,9] into [5,5,3,9]. Each
	/// changed value is stored back into the list.
	/// </summary>
	private void mtroo(System.Collections.IList list, float fSortFocus, bool bNear)
	{
		for(int i = 0;i < list.Count;i++)
		{
			var _part = (jjkja)list[i];
			if(bNear && _part.muels > fSortFocus)
			{
				_part.muels = fSortFocus;
				list[i] = _part;
			}
			else if(!bNear && _part.muels < fSortFocus)
			{
				_part.muels = fSortFocus;
				list[i] = _part;
			}
			else break;
		}
	}
	#endregion

	#region unused dummy implementations

	public override void mudxj(object device)
	{

	}

	/// <summary>
	/// Copies state. An array of jjklc is copied element by element with mtrdr, a single jjklc is
	/// cloned, and a jjksp goes to the base mttwl. Any other input gives null.
	/// </summary>
	public override object mtthb(object pasState)
	{
		if(pasState is jjklc[])
		{
			var pState = pasState as jjklc[];
			var pB = new jjklc[pState.Length];
			for(int i = 0;i < pState.Length;i++)
			{
				pB[i] = pState[i].mtrdr();
			}
			return pB;
		}
		else if(pasState is jjklc)
		{
			return (pasState as jjklc).mtrdr();
		}
		else if(pasState is jjksp)
		{
			return ElvaRo.RenderingEngine.RenderingEngineBase.mttwl(pasState);
		}
		return null;
	}

	/// <summary>
	/// closePolygon is ignored; the call is forwarded to the one-argument overload.
	/// </summary>
	public override jjksk mudxb(jjksk part, bool closePolygon)
	{
		return mudxb(part);
	}
	#endregion

	#endregion
}

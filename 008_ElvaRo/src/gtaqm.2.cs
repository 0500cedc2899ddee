/*
 * Part of a Direct3D 11 rendering engine class built on SharpDX. It creates its adapter and device
 * on a background thread and tears down its dispatcher and tracked geometries on dispose. Its
 * drawing helpers read the render target back into BGRA bytes, recolor vertex data, clear targets,
 * draw geometry into the depth-stencil buffer only and bind vertex buffers. It also joins line
 * geometries into one vertex array. All of them go through the device context fcwax, and fields
 * such as fcwjj, fcwjf, fcwjg, fcwjk and fcwjl cache what is bound so that unchanged state is not
 * set again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WinForms.Charting;
using SharpDX;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.Mathematics.Interop;
using Buffer = SharpDX.Direct3D11.Buffer;
using DataBox = SharpDX.DataBox;
using Format = SharpDX.DXGI.Format;
using SampleDescription = SharpDX.DXGI.SampleDescription;

internal partial class gtaqm : RenderingEngineBase, gtast
{
	/// <summary>
	/// Sets the defaults and then blocks until the background thread started with startState
	/// signals qotnq. If that takes longer than 20000 ms it throws, and the engine is never
	/// returned.
	/// </summary>
	public gtaqm()
	{
		fcwar = new List<gtapr>();
		fcwat = new PointFloat(0.5f, 0.5f);
		fcwbc = -1;
		fcwbd = -1;
		fcwbe = -1;
		fcwbu = 21;
		fcwbw = new RawVector4[6];
		fcwby = new SampleDescription(0, 0);
		fcwco = GPUPreference.PreferHighPerformanceGraphics;
		fcwct = true;
		fcvzd = true;
		fcwcw = true;
		fcwcx = true;
		fcwea = new PixelShader[3];
		fcwht = Matrix.Identity;
		fcwhv = 21;
		fcwhw = 1;
		fcwhx = 1;
		fcwhy = 32;
		fcwhz = -1;
		fcwia = -1;
		fcwib = -1;
		fcvxc = new RDLight3DList();
		fcwif = -1;
		fcwij = 1f;
		fcwik = true;
		// This lock has owner tracking off, while the lock in fcwmb has it on.
		fcwiu = new SpinLock(enableThreadOwnerTracking: false);
		fcwiv = new gtawj();
		fcwiz = true;
		fcwja = true;
		fcwje = -1f;
		fcwjh = new RectangleRD(0f, 0f, -1f, -1f);
		fcwjz = true;
		fcwkn = IntPtr.Zero;
		fcwlb = fcwla;
		fcwlc = true;
		fcwle = new Size2F(96f, 96f);
		fcwlf = new PointFloat(1f, 1f);
		fcwlh = true;
		fcwli = true;
		fcwlz = new Dictionary<gtato, SharpDX.DirectWrite.TextFormat>();
		fcwma = new Dictionary<gtaqq, gtaqo>(new gtaqp());
		fcwmb = new SpinLock(enableThreadOwnerTracking: true);
		fcwmc = 30u;
		fcwmf = eavee.rsbfl;
		eavef startState = new eavef();
		startState.qotnp = this;
		// The blacklist is created before the thread starts, so it already exists while vsomf
		// runs.
		base.m_listBlacklistedAdapters = new List<pogqv>();
		startState.qotnq = new ManualResetEvent(initialState: false);
		new Thread(startState.vsomf)
		{
			// As a background thread it does not keep the process alive.
			IsBackground = true
		}.Start();
		// WaitOne returns false only on timeout; the event is disposed only after a successful
		// wait.
		if (!startState.qotnq.WaitOne(20000))
		{
			throw new Exception("CreateAdapterAndDeviceStart thread hang.");
		}
		startState.qotnq.Dispose();
		fcwiw = null;
		// fcwif takes the value fcwid had before the increment, and fcwie counts live instances
		// until Dispose decrements it.
		fcwif = fcwid++;
		fcwie++;
		m_uiAntiAliasFactor = 32u;
	}

	protected override void Dispose(bool disposing)
	{
		// fcvvp is set first, before any teardown, whether or not disposing is true.
		fcvvp = true;
		if (disposing)
		{
			RenderingEngineBase.hnqcv(ref fcwiw);
			if (fcwjd != null)
			{
				// The shutdown is asynchronous, so the loop polls every 10 ms. Once fcwlt ms have
				// passed it posts a warning and stops waiting.
				fcwjd.BeginInvokeShutdown(System.Windows.Threading.DispatcherPriority.Render);
				int startTicks = Environment.TickCount;
				while (!fcwjd.HasShutdownFinished)
				{
					Thread.Sleep(10);
					if (startTicks + fcwlt < Environment.TickCount)
					{
						hnqcr(MessageSeverity.Warning, EngineMessageType.WorkerThreadShutdownFailure, "RenderingEngineMt", "Dispatcher shutdown failure", this, this, DateTime.Now);
						break;
					}
				}
				fcwjd = null;
			}
			ceifm();
			if (fcwaw != null)
			{
				lock (fcwaw)
				{
					// A live target is shut down, disposed and its Target cleared, so on the next
					// pass the same node counts as dead and is removed. The loop runs until the
					// list is empty, and each target must be both gtanv and gtaqf.
					while (fcwaw.Last != null)
					{
						WeakReference value = fcwaw.Last.Value;
						if (value.IsAlive && value.Target != null)
						{
							((gtanv)value.Target).cfduj();
							((gtaqf)value.Target).Dispose();
							value.Target = null;
						}
						else
						{
							fcwaw.RemoveLast();
						}
					}
					fcwaw.Clear();
				}
			}
		}
		fcwiw = null;
		fcwcq = null;
		fcwjd = null;
		fcwdz = null;
		fcwgz = null;
		fcwaq = null;
		fcweb = null;
		fcwaq = null;
		fcweb = null;
		fcway = null;
		fcwbz = Format.Unknown;
		base.m_uiFrameCount = 0u;
		base.m_lFrameCountFailed = 0uL;
		fcwaw = null;
		// fcwig is set at the end, so a second Dispose does not decrement the instance counter
		// again.
		if (!fcwig)
		{
			fcwie--;
		}
		fcwiv = null;
		fcwcy = null;
		fcwkn = IntPtr.Zero;
		base.Dispose(disposing);
		fcwig = true;
	}

	/// <summary>
	/// Returns false for a null or disposed texture as well as for a size mismatch.
	/// </summary>
	private bool IsTextureSize(Texture2D texture, int width, int height)
	{
		if (texture != null && !texture.IsDisposed)
		{
			Texture2DDescription description = texture.Description;
			if (description.Width == width && description.Height == height)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Calls to these Conditional("DEBUG") methods are removed outside DEBUG builds, and their
	/// bodies are empty.
	/// </summary>
	[Conditional("DEBUG")]
	private void DebugCheckTexture(Texture2D texture, string label)
	{
	}

	[Conditional("DEBUG")]
	private void DebugCheckBitmap(gtaqr bitmap, string label)
	{
	}

	/// <summary>
	/// Calls ceied with the back-buffer size and then ceibd, and unbinds the geometry shader if the
	/// cache shows one bound.
	/// </summary>
	public override void xwzal()
	{
		ceied(m_iBackBufferW, m_iBackBufferH);
		ceibd();
		if (fcwjl != null)
		{
			fcwax.GeometryShader.Set(null);
			fcwjl = null;
		}
	}

	/// <summary>
	/// Scans every vertex and lowers minDistanceSquared to the smallest squared distance. The
	/// return value is the distance of the last vertex: for squared distances 4, 1, 9 the ref gets
	/// 1 and 9 is returned. With no vertices it returns NaN and leaves float.MaxValue in the ref. A
	/// non-gtaqf returns NaN and leaves the ref untouched.
	/// </summary>
	public override float xwzam(gtanv geometry, ref Vector3 point, ref float minDistanceSquared)
	{
		gtaqf geometryData = geometry as gtaqf;
		if (geometryData != null)
		{
			float result = float.NaN;
			gtamz[] vertexData = geometryData.apfmp;
			int vertexCount = vertexData.Length;
			minDistanceSquared = float.MaxValue;
			for (int i = 0; i < vertexCount; i++)
			{
				Vector3 vertex = default(Vector3);
				vertex.X = vertexData[i].npjhv.X;
				vertex.Y = vertexData[i].npjhv.Y;
				vertex.Z = vertexData[i].npjhv.Z;
				result = Vector3.DistanceSquared(point, vertex);
				if (result < minDistanceSquared)
				{
					minDistanceSquared = result;
				}
			}
			return result;
		}
		return float.NaN;
	}

	/// <summary>
	/// A non-negative index picks that bitmap directly. Otherwise xwzei supplies a serial index,
	/// which is handed to dujva after ceihb builds the result. It returns null when the bitmap is
	/// missing or qegby is set.
	/// </summary>
	public override gtass xwzan(int bitmapIndex = -1)
	{
		gtaqr bitmap = null;
		int serialIndex = -1;
		if (0 <= bitmapIndex)
		{
			bitmap = (gtaqr)(object)fcvvv.dujux(bitmapIndex);
		}
		else
		{
			serialIndex = xwzei();
			bitmap = (gtaqr)(object)fcvvv.dujux(serialIndex);
		}
		if (bitmap != null && !bitmap.qegby)
		{
			gtass result = ceihb(bitmap, null);
			if (0 <= serialIndex)
			{
				fcvvv.dujva(serialIndex);
			}
			return result;
		}
		return null;
	}

	public override gtass xwzao(BitmapAntialiasOptions options)
	{
		return ceihc(fcwcb, options);
	}

	/// <summary>
	/// Copies the render target through ceicb into a texture it can map for reading, then copies
	/// its pixels at 4 bytes each. With no target or context it returns null, sizes of -1 and
	/// PixelFormat.None.
	/// </summary>
	public override byte[] xwzap(out int imageWidth, out int imageHeight, out PixelFormat pixelFormat)
	{
		pixelFormat = PixelFormat.None;
		imageWidth = -1;
		imageHeight = -1;
		if (fcwcb == null || fcwax == null)
		{
			return null;
		}
		pixelFormat = PixelFormat.BGRA;
		Texture2DDescription description = fcwcb.Description;
		Texture2D texture2D = ceicb(fcwcb);
		DataBox dataBox = fcwax.MapSubresource(texture2D, 0, 0, MapMode.Read, MapFlags.None, out var stream);
		int width = description.Width;
		int height = description.Height;
		IntPtr dataPointer = stream.DataPointer;
		int rowBytes = width * 4;
		byte[] array = new byte[rowBytes * height];
		// The GPU may pad rows. For width 100 rowBytes is 400, and if RowPitch is 512 each row
		// copies 400 bytes and skips 112, so the output has no padding.
		if (rowBytes != dataBox.RowPitch)
		{
			int startIndex = 0;
			for (int i = 0; i < height; i++)
			{
				Marshal.Copy(dataPointer, array, startIndex, rowBytes);
				dataPointer += dataBox.RowPitch;
				startIndex += rowBytes;
			}
		}
		else
		{
			Marshal.Copy(dataPointer, array, 0, array.Length);
		}
		// Unmaps before the stream and the staging texture are disposed.
		fcwax.UnmapSubresource(texture2D, 0);
		stream.Dispose();
		texture2D.Dispose();
		imageWidth = width;
		imageHeight = height;
		return array;
	}

	/// <summary>
	/// Writes value into dvaer of the first apfmg entries of apfmm and returns what entry 0 held
	/// before, or 0 if there were none. Above 100000 entries the loop runs in parallel with
	/// gtami.bsasj as options. nsotu runs even when nothing was written.
	/// </summary>
	public override int xwzaq(gtanv geometry, int value)
	{
		gtaqf geometryData = geometry as gtaqf;
		if (geometryData == null)
		{
			return 0;
		}
		int result = 0;
		if (geometryData.apfmm != null && 0 < geometryData.apfmg)
		{
			result = geometryData.apfmm[0].dvaer;
			if (geometryData.apfmg > 100000)
			{
				Parallel.For(0, geometryData.apfmg, gtami.bsasj, delegate(int index)
				{
					geometryData.apfmm[index].dvaer = value;
				});
			}
			else
			{
				gtanh[] apfmm = geometryData.apfmm;
				for (int i = 0; i < geometryData.apfmg; i++)
				{
					apfmm[i].dvaer = value;
				}
			}
		}
		geometryData.nsotu();
		return result;
	}

	/// <summary>
	/// A gtaqf returns SetVertexColors' previous color. A gtaoa chain is walked through sclna, and
	/// xwzbe is called on nodes whose sclmz is not yet a gtaqf. The chain and any other type return
	/// -1.
	/// </summary>
	public override int xwzar(object target, ColorRD color)
	{
		if (target is gtaqf)
		{
			gtaqf geometryData = target as gtaqf;
			return SetVertexColors(ref color, ref geometryData);
		}
		if (target is gtaoa)
		{
			for (gtaoa node = target as gtaoa; node != null; node = node.sclna)
			{
				gtaqf nodeGeometry = node.sclmz as gtaqf;
				if (nodeGeometry == null)
				{
					xwzbe(node);
					nodeGeometry = node.sclmz as gtaqf;
				}
				SetVertexColors(ref color, ref nodeGeometry);
			}
		}
		return -1;
	}

	/// <summary>
	/// Packs the color once with ivhfw and writes it to the first non-empty store of apfmp, apfmo
	/// or apfms; for apfms the single field apfmx holds it. Returns the prior color of that store,
	/// or 0 when all are empty. nsotu and ceieh(geometry, false) then run in every case.
	/// </summary>
	private int SetVertexColors(ref ColorRD color, ref gtaqf geometry)
	{
		int result = 0;
		int colorValue = color.ivhfw();
		if (geometry.apfmp != null && geometry.apfmp.Length != 0)
		{
			result = geometry.apfmp[0].npjhx;
			for (int i = 0; i < geometry.apfmp.Length; i++)
			{
				geometry.apfmp[i].npjhx = colorValue;
			}
		}
		else if (geometry.apfmo != null && geometry.apfmo.Length != 0)
		{
			result = geometry.apfmo[0].ebhwe;
			for (int j = 0; j < geometry.apfmo.Length; j++)
			{
				geometry.apfmo[j].ebhwe = colorValue;
			}
		}
		else if (geometry.apfms != null && geometry.apfms.Length != 0)
		{
			result = geometry.apfmx;
			geometry.apfmx = colorValue;
		}
		geometry.nsotu();
		ceieh(geometry, false);
		return result;
	}

	/// <summary>
	/// Maps 0–255 channels to 0–1, so an alpha of 128 becomes about 0.502. Depth and stencil are
	/// cleared only when a depth-stencil view exists.
	/// </summary>
	public override void xwzas(ColorRD backColor, float depth = 1f, int stencil = 0)
	{
		RawColor4 color = default(RawColor4);
		color.A = (float)(int)backColor.A / 255f;
		color.B = (float)(int)backColor.B / 255f;
		color.G = (float)(int)backColor.G / 255f;
		color.R = (float)(int)backColor.R / 255f;
		fcwax.ClearRenderTargetView(fcway, color);
		if (fcwhi != null)
		{
			fcwax.ClearDepthStencilView(fcwhi, DepthStencilClearFlags.Stencil | DepthStencilClearFlags.Depth, depth, (byte)stencil);
		}
	}

	/// <summary>
	/// Draws the geometry into the depth-stencil buffer only. It binds only fcwhi as a target,
	/// unbinds the pixel and geometry shaders, turns culling off and writes all depth. After the
	/// draw it rebuilds the depth state with bxuwb, binds fcway again and restores the cull mode.
	/// Geometry with zero apflo or apflp, or an undefined apfmj, is skipped.
	/// </summary>
	public override void xwzat(gtanv geometry)
	{
		if (geometry == null)
		{
			return;
		}
		gtaqf geometryData = geometry as gtaqf;
		if (geometryData == null || geometryData.apflo == 0 || geometryData.apflp == 0 || geometryData.apfmj == PrimitiveTopology.Undefined)
		{
			return;
		}
		// Rebuilds the depth buffer through ceifj when it is missing or differs in size from the
		// render target.
		if (fcwhh == null || fcwcb.Description.Width != fcwhh.Description.Width || fcwcb.Description.Height != fcwhh.Description.Height)
		{
			ceifj();
		}
		DepthStencilStateDescription depthStencilStateDescription = default(DepthStencilStateDescription);
		if (fcwbg != null)
		{
			depthStencilStateDescription = fcwbg.Description;
		}
		depthStencilStateDescription.DepthWriteMask = DepthWriteMask.All;
		RenderingEngineBase.hnqcv(ref fcwbg);
		fcwbg = ceifl(eavea.bxuwa, depthStencilStateDescription);
		// The input layout is built on demand when it is missing or disposed.
		if (geometryData.apflq == null || ((SharpDX.DisposeBase)geometryData.apflq).IsDisposed)
		{
			geometryData.nuofq();
		}
		// Line lists and strips pass fcwat, which the constructor sets to (0.5, 0.5); other
		// topologies pass a zero point.
		ceibe(1f, (geometryData.apflr == PrimitiveTopology.LineList || geometryData.apflr == PrimitiveTopology.LineStrip) ? fcwat : default(PointFloat), false, 0, -1, 0, 0, false, false, false, 1f, true, 0, default(ColorRD));
		if (fcwjj != fcwdi)
		{
			fcwax.VertexShader.Set(fcwdi);
			fcwjj = fcwdi;
		}
		// fcwbn is changed in place, so the old cull mode is saved here and written back after the
		// draw.
		CullMode cullMode = fcwbn.CullMode;
		if (cullMode != CullMode.None)
		{
			fcwbn.CullMode = CullMode.None;
			RenderingEngineBase.hnqcv(ref fcwbm);
			fcwbm = new RasterizerState(fcwbx, fcwbn);
		}
		ceieh(geometryData, true);
		SetVertexBuffers(geometryData, true);
		if (fcwjf != geometryData.apflr)
		{
			fcwax.InputAssembler.PrimitiveTopology = geometryData.apflr;
			fcwjf = geometryData.apflr;
		}
		if (fcwjg != geometryData.apflq)
		{
			fcwax.InputAssembler.InputLayout = geometryData.apflq;
			fcwjg = geometryData.apflq;
		}
		fcwax.Rasterizer.State = fcwbm;
		fcwax.OutputMerger.SetDepthStencilState(fcwbg, 1);
		fcwax.OutputMerger.SetRenderTargets(fcwhi);
		if (fcwjk != null)
		{
			fcwax.PixelShader.Set(null);
			fcwjk = null;
		}
		if (fcwjl != null)
		{
			fcwax.GeometryShader.Set(null);
			fcwjl = null;
		}
		if (geometryData.apfna != null)
		{
			// Indexed draws use 32-bit indices and apfnf indices; otherwise apflo vertices are
			// drawn.
			fcwax.InputAssembler.SetIndexBuffer(geometryData.apfna, Format.R32_UInt, 0);
			fcwax.DrawIndexed(geometryData.apfnf, 0, 0);
		}
		else
		{
			fcwax.Draw(geometryData.apflo, 0);
		}
		depthStencilStateDescription = fcwbg.Description;
		RenderingEngineBase.hnqcv(ref fcwbg);
		fcwbg = ceifl(eavea.bxuwb, depthStencilStateDescription);
		fcwax.OutputMerger.SetDepthStencilState(fcwbg, 1);
		fcwax.OutputMerger.SetRenderTargets(fcwhi, fcway);
		if (cullMode != CullMode.None)
		{
			fcwbn.CullMode = cullMode;
			RenderingEngineBase.hnqcv(ref fcwbm);
			fcwbm = new RasterizerState(fcwbx, fcwbn);
			fcwax.Rasterizer.State = fcwbm;
		}
	}

	/// <summary>
	/// Binds one buffer at slot 0 with stride apflp and offset 0. With useLock the binding is done
	/// under a lock on the context.
	/// </summary>
	private void SetLineVertexBuffer(gtaqe geometry, bool useLock = true)
	{
		if (useLock)
		{
			lock (fcwax)
			{
				fcwax.InputAssembler.SetVertexBuffers(0, new VertexBufferBinding(geometry.apfln, geometry.apflp, 0));
				return;
			}
		}
		fcwax.InputAssembler.SetVertexBuffers(0, new VertexBufferBinding(geometry.apfln, geometry.apflp, 0));
	}

	/// <summary>
	/// The locked path binds 2 to 5 buffers. Slot 0 is apfln with stride apflp, and apfnb follows
	/// with stride 12 if apfkz exists or 8 if not. A gtaqg adds apfnk with stride 4, and apfkz adds
	/// apfnc with stride 4 plus apfnd (8) or apfne (12). So a gtaqg with apfkz binds 5 buffers. All
	/// offsets are 0.
	/// </summary>
	private void SetVertexBuffers(gtaqf geometry, bool useLock = true)
	{
		if (useLock)
		{
			lock (fcwax)
			{
				if (geometry.apfnb != null)
				{
					int bufferCount = 2;
					bool hasExtraData = geometry.apfkz != null;
					if (hasExtraData)
					{
						bufferCount += 2;
					}
					if (geometry is gtaqg)
					{
						bufferCount++;
					}
					ceiei(geometry);
					Buffer[] buffers = new Buffer[bufferCount];
					int[] strides = new int[bufferCount];
					int[] offsets = new int[bufferCount];
					int slot = 0;
					buffers[slot] = geometry.apfln;
					strides[slot] = geometry.apflp;
					slot++;
					buffers[slot] = geometry.apfnb;
					if (hasExtraData)
					{
						strides[slot] = 12;
					}
					else
					{
						strides[slot] = 8;
					}
					slot++;
					if (geometry is gtaqg instancedGeometry)
					{
						buffers[slot] = instancedGeometry.apfnk;
						strides[slot] = 4;
						slot++;
					}
					if (hasExtraData)
					{
						buffers[slot] = geometry.apfnc;
						strides[slot] = 4;
						slot++;
						if (geometry.apfnd != null)
						{
							buffers[slot] = geometry.apfnd;
							strides[slot] = 8;
						}
						else
						{
							buffers[slot] = geometry.apfne;
							strides[slot] = 12;
						}
						slot++;
					}
					fcwax.InputAssembler.SetVertexBuffers(0, buffers, strides, offsets);
				}
				else
				{
					fcwax.InputAssembler.SetVertexBuffers(0, new VertexBufferBinding(geometry.apfln, geometry.apflp, 0));
				}
			}
		}
		else if (geometry.apfnb != null)
		{
			if (geometry.wscag)
			{
				ceiei(geometry);
			}
			int[] strides = new int[2]
			{
				geometry.apflp,
				geometry.apfnh
			};
			int[] offsets = new int[2];
			Buffer[] buffers = new Buffer[2]
			{
				geometry.apfln,
				geometry.apfnb
			};
			fcwax.InputAssembler.SetVertexBuffers(0, buffers, strides, offsets);
		}
		else
		{
			fcwax.InputAssembler.SetVertexBuffers(0, new VertexBufferBinding(geometry.apfln, geometry.apflp, 0));
		}
		if (geometry != null && geometry.apfln != null)
		{
			geometry.apfln.loxwk();
		}
	}

	/// <summary>
	/// Clears only the stencil, so the depth value 0f passed here has no effect.
	/// </summary>
	public override void xwzau(ColorRD color, int stencil = 0)
	{
		if (fcwhh == null || fcwcb.Description.Width != fcwhh.Description.Width || fcwcb.Description.Height != fcwhh.Description.Height)
		{
			ceifj();
		}
		fcwax.ClearDepthStencilView(fcwhi, DepthStencilClearFlags.Stencil, 0f, (byte)stencil);
	}

	/// <summary>
	/// With separate set, it writes a marker vertex at position NaN and copies all of source.
	/// Otherwise a first point equal to the target's last point is dropped. Each copied vlwbe is
	/// then shifted so it continues from the target, plus the gap divided by max(1, scale). For a
	/// target ending at (0,0) with vlwbe 10 and a source starting at (3,4) with vlwbe 0 and scale
	/// 1, the offset is 15.
	/// </summary>
	private static int AppendVertices<TVertex, TValue>(TVertex[] target, int count, TVertex[] source, bool separate, int scale) where TVertex : struct, gtamy<TValue>
	{
		if (separate)
		{
			TVertex item = default(TVertex);
			item.Pos = new Vector2(float.NaN, float.NaN);
			target[count++] = item;
			Array.Copy(source, 0, target, count, source.Length);
			return count + source.Length;
		}
		// The join path needs count ≥ 1, a non-empty source and room in target.
		Vector2 lastPos = target[count - 1].Pos;
		Vector2 firstPos = source[0].Pos;
		bool samePoint = firstPos == lastPos;
		int skip = (samePoint ? 1 : 0);
		int copyCount = source.Length - skip;
		if (copyCount <= 0)
		{
			return count;
		}
		float offset = target[count - 1].vlwbe - source[0].vlwbe;
		if (!samePoint)
		{
			float dx = firstPos.X - lastPos.X;
			float dy = firstPos.Y - lastPos.Y;
			float gap = (float)Math.Sqrt(dx * dx + dy * dy);
			gap /= (float)Math.Max(1, scale);
			offset += gap;
		}
		Array.Copy(source, skip, target, count, copyCount);
		int newCount = count + copyCount;
		for (int i = count; i < newCount; i++)
		{
			TVertex vertex = target[i];
			vertex.vlwbe += offset;
			target[i] = vertex;
		}
		return newCount;
	}

	/// <summary>
	/// The first gtaqe with vertices becomes the result, cloned through nuofn unless reuseSources
	/// is set, and the others are appended to it. Entries that are not gtaqe are ignored. With
	/// reuseSources, empty sources and appended sources are disposed and the input list is cleared.
	/// Returns null when no geometry has vertices.
	/// </summary>
	private gtanv MergeLineGeometries(List<gtanv> geometries, bool reserveJoins, bool reuseSources, bool separate)
	{
		gtaqe merged = null;
		List<gtaqe> others = new List<gtaqe>(Math.Max(0, geometries.Count - 1));
		gtaqe current = null;
		int totalCount = 0;
		int count = geometries.Count;
		for (int i = 0; i < count; i++)
		{
			current = geometries[i] as gtaqe;
			if (current == null)
			{
				continue;
			}
			int vertexCount = current.mnepd;
			if (vertexCount != 0)
			{
				if (merged == null)
				{
					merged = ((!reuseSources) ? ((gtaqe)current.nuofn()) : current);
				}
				else
				{
					others.Add(current);
				}
				totalCount += vertexCount;
				// Reserves six extra slots per later geometry when fcwja is false; the array is
				// trimmed to the written length afterwards.
				if (!fcwja && reserveJoins && i != 0)
				{
					totalCount += 6;
				}
			}
			else if (reuseSources)
			{
				current.Dispose();
			}
		}
		if (reuseSources)
		{
			geometries.Clear();
		}
		geometries = null;
		if (merged == null)
		{
			return null;
		}
		try
		{
			int sourceLength = 0;
			int writeIndex = 0;
			// Reserves one slot per appended geometry for the NaN separator.
			totalCount += (separate ? others.Count : 0);
			if (merged.apflt != null)
			{
				writeIndex = merged.apflt.Length;
				Array.Resize(ref merged.apflt, totalCount);
				foreach (gtaqe item in others)
				{
					sourceLength = item.apflt.Length;
					if (separate)
					{
						merged.apflt[writeIndex].Pos = new Vector2(float.NaN, float.NaN);
						writeIndex++;
					}
					// A shared endpoint is copied once; decrementing sourceLength keeps writeIndex
					// equal to the count actually written. These three vertex kinds take no vlwbe
					// adjustment.
					if (item.apflt[0].Pos == merged.apflt[writeIndex - 1].Pos)
					{
						Array.Copy(item.apflt, 1, merged.apflt, writeIndex, --sourceLength);
					}
					else
					{
						Array.Copy(item.apflt, 0, merged.apflt, writeIndex, sourceLength);
					}
					writeIndex += sourceLength;
				}
				if (writeIndex != merged.apflt.Length)
				{
					Array.Resize(ref merged.apflt, writeIndex);
				}
				merged.apflo = merged.apflt.Length;
				merged.apflp = 12;
			}
			else if (merged.apflw != null)
			{
				writeIndex = merged.apflw.Length;
				Array.Resize(ref merged.apflw, totalCount);
				foreach (gtaqe item2 in others)
				{
					sourceLength = item2.apflw.Length;
					if (separate)
					{
						merged.apflw[writeIndex].Pos = new Vector2(float.NaN, float.NaN);
						writeIndex++;
					}
					if (item2.apflw[0].Pos == merged.apflw[writeIndex - 1].Pos)
					{
						Array.Copy(item2.apflw, 1, merged.apflw, writeIndex, --sourceLength);
					}
					else
					{
						Array.Copy(item2.apflw, 0, merged.apflw, writeIndex, sourceLength);
					}
					writeIndex += sourceLength;
				}
				if (writeIndex != merged.apflw.Length)
				{
					Array.Resize(ref merged.apflw, writeIndex);
				}
				merged.apflo = merged.apflw.Length;
				merged.apflp = 16;
			}
			else if (merged.apflx != null)
			{
				writeIndex = merged.apflx.Length;
				Array.Resize(ref merged.apflx, totalCount);
				foreach (gtaqe item3 in others)
				{
					sourceLength = item3.apflx.Length;
					if (separate)
					{
						merged.apflx[writeIndex].Pos = new Vector2(float.NaN, float.NaN);
						writeIndex++;
					}
					if (item3.apflx[0].Pos == merged.apflx[writeIndex - 1].Pos)
					{
						Array.Copy(item3.apflx, 1, merged.apflx, writeIndex, --sourceLength);
					}
					else
					{
						Array.Copy(item3.apflx, 0, merged.apflx, writeIndex, sourceLength);
					}
					writeIndex += sourceLength;
				}
				if (writeIndex != merged.apflx.Length)
				{
					Array.Resize(ref merged.apflx, writeIndex);
				}
				merged.apflo = merged.apflx.Length;
				merged.apflp = 16;
			}
			else if (merged.apfly != null)
			{
				writeIndex = merged.apfly.Length;
				Array.Resize(ref merged.apfly, totalCount);
				foreach (gtaqe item4 in others)
				{
					// These three vertex kinds go through AppendVertices, which also carries vlwbe
					// forward using apfjv as the scale.
					writeIndex = AppendVertices<gtane, int>(merged.apfly, writeIndex, item4.apfly, separate, merged.apfjv);
				}
				if (writeIndex != merged.apfly.Length)
				{
					Array.Resize(ref merged.apfly, writeIndex);
				}
				merged.apflo = merged.apfly.Length;
				merged.apflp = 16;
			}
			else if (merged.apflz != null)
			{
				writeIndex = merged.apflz.Length;
				Array.Resize(ref merged.apflz, totalCount);
				foreach (gtaqe item5 in others)
				{
					writeIndex = AppendVertices<gtanf, int>(merged.apflz, writeIndex, item5.apflz, separate, merged.apfjv);
				}
				if (writeIndex != merged.apflz.Length)
				{
					Array.Resize(ref merged.apflz, writeIndex);
				}
				merged.apflo = merged.apflz.Length;
				merged.apflp = 20;
			}
			else if (merged.apfma != null)
			{
				writeIndex = merged.apfma.Length;
				Array.Resize(ref merged.apfma, totalCount);
				foreach (gtaqe item6 in others)
				{
					writeIndex = AppendVertices<gtang, float>(merged.apfma, writeIndex, item6.apfma, separate, merged.apfjv);
				}
				if (writeIndex != merged.apfma.Length)
				{
					Array.Resize(ref merged.apfma, writeIndex);
				}
				merged.apflo = merged.apfma.Length;
				merged.apflp = 20;
			}
		}
		catch (Exception)
		{
		}
		if (reuseSources)
		{
			foreach (gtaqe item7 in others)
			{
				item7?.Dispose();
			}
			others.Clear();
		}
		others = null;
		// As in xwzaq and SetVertexColors, nsotu follows the change to the vertex data.
		merged.nsotu();
		return merged;
	}
}

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WinForms.Charting;

using SDX9 = SharpDX.Direct3D9;
using SharpDX.Mathematics.Interop;
using ShaderPair = System.Collections.Generic.Dictionary<string, SharpDX.Direct3D9.Effect>;
using SharpDX;

using SharpDXcoreloc = SharpDX;

using SharpDX.Direct3D9;

namespace ElvaRo.RenderingEngine
{
	/// <summary>
	/// DirectX9 Rendering engine for LightningChart.
	/// </summary>
	partial class gtaos : ElvaRo.RenderingEngine.RenderingEngineBase
	{
		#region INITIALIZATION

		/// <summary>
		/// Initializes DirectX
		/// </summary>
		/// <returns></returns>
		private bool xwyuz(object control, gtasu settings, bool bReserved = false)
		{
			fcvwn = control as UserControl;

			fcvvq = settings.ijwep;
			m_bVSync = settings.ijweo;
			m_uiAntiAliasFactor = settings.ijwen;
			m_deviceTypeRE = settings.ijweq;
			m_bDesignMode = settings.ijwer;
			m_rendererDeviceType = (gtash)m_deviceTypeRE;
			m_bIsWPFControl = settings.ijwes;

			if (fcvwn != null)
			{
				m_parentHandle = fcvwn.Handle;
			}

			// Reentrancy guard: fcvzj marks an initialization in progress, so a second concurrent
			// or nested call returns false at once instead of building a second device.
			try
			{
				System.Threading.Monitor.Enter(fcvvw);
				if (fcvzj == true) { return false; }
				fcvzj = true;
			}
			finally
			{
				System.Threading.Monitor.Exit(fcvvw);
			}

			// Without a control there is no window handle to present into, so the in-progress flag
			// is cleared again before returning false.
			if (fcvwn == null)
			{
				try
				{
					System.Threading.Monitor.Enter(fcvvw);
					fcvzj = false;
				}
				finally
				{
					System.Threading.Monitor.Exit(fcvvw);
				}

				return false;
			}

			bool bSuccess = false;

			// The DirectX runtime is loaded once per instance; later calls reuse the result stored
			// in fcvwu.
			if (fcvwu == false)
			{
				fcvwu = DirectXInit.InitDirectX(out fcvyb, DirectXInit.DxVersion.DirectX9);
			}


			// Any device type other than gtcxg falls back to the reference rasterizer.
			fcvwq = m_rendererDeviceType == gtash.gtcxg ? DeviceType.Hardware : DeviceType.Reference;

			// Captured before device creation; it later sets m_iRemoteDeskTopVendorId for WPF
			// controls.
			bool bRDCase = SystemInformation.TerminalServerSession;

			SDX9::Device sdxDevice = null;
			Direct3D sdxDirectDevice = null;

			try
			{
				xwyxi();
				sdxDirectDevice = xwywv(m_bIsWPFControl, this);

				fcvyv = true;

				SDX9::PresentParameters sdxPresentParam = new SDX9::PresentParameters();

				sdxPresentParam.Windowed = true;

				// Never taken, because fcvyv was set to true just above; the anti-alias factor is
				// narrowed only by xwyxk.
				if (fcvyv == false)
				{
					m_uiAntiAliasFactor = 0;
				}

				// xwyxk may lower the requested factor to one the adapter supports, and the result
				// is written back into settings so the caller sees the value actually used.
				m_uiAntiAliasFactor = settings.ijwen = xwyxk(sdxDirectDevice, m_uiAntiAliasFactor, out fcvxd);

				sdxPresentParam.MultiSampleType = xwyxa(m_uiAntiAliasFactor);
				sdxPresentParam.MultiSampleQuality = 0;

				if (m_bVSync)
				{
					sdxPresentParam.PresentationInterval = SDX9::PresentInterval.One;
				}
				else
				{
					sdxPresentParam.PresentationInterval = SDX9::PresentInterval.Immediate;
				}

				sdxPresentParam.PresentFlags = SDX9::PresentFlags.None;

				// Zero width and height let Direct3D size the back buffer from the window's client
				// area; the real size is read back from the viewport after creation.
				sdxPresentParam.BackBufferHeight = 0;
				sdxPresentParam.BackBufferWidth = 0;
				sdxPresentParam.BackBufferFormat = SDX9::Format.A8R8G8B8;

				sdxPresentParam.EnableAutoDepthStencil = true;
				sdxPresentParam.AutoDepthStencilFormat = SDX9::Format.D24S8;
				// DiscardDepthStencil is set only together with the auto depth-stencil buffer; the
				// D24S8 format matches the one xwzds creates.
				sdxPresentParam.PresentFlags |= SDX9::PresentFlags.DiscardDepthStencil;
				sdxPresentParam.SwapEffect = SDX9::SwapEffect.Discard;

				fcvww = false;
				fcvyu = false;
				fcvyr = false;

				m_bReusingAATextureAsRenderTargetSupported = true;

				SDX9::CreateFlags sdxBehaviorFlags = 0;

				// FpuPreserve keeps Direct3D from switching the FPU to single precision, which
				// would otherwise affect the double-precision math done on this thread.
				sdxBehaviorFlags |= SDX9::CreateFlags.FpuPreserve;

				fcvxv = true;

				// Snapshot of the effect slot value before device setup; if it is lower after
				// setup, the effect files are rebuilt below.
				int nCurrFX = gtaor.wcmtu();

				if (sdxDirectDevice.AdapterCount <= 0)
				{
					hnqcr(MessageSeverity.Warning, EngineMessageType.IntializingEngineWithoutAdapters, "Warning during D3D9 device creation.", "No accelerated adapter is available.", this, this, DateTime.Now);
					fcvvt.Add(new gtanw(EngineMessageType.IntializingEngineWithoutAdapters, "No accelerated adapter is available.", DateTime.Now));
				}

				int nAdapter = 0;
				try
				{
					// With several adapters, the one whose monitor shows the parent window is
					// used; any failure in that lookup leaves adapter 0.
					if (1 < sdxDirectDevice.AdapterCount)
					{
						System.IntPtr hMonitor = hnqcu(m_parentHandle, 2);

						for (int ii = 0; ii < sdxDirectDevice.AdapterCount; ++ii)
						{
							if (hMonitor == sdxDirectDevice.Adapters[ii].Monitor)
							{
								nAdapter = ii;
								break;
							}
						}

					}
				}
				catch (System.Exception ex)
				{

				}

				//m_iRemoteDeskTopVendorId - Graphics card vendor ID if remote desktop is active. If not != m_iVendorId
				if (fcvwq == DeviceType.Hardware &&
					xwyww(m_parentHandle, settings.ijwes, sdxDirectDevice) == false &&
					m_iRemoteDeskTopVendorId == m_iVendorId)
				{
					fcvvt.Add(new gtanw(EngineMessageType.RenderDeviceCreateFailed, "Could not set the display mode.", DateTime.Now));
					sdxDirectDevice.Dispose();
					lock (fcvvw) { fcvzj = false; }
					return false;
				}


				SDX9::Capabilities sdxCaps = new SDX9::Capabilities();

				try
				{
					sdxCaps = sdxDirectDevice.GetDeviceCaps(nAdapter, fcvwq); //get all capabilities
				}
				catch (System.Exception ex)
				{
					fcvvt.Add(new gtanw(EngineMessageType.RenderDeviceCreateFailed, "Could not get device capabilities.", DateTime.Now));
					sdxDirectDevice.Dispose();
					lock (fcvvw) { fcvzj = false; }
					return false;
				}

				//Capabilities 2 flags
				SDX9::Caps2 caps2 = sdxCaps.Caps2;

				//texture capabilities
				if (((int)sdxCaps.TextureCaps & 0x00000100) != 0)
				{
					fcvxw = true;
				}


				//primitive capabilities
				if (((int)sdxCaps.PrimitiveMiscCaps & 0x00020000) != 0) //D3DPMISCCAPS_POSTBLENDSRGBCONVERT
				{
					fcvwt = true;
				}

				fcvxx = sdxCaps.MaxTextureWidth;
				fcvxy = sdxCaps.MaxTextureHeight;

				//check if software vertex processing is needed (vertex count limitation) and if processing it in hardware is not possible
				fcvwp = ((int)sdxCaps.FVFCaps & 0x00080000) == 0;

				if (fcvwq == DeviceType.Hardware)
				{
					if (sdxDirectDevice.AdapterCount > 0)
					{
						AdapterInformation sdxAdapterInfo = sdxDirectDevice.Adapters[nAdapter];

						fcvwm = sdxAdapterInfo.Details.Description;
						m_iVendorId = sdxAdapterInfo.Details.VendorId;

						// hnqcp vetoes this adapter by vendor, device ID and description; a true
						// result aborts initialization.
						if (hnqcp(sdxAdapterInfo.Details.VendorId, sdxAdapterInfo.Details.DeviceId, sdxAdapterInfo.Details.Description))
						{
							sdxDirectDevice.Dispose();
							lock (fcvvw) { fcvzj = false; }
							return false;
						}

					}


					// For vendor ID 6840 the back buffer drops its alpha channel (X8R8G8B8 instead
					// of A8R8G8B8), which is why WPF compositing gets a warning.
					if (m_iVendorId == 6840)
					{
						sdxPresentParam.BackBufferFormat = SDX9::Format.X8R8G8B8;

						if (m_bIsWPFControl)
						{
							hnqcr(MessageSeverity.Warning, EngineMessageType.RequirementsNotMet, "Low precision.", "NVidia GeForce FX 5700LE shows wrong opacity in WPF.", this, this, System.DateTime.Now);
						}
					}

					//Various driver workarounds
					if (m_iVendorId == 32902 || m_iVendorId == 32903) /*0x8086 Or 0x8087  */ //Intel graphics.
					{
						fcvwp = false; //this is required on Intel chips!!! Besides Intel chips have texture loss rendering issues with multi monitor setups.
						m_bReusingAATextureAsRenderTargetSupported = false;
						fcvyv = false; //AA is from fast to slow on Intel HD graphics. So we disable internal 2d and 3d AA to speed up rendering.
						fcvyq = true; //StretchRect PointFilter on Intel HD graphics causes grayscale-like texture in 3D


						// Only descriptions containing "HD" get the model check. The last four
						// characters are parsed as a number, for example a name ending in "4000"
						// gives 4000, and 2000 or higher re-enables internal anti-aliasing. A
						// non-numeric ending throws and is logged, leaving AA off.
						if (fcvwm.Length >= 4)
						{
							if (fcvwm.IndexOf("HD") >= 0)
							{
								bool bDoIt = true;

								Version osVersion = System.Environment.OSVersion.Version;
								// Skips the check when Major is 5 or less and Minor is 1 or less,
								// which covers Windows XP (5.1) and earlier.
								if (osVersion.Major <= 5 && osVersion.Minor <= 1) //not for XP
								{
									bDoIt = false;
								}

								if (bDoIt == true)
								{
									string strModelNumber = fcvwm.Substring(fcvwm.Length - 4, 4); //hardcoded assumption that model number is 4 digit

									try
									{
										int nModelNumber = 0;
										nModelNumber = int.Parse(strModelNumber);

										if (nModelNumber >= 2000)
										{
											fcvyv = true; //SNB and newer have higher quality AA, integrated HD4000 works fine, there even better RGBA steps but no LUMA and a radical slowdown.
										}
									}
									catch (System.Exception ex)
									{
										fcvvt.Add(new gtanw(EngineMessageType.RenderDeviceCreateFailed, "Could not process Intel device.", DateTime.Now, ex));
									}
								}
							}
						}


						fcvws = false; //TX2D uses too much memory. On many Intel's drauwing EllipseSeries on FFP causes exceptions
					}

					if (m_iVendorId == 4098) /*0x1002  */ //ATI
					{
						fcvws = false; //Some ATI chips can't create textures >4000. Originates from HD2900 but who the hell uses 2900?
						if (fcvwm.Contains("HD3d"))
						{
							fcvyq = true; //ATI cards have issues with StretchRect();
						}
					}
					else if (m_iVendorId == 4318) //0x10DE  //NVidia
					{
						m_bReusingAATextureAsRenderTargetSupported = false; //This is some performance workaround. Magically it works faster on nVidia than without it.
						fcvwr = true; //SlimDX trilinear filter fails on NVidias.	
					}
					else if (m_iVendorId == 5140) //0x1414  //Microsoft Corporation
					{
						//Creating device fails on Microsoft Hyper-V (Remote desktop). On ATI it fails both, WPF and WinForms D3D9 device creation. On nV it only fails on WinForms but works on WPF. I hate computers.
						//Trilinear just doesn't work on Microsoft Hyper-V that is Remote desktop.
						if (fcvwm.Length >= 4 && fcvwm.IndexOf("Hyper-V Video") >= 0)
						{
							fcvwr = false;
						}
						else
						{
							fcvwr = true;
						}
					}
					else if (m_iVendorId == 5549 /*0x15AD VMWare Virtual GPU*/)
					{
						fcvws = false;
					}

				}
				else
				{
					fcvwm = "Unknown";
					m_iVendorId = 0;
				}

				// Only WPF controls update m_iRemoteDeskTopVendorId, which the display-mode check
				// above compares with m_iVendorId.
				if (m_bIsWPFControl)
				{
					if (bRDCase == true)
					{
						m_iRemoteDeskTopVendorId = m_iVendorId;
					}
					else
					{
						m_iRemoteDeskTopVendorId = 0;
					}
				}

				//Check for HW shaders.
				if (sdxCaps.VertexShaderVersion.Major >= 3 && sdxCaps.PixelShaderVersion.Major >= 3)
				{
					fcvyr = true;
				}



				if (fcvwq == DeviceType.Hardware)
				{
					sdxBehaviorFlags |= SDX9::CreateFlags.Multithreaded;
				}


				//Get some caps for CoordsWindow.
				fcvyw = sdxCaps.MaxPrimitiveCount; //65535 and not enough for large datasets. MAXINT is already huge datasetsize (65535*2)
				fcwab = sdxCaps.MaxVertexIndex;

				// A maximum vertex index below 66000 means the adapter cannot address more than
				// about 16-bit index ranges, so the smaller index mode is chosen; xwzeh reports
				// the larger mode as a feature flag.
				if (fcwab < 66000)
				{
					fcwaa = ilmom.rdwsg;
				}
				else
				{
					fcwaa = ilmom.rdwsh;
				}


				// Hardware vertex processing requires a hardware device and DeviceCaps bit
				// 0x10000; a pure device is added only on top of it.
				if (fcvwq == DeviceType.Hardware && ((int)sdxCaps.DeviceCaps & 0x00010000) == 0x00010000)
				{
					sdxBehaviorFlags |= SDX9::CreateFlags.HardwareVertexProcessing;
					fcvww = true;

					if ((((int)sdxCaps.DeviceCaps) & 0x00100000/*D3DDEVCAPS_PUREDEVICE*/) == 0x00100000)
					{
						sdxBehaviorFlags |= (SDX9::CreateFlags)fcvwe;
						fcvyu = true;
					}
				}
				else
				{
					sdxBehaviorFlags |= SDX9::CreateFlags.SoftwareVertexProcessing;
				}


				// This is set after the capability checks so that no earlier vendor branch can
				// turn software vertex processing back on for a reference device.
				if (fcvwq == DeviceType.Reference)
				{
					fcvwp = false; //SlimDX bugfix - SoftwareVP can't be supported on Reference device.
				}

				if (fcvwn != null)
				{
					int nWidth = fcvwn.Width;
					int nHeight = fcvwn.Height;

					fcvzc = m_parentHandle;
				}
				else
				{
					fcvzc = m_parentHandle;
				}


				try
				{
					if (m_bIsWPFControl == true)
					{
						if (fcvzf == true)
						{
							sdxDevice = new DeviceEx(sdxDirectDevice as Direct3DEx, nAdapter, fcvwq, fcvzc, sdxBehaviorFlags, sdxPresentParam);
						}
						else
						{
							sdxDevice = new SDX9::Device(sdxDirectDevice, nAdapter, fcvwq, fcvzc, sdxBehaviorFlags, sdxPresentParam);
						}
					}
					else
					{
						sdxDevice = new SDX9::Device(sdxDirectDevice, nAdapter, fcvwq, fcvzc, sdxBehaviorFlags, sdxPresentParam);
					}
				}
				catch (System.Exception ex)
				{
					// Retry without multisampling and with only HardwareVertexProcessing as flags,
					// dropping FpuPreserve and Multithreaded. A second failure disposes the
					// Direct3D object and aborts.
					sdxPresentParam.MultiSampleType = SDX9::MultisampleType.None;
					fcvyv = false;
					m_uiAntiAliasFactor = 0;

					try
					{
						if (m_bIsWPFControl == true)
						{
							if (fcvzf == true)
							{
								sdxDevice = new DeviceEx(sdxDirectDevice as Direct3DEx, nAdapter, fcvwq, fcvzc, SDX9::CreateFlags.HardwareVertexProcessing, sdxPresentParam);
							}
							else
							{
								sdxDevice = new Device(sdxDirectDevice, nAdapter, fcvwq, fcvzc, SDX9::CreateFlags.HardwareVertexProcessing, sdxPresentParam);
							}
						}
						else
						{
							sdxDevice = new Device(sdxDirectDevice, nAdapter, fcvwq, fcvzc, SDX9::CreateFlags.HardwareVertexProcessing, sdxPresentParam);
						}
					}
					catch (SharpDX.SharpDXException)
					{
						fcvvt.Add(new gtanw(EngineMessageType.RenderDeviceCreateFailed, "SharpDXException", DateTime.Now));
						sdxDirectDevice.Dispose();
						lock (fcvvw) { fcvzj = false; }
						return false;
					}
				}




				// Get final back buffer width and height
				sdxPresentParam.BackBufferWidth = sdxDevice.Viewport.Width;
				sdxPresentParam.BackBufferHeight = sdxDevice.Viewport.Height;


				//Test that our rendering surface size is same as given rendering surface
				if (fcvwn != null)
				{
					// A size mismatch only produces a warning; initialization still continues.
					if (sdxPresentParam.BackBufferWidth != fcvwn.ClientSize.Width || sdxPresentParam.BackBufferHeight != fcvwn.ClientSize.Height)
					{
						hnqcr(MessageSeverity.Warning, EngineMessageType.RenderDeviceSurfaceHasWrongSize, "Could not initialize rendering surface.", "Rendering surface has a wrong size.", this, this, System.DateTime.Now);
					}
				}

				m_iBackBufferW = sdxPresentParam.BackBufferWidth;
				m_iBackBufferH = sdxPresentParam.BackBufferHeight;


				// Old device and Direct3D object are released only after the new ones exist, so a
				// failed attempt keeps nothing half replaced.
				if (fcvze != null)
				{
					fcvze.Dispose();
				}

				if (fcvyt != null)
				{
					fcvyt.Dispose();
				}

				xwyxf();

				fcvze = sdxDevice;

				// Cached sampler state belongs to the old device, so it is cleared before the new
				// one is used.
				fcvwc.Clear();
				fcvys = sdxPresentParam;
				fcvyt = sdxDirectDevice;
				// Final AA flag follows the factor that survived, which is zero after the fallback
				// path.
				fcvyv = (m_uiAntiAliasFactor != 0);

				//check if found AA option is not supported -> Rebuild FX files. This slot is used for other checks as well being set to zero.
				if (gtaor.wcmtu() < nCurrFX)
				{
					fcvxv = false;
					gtaor.wcmtt(gtaor.ijffi.jqbuz);
				}

				fcvze.SetRenderState(SDX9::RenderState.FillMode, SDX9::FillMode.Solid);
				fcvze.SetRenderState(SDX9::RenderState.CullMode, Cull.Counterclockwise);

				xwyxl();
				xwyxn();

				// When fcvwp is set, a one-pixel clear-and-fill test is drawn; a SharpDX failure
				// turns fcvwp off.
				if (fcvwp == true)
				{
					xwziy(true);
					xwzas(ElvaRo.RenderingDefinitions.ColorRD.Black, 1.0f, 0);

					// Try -> Test for the DirectX9Ex bug on some Intel HD graphics (4). Cleared back buffer GPU memory contains random data
					try
					{
						xwzcw(new ElvaRo.RenderingDefinitions.RectangleRD(0, 0, 1, 1), ElvaRo.RenderingDefinitions.ColorRD.Black);
					}
					catch (SharpDX.SharpDXException ex)
					{
						fcvwp = false;
					}
					catch (System.Exception ex)
					{
						;
					}

					xwzdu(true, false);
				}

				bSuccess = true;

			}
			catch (System.Exception ex)
			{
				if (sdxDirectDevice != null)
				{
					sdxDirectDevice.Dispose();
				}
				if (sdxDevice != null)
				{
					sdxDevice.Dispose();
				}


				xwyxi();

			}

			try
			{
				System.Threading.Monitor.Enter(fcvvw);
				fcvzj = false;
			}
			finally
			{
				System.Threading.Monitor.Exit(fcvvw);
			}

			return bSuccess;
		}

		#endregion


		#region PUBLIC MEMBER FUNCTIONS


		/// <summary> 
		/// Binds the depth buffer surface for writing. 
		/// </summary> 
		public override void xwzds()
		{
			if (fcvze != null)
			{
				// Depth surface is created lazily at the current back-buffer size and reused until
				// disposed; it is not recreated when the back buffer changes size.
				if (fcvyz == null || fcvyz.IsDisposed)
				{
					fcvyz = SDX9::Surface.CreateDepthStencil(fcvze, m_iBackBufferW, m_iBackBufferH, SDX9::Format.D24S8, SDX9::MultisampleType.None, 0, false);
				}

				fcvze.DepthStencilSurface = fcvyz;
			}

		}

		/// <summary> 
		/// Releases the depth buffer surface. 
		/// </summary> 
		public override void xwzci()
		{
			if (fcvze != null)
			{
				fcvze.DepthStencilSurface = null;
			}
		}


		/// <summary>
		/// Returns device feature capabilities.
		/// </summary>
		/// <returns></returns>
		public override gtath xwzeh()
		{
			gtath sdxFeatures = new gtath();

			if (fcvyt != null)
			{
				sdxFeatures.ekipg = true; // success

				sdxFeatures.ekipp = m_iVendorId;
				sdxFeatures.ekipo = fcvwm;
				sdxFeatures.ekiph = fcvyu;
				sdxFeatures.ekipi = fcvwp;
				sdxFeatures.ekipj = fcvww;
				// AA is reported only when enabled and xwyxk found a supported level (fcvxd > 0).
				sdxFeatures.ekipk = fcvyv && fcvxd > 0;
				sdxFeatures.ekipl = fcvyr;
				sdxFeatures.ekipm = fcwaa == ilmom.rdwsh;
				sdxFeatures.ekipn = fcwab;
				sdxFeatures.ekipq = fcvxw;
				sdxFeatures.ekipr = fcvxx;
				sdxFeatures.ekips = fcvxy;

				sdxFeatures.ekipt = DXFeatureLevel.DX_9_1; //Hardcoded 9_1 for DX9 as all shaders are 9_1.

				sdxFeatures.ekipu = false;
				sdxFeatures.ekipv = mdgvo;
				try
				{
					for (int i = 0; i < fcvyt.Adapters.Count; i++)
					{
						// Each description is prefixed with a comma, so the list starts with a
						// comma when the field is empty.
						sdxFeatures.ekipx += "," + fcvyt.Adapters[i].Details.Description;
					}
				}
				catch
				{
					sdxFeatures.ekipx += ", Unknown Adapters!";
				}


			}

			return sdxFeatures;
		}


		/// <summary>
		/// Returns the device.
		/// </summary>
		/// <returns></returns>
		public override object xwzec() { return fcvze; }

		/// <summary>
		/// Sets current effect
		/// </summary>
		/// <param name="effect"></param>
		public override void xwzbx(object effect)
		{
			fcvxz = (Effect)effect;
			fcvwl = false;
		}

		/// <summary>
		/// Is currently selected effect valid?
		/// </summary>
		/// <returns></returns>
		public virtual bool xwzkp() { return fcvxz != null && (!fcvxz.IsDisposed); }

		/// <summary>
		/// Gets an effect.
		/// </summary>
		/// <param name="flags"></param>
		/// <returns></returns>
		public override object xwzfj(EffectFlags flags, params int[] parameters)
		{

			SDX9::Macro[] aDefines = null;

			if (fcvyr == false)
			{
				return null;
			}

			if ((flags & EffectFlags.BasicEffect) == EffectFlags.BasicEffect)
			{
				bool bNeedsRecompile = false;
				if (fcvxe == null)
				{
					bNeedsRecompile = true;
				}
				else if (fcvxe != null && fcvxe.IsDisposed == true)
				{
					bNeedsRecompile = true;
				}
				else if (xwyxx(fcvxf, parameters) == false) //Array params changed
				{
					fcvxe.Dispose();
					fcvxe = null;

					bNeedsRecompile = true;
				}



				if (bNeedsRecompile == true) //some params have not been initialized yet on the first call. Because of this we always rebuild shaders on furst loop.
				{
					aDefines = xwyxy(parameters); //Get defines as C# object


					//Compile as HW shader
					bool bHWShader = xwyxx(fcvzp, parameters);


					if (fcvxe != null)
					{
						fcvxe.Dispose();
					}

					fcvxe = xwyxw("BasicEffect", out fcvya, aDefines, out fcvxg, bHWShader, "Unable to compile basic effect.");

					fcvxf = parameters;
					if (bHWShader == true)
					{
						fcvxf = fcvzp;
					}
				}

				if (fcvxe != null)
				{
					fcvxe.Tag = "BasicEffect";
				}

				return fcvxe;


			}
			else if ((flags & EffectFlags.BasicEffectPhong) == EffectFlags.BasicEffectPhong)
			{
				bool bNeedsRecompile = false;
				if (fcvxj == null)
				{
					bNeedsRecompile = true;
				}
				else if (fcvxj != null && fcvxj.IsDisposed == true)
				{
					bNeedsRecompile = true;
				}
				else if (xwyxx(fcvxl, parameters) == false) //Array params changed
				{
					fcvxj.Dispose();
					fcvxj = null;

					bNeedsRecompile = true;
				}

				if (bNeedsRecompile == true) //some params have not been initialized yet on the first call. Because of this we always rebuild shaders on furst loop.
				{
					aDefines = xwyxy(parameters); //Get defines as C# object


					//Compile as HW shader
					bool bHWShader = xwyxx(fcvzq, parameters);


					if (fcvxj != null)
					{
						fcvxj.Dispose();
					}

					fcvxj = xwyxw("BasicEffectPhong", out fcvya, aDefines, out fcvxk, bHWShader, "Unable to compile phong effect.");

					fcvxl = parameters;
					if (bHWShader == true)
					{
						fcvxl = fcvzq;
					}
				}

				if (fcvxj != null)
				{
					fcvxj.Tag = "BasicEffectPhong";
				}

				return fcvxj;
			}
			else if ((flags & EffectFlags.BlurEffect) == EffectFlags.BlurEffect)
			{
				bool bNeedsRecompile = false;
				if (fcvxh == null)
				{
					bNeedsRecompile = true;
				}
				else if (fcvxh != null && fcvxh.IsDisposed == true)
				{
					bNeedsRecompile = true;
				}

				if (bNeedsRecompile == true) //some params have not been initialized yet on the first call. Because of this we always rebuild shaders on furst loop.
				{
					if (fcvxh != null)
					{
						fcvxh.Dispose();
					}

					// aDefines is still null here, so the blur effect compiles without defines and
					// always as a hardware shader.
					fcvxh = xwyxw("BlurEffect", out fcvya, aDefines, out fcvxi, true, "Unable to compile blur effect.");
				}

				if (fcvxh != null)
				{
					fcvxh.Tag = "BlurEffect";
				}

				return fcvxh;
			}
			else if ((flags & EffectFlags.IntensityEffect2D) == EffectFlags.IntensityEffect2D)
			{
				// parameters[0] must exist; an empty array throws here.
				int nIntensityPointCount = parameters[0];

				bool bNeedsRecompile = false;
				if (fcvxm == null)
				{
					bNeedsRecompile = true;
				}
				else if (fcvxm != null && fcvxm.IsDisposed == true)
				{
					bNeedsRecompile = true;
				}
				else if (fcvxo < nIntensityPointCount) //If maximum count is lower.
				{
					fcvxm.Dispose();
					fcvxm = null;
					bNeedsRecompile = true;
				}


				if (bNeedsRecompile == true)
				{
					aDefines = new SDX9::Macro[2];
					aDefines[0].Name = "INTENSITY_COUNT";
					aDefines[0].Definition = nIntensityPointCount.ToString();

					aDefines[1].Name = "DISTANCE_COUNT";
					// DISTANCE_COUNT is built as "float(" plus 14 plus the count, for example
					// "float(24" for 10 points; the closing parenthesis is not added here.
					aDefines[1].Definition = "float(" + (14 + nIntensityPointCount).ToString();


					//Compile as HW shader
					bool bHWShader = (fcvzr >= nIntensityPointCount);

					if (fcvxm != null)
					{
						fcvxm.Dispose();
					}
					fcvxm = xwyxw("IntensityEffect2D", out fcvya, aDefines, out fcvxn, bHWShader, "Unable to compile intensity effect.");

					fcvxo = nIntensityPointCount;
					if (bHWShader == true)
					{
						fcvxo = fcvzr;
					}
				}

				if (fcvxm != null)
				{
					fcvxm.Tag = "IntensityEffect2D";
				}
				return fcvxm;
			}
			else if ((flags & EffectFlags.PersistentIntensityEffect) == EffectFlags.PersistentIntensityEffect)
			{
				int nIntensityPointCount = parameters[0];

				bool bNeedsRecompile = false;
				if (fcvxp == null)
				{
					bNeedsRecompile = true;
				}
				else if (fcvxp != null && fcvxp.IsDisposed == true)
				{
					bNeedsRecompile = true;
				}
				else if (fcvxr < nIntensityPointCount) //If maximum count is lower.
				{
					fcvxp.Dispose();
					fcvxp = null;

					bNeedsRecompile = true;
				}


				if (bNeedsRecompile == true)
				{
					aDefines = new SDX9::Macro[2];
					aDefines[0].Name = "INTENSITY_COUNT";
					aDefines[0].Definition = nIntensityPointCount.ToString();

					aDefines[1].Name = "DISTANCE_COUNT";
					// Same scheme as the 2D intensity effect, with an offset of 7: 10 points give
					// "float(17".
					aDefines[1].Definition = "float(" + (7 + nIntensityPointCount).ToString();



					//Compile as HW shader
					bool bHWShader = (fcvzs >= nIntensityPointCount);

					if (fcvxp != null)
					{
						fcvxp.Dispose();
					}
					fcvxp = xwyxw("PersistentIntensityEffect", out fcvya, aDefines, out fcvxq, bHWShader, "Unable to compile persistent intensity effect.");

					fcvxr = nIntensityPointCount;

					if (bHWShader == true)
					{
						fcvxr = fcvzs;
					}
				}

				if (fcvxp != null)
				{
					fcvxp.Tag = "PersistentIntensityEffect";
				}
				return fcvxp;
			}
			else if ((flags & EffectFlags.MultiColorLineEffect) == EffectFlags.MultiColorLineEffect)
			{
				int nPointCount = parameters[0];

				bool bNeedsRecompile = false;
				if (fcvxs == null)
				{
					bNeedsRecompile = true;
				}
				else if (fcvxs != null && fcvxs.IsDisposed == true)
				{
					bNeedsRecompile = true;
				}
				else if (fcvxu < nPointCount) //If maximum count is lower.
				{
					fcvxs.Dispose();
					fcvxs = null;

					bNeedsRecompile = true;
				}



				if (bNeedsRecompile == true)
				{
					aDefines = new SDX9::Macro[2];
					aDefines[0].Name = "SEGMENT_RANGE";
					aDefines[0].Definition = nPointCount.ToString();

					aDefines[1].Name = "DISTANCE_COUNT";
					// Offset 26 here: 10 points give "float(36".
					aDefines[1].Definition = "float(" + (26 + nPointCount).ToString();


					//Compile as HW shader
					bool bHWShader = (fcvzt >= nPointCount);

					if (fcvxs != null)
					{
						fcvxs.Dispose();
					}
					fcvxs = xwyxw("MultiColorLine", out fcvya, aDefines, out fcvxt, bHWShader, "Unable to compile multicolor effect.");

					fcvxu = nPointCount;
					if (bHWShader == true)
					{
						fcvxu = fcvzt;
					}
				}

				if (fcvxs != null)
				{
					fcvxs.Tag = "MultiColorLine";
				}

				return fcvxs;
			}

			return null;

		}

		/// <summary>
		/// Begins the current effect.
		/// </summary>
		public override void xwzbq()
		{
			if (fcvxz != null)
			{
				fcvxz.Begin();

				// Snapshot of the sampler-state cache taken when the effect begins; xwzbt compares
				// against it.
				fcvwd = new Dictionary<int, int>(fcvwc);
			}
		}

		/// <summary>
		/// Ends the current effect.
		/// </summary>
		public override void xwzbt()
		{
			if (fcvxz != null)
			{
				fcvxz.End();

				if (fcvwd != null)
				{
					// Keys encode the sampler index times fcvwe plus the state. Entries added
					// while the effect ran are reset to Wrap when xwyuu accepts the state, and the
					// cache is then restored to the snapshot.
					foreach (KeyValuePair<int, int> kvp in fcvwc)
					{
						SDX9::SamplerState ssState = (SDX9::SamplerState)(kvp.Key % fcvwe);

						if (xwyuu(ssState))
						{
							if (fcvwd.ContainsKey(kvp.Key) == false)
							{
								fcvze.SetSamplerState(kvp.Key / fcvwe, ssState, SDX9::TextureAddress.Wrap);
							}
						}
					}

					fcvwc.Clear();

					foreach (KeyValuePair<int, int> kvp in fcvwd)
					{
						fcvwc.Add(kvp.Key, kvp.Value);
					}


					fcvwd = null;

					xwyuy();


				}
			}
		}

		/// <summary>
		/// Begins a specific pass.
		/// </summary>
		/// <param name="pass"></param>
		public override void xwzbr(int pass)
		{
			if (fcvxz != null)
			{
				fcvxz.BeginPass(pass);
				xwyuy();
			}
		}

		/// <summary>
		/// Ends the same pass started by BeginEffectPass.
		/// </summary>
		public override void xwzbu()
		{
			if (fcvxz != null)
			{
				fcvxz.EndPass();
			}
		}

		/// <summary>
		/// Sets selected technique.
		/// </summary>
		/// <param name="technique"></param>
		public override void xwzbw(string technique)
		{
			if (fcvxz != null)
			{
				EffectHandle ehTechnique = fcvxz.GetTechnique(technique);
				fcvxz.Technique = ehTechnique;
			}
		}


		/// <summary>
		/// Sets value to effect.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="value"></param>
		public override void xwzcf(string name, Matrix value)
		{
			if (fcvxz != null)
			{
				fcvxz.SetValue(name, value);
			}

			//This is shader portability thing for computing lighting.
			if (name == "matViewSHARED")
			{
				fcvvr = value;
			}
			else if (name == "matWorldSHARED")
			{
				fcvwg = value;
			}

		}
		/// <summary>
		/// Sets value to effect.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="value"></param>
		public override void xwzcf(string name, SharpDXcoreloc.Vector3 value)
		{
			if (fcvxz != null)
			{
				fcvxz.SetValue(name, value);
			}
		}


		/// <summary>
		/// Sets value to effect.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="value"></param>
		public override void xwzcf(string name, float value)
		{
			if (fcvxz != null)
			{
				fcvxz.SetValue(name, value);
			}

		}

		/// <summary>
		/// Sets value to effect.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="value"></param>
		public override void xwzcf(string name, bool value)
		{
			// "bUseFogShared" is not sent to the effect. It switches the fog flags to the values
			// last stored through the int overload, or to 0.
			if (name == "bUseFogShared")
			{
				if (value == true)
				{
					xwzcf("bFF_UseFog", fcwag);
					xwzcf("bFF_UseFogHeight", fcwah);
				}
				else
				{
					xwzcf("bFF_UseFog", 0);
					xwzcf("bFF_UseFogHeight", 0);
				}

				return;
			}

			if (fcvxz != null)
			{
				fcvxz.SetValue(name, value);
			}

		}
		/// <summary>
		/// Sets value to effect.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="value"></param>
		public override void xwzcf(string name, int value)
		{
			if (name == "bFF_UseFogShared")
			{
				fcwag = value;
			}
			else if (name == "bFF_UseFogHeightShared")
			{
				fcwah = value;
			}

			if (fcvxz != null)
			{
				fcvxz.SetValue(name, value);
			}

		}
		/// <summary>
		/// Sets value to effect.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="value"></param>
		public override void xwzcf(string name, SharpDX.Color4 value)
		{
			if (fcvxz != null)
			{
				fcvxz.SetValue(name, value);
			}
		}

		/// <summary>
		/// Sets value to effect.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="value"></param>
		public override void xwzcf<T>(string name, T value)
		{
			if (fcvxz != null)
			{
				fcvxz.SetValue<T>(name, value);
			}
		}

		/// <summary>
		/// Sets texture to effect.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="textureIndex"></param>
		public override void xwzby(string name, int textureIndex)
		{
			if (fcvxz != null)
			{
				// Negative index unbinds the texture.
				if (textureIndex < 0)
				{
					fcvxz.SetTexture(name, null);
				}
				else
				{
					fcvxz.SetTexture(name, (fcvvv.dujux(textureIndex) as gtapa).krveq);
				}

			}
		}

		/// <summary>
		/// Sets DirectX texture to effect.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="texture"></param>
		private void xwyva(string name, SDX9::Texture texture)
		{
			if (fcvxz != null)
			{
				fcvxz.SetTexture(name, texture);
			}
		}

		/// <summary>
		/// Sets all picked changes to the effect, Commit them.
		/// </summary>
		public override void xwzbs()
		{
			if (fcvxz != null)
			{
				fcvxz.CommitChanges();
			}

		}

		#endregion


	}//class GTAOS
}//ns

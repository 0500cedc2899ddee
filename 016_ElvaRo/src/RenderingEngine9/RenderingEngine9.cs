/*
 * Creates and runs a Direct3D 9 device for a chart renderer whose parent is either a WinForms user
 * control or a WPF content control, and for WPF shows its frames through a D3DImage.
 * CreateGraphicsDeviceCommon reads adapter capabilities and applies per-vendor adjustments. It
 * then builds present parameters, creates the device (retrying once without multisampling), swaps
 * it in for the previous device and runs a trial draw. Its WPF-only steps sit in three helpers.
 * Each WPF frame runs between BeginRenderWPF, which rebuilds or resets the device after a size or
 * front-buffer change and leaves the D3DImage locked, and EndRenderWPF, which attaches the
 * surface, marks it dirty and unlocks. The other members report device details and hold the
 * current effect.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Forms;
using SharpDX;
using SharpDX.Direct3D9;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.BindableCharting;
using ElvaRo.RenderingEngine;
using RenderState = SharpDX.Direct3D9.RenderState;
using DeviceType = SharpDX.Direct3D9.DeviceType;

namespace ElvaRo.RenderingEngine9 {
	internal partial class RenderingEngine9 : RenderingEngineBase {
		/// <summary>
		/// Returns true only when a new device was created and stored in m_dxDevice, m_pp and
		/// m_D3D. It returns false when a creation is already running, when there is no usable
		/// parent, on the remote-hardware check, on a capability query failure, for a blacklisted
		/// GPU, or when both device attempts fail. Any other exception is caught below, and the
		/// local objects are disposed before false is returned.
		/// </summary>
		bool CreateGraphicsDeviceCommon(object parentControl, RenderingDefinitions.EngineInitSettings initSettings, bool cloneEffects = false) {
			m_parentControlWinForms = parentControl as System.Windows.Forms.UserControl;
			// A WinForms parent renders into its own window handle; a WPF parent's steps name WPF
			// types, which Mono (no PresentationCore) cannot load, so they stand in a method of their own.
			if(m_parentControlWinForms != null) {
				m_parentHandle = m_parentControlWinForms.Handle;
			}
			else {
				SetParentControlWPF(parentControl);
			}
			m_bForceRecreateDeviceOnResize = initSettings.forceDeviceCreateOnResize;
			m_bVSync = initSettings.waitForVSync;
			m_uiAntiAliasFactor = initSettings.antiAliasFactor;
			m_deviceTypeRE = initSettings.deviceType;
			m_bDesignMode = initSettings.designMode;
			// The cast converts by underlying value, so this relies on the two device-type enums
			// having matching numeric values.
			m_rendererDeviceType = (RenderingDefinitions.RendererDeviceType)m_deviceTypeRE;
			m_bIsWPFControl = initSettings.wpfControl;
			// m_bCreating guards against re-entrant or concurrent creation; a second caller gets
			// false instead of waiting. Every return path after this point clears the flag.
			lock(m_lockCreate) {
				if(m_bCreating) {
					return false;
				}
				m_bCreating = true;
			}
			// Without a WPF or WinForms parent there is nothing to render to; the creating flag
			// was taken, so it is released first.
			if(m_parentControlWPF == null && m_parentControlWinForms == null) {
				lock(m_lockCreate) {
					m_bCreating = false;
				}
				return false;
			}

			bool bRet = false;

			if(!m_bDirectXDLLsInitialized) {
				// The result is stored, so a failed DirectX initialization is tried again on the
				// next call, while a successful one is not repeated.
				m_bDirectXDLLsInitialized = DirectXInit.InitDirectX(out m_strDxPath, DirectXInit.DxVersion.Version9);
			}

			// Every renderer device type other than Hardware maps to the Reference rasterizer.
			m_deviceType = m_rendererDeviceType == RenderingDefinitions.RendererDeviceType.Hardware ? DeviceType.Hardware : DeviceType.Reference;

			System.Version osVer = System.Environment.OSVersion.Version;
			bool isTerminalService = System.Windows.Forms.SystemInformation.TerminalServerSession;

			Device dxDevice = null;
			Direct3D d3d = null;
			try {
				FreeResources();
				d3d = CreateDirect3D(m_bIsWPFControl, this);
				m_bIsAntiAliasSupported = true;

				PresentParameters pp = new PresentParameters();
				pp.Windowed = true;

				// Validate anti-aliasing factor..
				if(!m_bIsAntiAliasSupported) {
					m_uiAntiAliasFactor = 0;
				}
				// The factor is reduced to one the adapter supports and written back into
				// initSettings as well. The level count it yields is read later by
				// GetRenderDeviceInfo.
				m_uiAntiAliasFactor = initSettings.antiAliasFactor = this.GetCompatibleAntiAliasFactor(d3d,  m_uiAntiAliasFactor, out m_iAntiAliasLevelCount);
				pp.MultiSampleType = AntiAliasFactorToMultiSampleType(m_uiAntiAliasFactor);
				pp.MultiSampleQuality = 0;
				// Set presentation interval..
				if(m_bVSync) {
					pp.PresentationInterval = PresentInterval.One;
				}
				else {
					pp.PresentationInterval = PresentInterval.Immediate;
				}

				pp.PresentFlags = 0;
				// A zero width and height let Direct3D size the back buffer from the window. The
				// real size is read back from the device viewport after creation.
				pp.BackBufferHeight = 0;
				pp.BackBufferWidth = 0;
				pp.BackBufferFormat = Format.A8R8G8B8;
				pp.EnableAutoDepthStencil = true;
				pp.AutoDepthStencilFormat = Format.D24S8;
				pp.PresentFlags |= PresentFlags.DiscardDepthStencil;
				pp.SwapEffect = SwapEffect.Discard;
				m_bHardwareVertexProcessing = false;
				m_bIsPureDevice = false;
				m_bShaderModel3Supported = false;
				m_bReusingAATextureAsRenderTargetSupported = true;

				CreateFlags createFlags = 0;
				// FpuPreserve stops Direct3D from lowering the FPU precision. The precision read
				// below is compared again once the device exists.
				createFlags |= CreateFlags.FpuPreserve;

				// Check floating point precision FPU..
				m_bFpuPrecisionPreserved = true;
				int iFpuPrecision = FPUControl.GetFPUPrecision();

				if(d3d.AdapterCount <= 0) {
					// Having no adapters is only reported and recorded; creation carries on with
					// adapter ordinal 0.
					EmitEngineMessage(MessageSeverity.Warning,
						EngineMessageType.IntializingEngineWithoutAdapters,
						"Initializing RenderingEngine9 without any adapters reported by the system.",
						"Initializing RenderingEngine9 without any adapters reported by the system. This might lead to strange situations.",
						this, this, DateTime.Now);

					m_InitException.Add(new EngineException(EngineMessageType.IntializingEngineWithoutAdapters, "Initializing RenderingEngine9 without any adapters reported by the system. This might lead to strange situations.", DateTime.Now, null));
				}

				int iAdapterOrdinal = 0;
				// Verify environment..
				try {
					// With several adapters, the adapter whose monitor shows the parent window is
					// chosen. If there is no match or the lookup throws, ordinal 0 is kept.
					if(d3d.AdapterCount > 1) {
						IntPtr hMonitor = MonitorFromWindow(m_parentHandle, 2);
						for(int i = 0; i < d3d.AdapterCount; i++) {
							if(hMonitor == d3d.Adapters[i].Monitor) {
								iAdapterOrdinal = i;
								break;
							}
						}
					}
				}
				catch(Exception) {
					// Do nothing.
				}

				// Check hardware renderer capabilities
                if(m_deviceType == DeviceType.Hardware && 
                    IsHardwareRenderingSupported(m_parentHandle, initSettings.wpfControl, d3d) == false && 
                    m_iRemoteDeskTopVendorId == m_iVendorId) {
                        // The two vendor ids are assigned further down in this method, so this
                        // test compares values held from before this call.
                        m_InitException.Add(new EngineException(EngineMessageType.RenderDeviceCreateFailed,
                            "Hardware device not supported and remote environment detected",
                             DateTime.Now, null));
					// d3d is not yet stored in m_D3D, so each early return disposes it here and
					// releases the creating flag.
					d3d.Dispose();
                    lock(m_lockCreate) { m_bCreating = false; }
                    return false;
				}

				Capabilities caps = new Capabilities();
				try {
					caps = d3d.GetDeviceCaps(iAdapterOrdinal, m_deviceType);
				}
				catch(Exception) {
					m_InitException.Add(new EngineException(EngineMessageType.RenderDeviceCreateFailed,"Failed to determine device capabilities", DateTime.Now, null)); 
					d3d.Dispose();
					lock(m_lockCreate) { m_bCreating = false; }
					return false;
				}

				// These capability flags are only ever set to true here; nothing in this method
				// sets them back to false.
				if((caps.TextureCaps & TextureCaps.NonPow2Conditional) != 0) {
					m_bRequirePowerOf2TextureSize = true;
				}
				if((caps.PrimitiveMiscCaps & PrimitiveMiscCaps.SeparateAlphaBlend) != 0) {
					m_bSeparateAlphaBlendSupported = true;
				}
				m_iMaxTextureWidth = caps.MaxTextureWidth;
				m_iMaxTextureHeight = caps.MaxTextureHeight;
				// Fast vertices count as supported only when the DoNotStripElements bit is clear.
				m_bFastVerticesSupported = (caps.FVFCaps & VertexFormatCaps.DoNotStripElements) == 0;

				// Set vendor id, device description and depth stencil formats.
				if(m_deviceType == DeviceType.Hardware) {
					if(d3d.AdapterCount > 0) {
						AdapterInformation a = d3d.Adapters[iAdapterOrdinal];
						m_strAdapterDescription = a.Details.Description;
						m_iVendorId = a.Details.VendorId;

						// A blacklisted GPU ends creation with false, without any device being
						// made.
						if(this.CheckGpuBlacklisted(a.Details.VendorId, a.Details.DeviceId, a.Details.Description)) {
							d3d.Dispose();
							lock(m_lockCreate) { m_bCreating = false; }
							return false;
						}
					}

					#region Graphics processor specific settings.
					// ** Parallels Desktop 3.0 **
					if(m_iVendorId == 0x1AB8) {
						// Parallels Desktop only supports certain back buffer surface formats.
						pp.BackBufferFormat = Format.X8R8G8B8;
						if(m_bIsWPFControl) {
							EmitEngineMessage(MessageSeverity.Warning, EngineMessageType.RequirementsNotMet,
								"Parallels Desktop limitation", "chart can't be rendered with transparent background", this, this, DateTime.Now);
						}
					}
					// ** Intel (TM) Extreme Graphics 2 **
					// ** Intel (i945GM) **
					if(0x8086 == m_iVendorId || 0x8087 == m_iVendorId) {
						// For these vendor ids, fast vertices, reuse of the AA texture and
						// anti-aliasing are turned off, the line-separation fix is turned on, and
						// texture wrapping for tiles is disabled.
						m_bFastVerticesSupported = false;
						m_bReusingAATextureAsRenderTargetSupported = false;
						m_bIsAntiAliasSupported = false;

						m_bUseIntelFixToSeparateLines = true;
						// Anti-aliasing is re-enabled only for "HD" adapters on a newer OS. OS 5.1
						// blocks it (Major 5, Minor 1), while 5.2 and 6.1 pass.
						if(m_strAdapterDescription.Length >= 4 && m_strAdapterDescription.IndexOf("HD") >= 0) {
							bool bAllowAntiAlias = true;
							// Vista or newer might support anti-alias??
							if(osVer.Major <= 5 && osVer.Minor <= 1) {
								bAllowAntiAlias = false;
							}
							if(bAllowAntiAlias) {
								// Disable anti-alias on HD Graphics below 2000, i.e. HD Graphics 1500 (used for ie /UI FX on Windows 8)
								string strModel = m_strAdapterDescription.Substring(m_strAdapterDescription.Length - 4, 4);
								try {
									// The model is read from the last four characters of the
									// description. A description ending in "4000" gives 4000 and
									// enables anti-aliasing, one ending in "1500" leaves it off,
									// and a non-numeric ending makes int.Parse throw, which is
									// recorded.
									int iModel = int.Parse(strModel);
									if(iModel >= 2000) {
										m_bIsAntiAliasSupported = true;
									}
								}
								catch(Exception ex) {
									m_InitException.Add(new EngineException(EngineMessageType.RenderDeviceCreateFailed, "Problem at parsing adapter model", DateTime.Now, ex));
								}
							}
						}

						m_bSupportTextureWrappingWhenTiled = false;
					}
					// ** ATI Radeon **
					if(m_iVendorId == 0x1002) {
						// This is a separate if, not part of the chain above, so the else-if
						// branches below are alternatives to this vendor only.
						m_bSupportTextureWrappingWhenTiled = false;
						if(m_strAdapterDescription.Contains("Radeon X")) {
							m_bUseIntelFixToSeparateLines = true;
						}
					}
					// ** NVIDIA **
					else if(m_iVendorId == 0x10DE) {
						// This vendor cannot reuse the AA texture as a render target, and its
						// stencil tests on render-target textures need a depth-stencil surface.
						m_bReusingAATextureAsRenderTargetSupported = false;

						m_bStencilTestOnRenderTargetTextureNeedsDepthStencilSurface = true;
					}
					// ** Microsoft Hyper-V **
					// ** Microsoft Hyper-V (Enhanced) **
					else if(m_iVendorId == 0x1414) {
						// Microsoft Windows Vista virutal adapter.
						if(m_strAdapterDescription.Length >= 4 && m_strAdapterDescription.IndexOf("RemoteFX") >= 0) {
							// Remote desktop environment.
							m_bStencilTestOnRenderTargetTextureNeedsDepthStencilSurface = false;
						}
						else {
							// Outside a RemoteFX adapter, this vendor also needs a depth-stencil
							// surface for stencil tests on render-target textures.
							m_bStencilTestOnRenderTargetTextureNeedsDepthStencilSurface = true;
						}
					}
					// ** VMware **
					else if(m_iVendorId == 0x15AD) {
						m_bSupportTextureWrappingWhenTiled = false;
					}
					#endregion
				}
				else {
					// The reference device reports vendor id 0.
					m_strAdapterDescription = "Software rasterizer";
					m_iVendorId = 0;
				}

				if(m_bIsWPFControl) {
					if(isTerminalService) {
						// EndRenderWPF compares the two vendor ids. A WPF control in a terminal
						// session sets them equal, and so does the reference device outside one (0
						// == 0); both cases make EndRenderWPF copy frames into an Image.
						m_iRemoteDeskTopVendorId = m_iVendorId;
					}
					else {
						m_iRemoteDeskTopVendorId = 0;
					}
				}
				// Shader models.
				m_bShaderModel3Supported = caps.VertexShaderVersion.Major >= 3 && caps.PixelShaderVersion.Major >= 3;

				if(m_deviceType == DeviceType.Hardware) {
					// The hardware device is created multithreaded.
					createFlags |= CreateFlags.Multithreaded;
				}

				m_iMaxVertexBufferPrimitiveCount = caps.MaxPrimitiveCount;
				m_iIndexBufferMaxSize = caps.MaxVertexIndex;

				// Determine index buffer format
				if(m_iIndexBufferMaxSize < 66000) {
					// MaxVertexIndex picks the index width. A value of 65535 gives 16-bit indices,
					// and 1048575 gives 32-bit ones.
					m_indexBufferFormat = IndexBufferFormat.Format16;
				}
				else {
					m_indexBufferFormat = IndexBufferFormat.Format32;
				}

				// Determine video processing.
				if(m_deviceType == DeviceType.Hardware && (caps.DeviceCaps & DeviceCaps.HWTransformAndLight) != 0) {
					// Hardware vertex processing, and the pure device when it is also reported,
					// are used only on a hardware device with transform-and-light support.
					createFlags |= CreateFlags.HardwareVertexProcessing;
					m_bHardwareVertexProcessing = true;
					if((caps.DeviceCaps & DeviceCaps.PureDevice) != 0) {
						createFlags |= CreateFlags.PureDevice;
						m_bIsPureDevice = true;
					}
				}
				else {
					createFlags |= CreateFlags.SoftwareVertexProcessing;
				}

				if(m_deviceType == DeviceType.Reference) {
					// The reference device never uses fast vertices.
					m_bFastVerticesSupported = false;
				}

				int iWidth = 0;
				int iHeight = 0;
				if(m_parentControlWPF != null) {
					// The WPF size is scaled by the DPI factor and kept at 60 pixels or more. For
					// example, 300×40 at 1.25 gives 375×60, because 50 is raised to 60. These
					// sizes are used only for the WPF helper window.
					iWidth = (int)Math.Max(m_parentControlWPF.RenderSize.Width * m_sizeDpiFactor.Width, 60);
					iHeight = (int)Math.Max(m_parentControlWPF.RenderSize.Height * m_sizeDpiFactor.Height, 60);
				}
				// Create and set parent HWND.
				if(m_bIsWPFControl) {
					// A WPF control renders through its own helper window, whose handle
					// CreateWindowWPF stores in m_iPtrWnd. A WinForms control renders straight
					// into its own handle.
					CreateWindowWPF(iWidth, iHeight);
				}
				else {
					m_iPtrWnd = m_parentHandle;
				}
				try {
					if(m_bIsWPFControl) {
						if(m_bDirect3DIsEx) {
							// DeviceEx is created when the Direct3D object is the Ex variant.
							dxDevice = new DeviceEx(d3d as Direct3DEx, iAdapterOrdinal, m_deviceType, m_iPtrWnd, createFlags, pp);
						}
						else {
							dxDevice = new Device(d3d, iAdapterOrdinal, m_deviceType, m_iPtrWnd, createFlags, pp);
						}
					}
					else {
						dxDevice = new Device(d3d, iAdapterOrdinal, m_deviceType, m_iPtrWnd, createFlags, pp);
					}
				}
				catch(Exception) {
					// The retry drops multisampling and anti-aliasing and uses
					// HardwareVertexProcessing as its only create flag. Only a SharpDXException
					// ends in false here; other exceptions reach the outer catch.
					pp.MultiSampleType = MultisampleType.None;
					m_bIsAntiAliasSupported = false;
					m_uiAntiAliasFactor = 0;
					try {
						if(m_bIsWPFControl) {
							if(m_bDirect3DIsEx) {
								dxDevice = new DeviceEx(d3d as Direct3DEx, iAdapterOrdinal, m_deviceType, m_iPtrWnd, CreateFlags.HardwareVertexProcessing, pp);
							}
							else {
								dxDevice = new Device(d3d, iAdapterOrdinal, m_deviceType, m_iPtrWnd, CreateFlags.HardwareVertexProcessing, pp);
							}
						}
						else {
							dxDevice = new Device(d3d, iAdapterOrdinal, m_deviceType, m_iPtrWnd, CreateFlags.HardwareVertexProcessing, pp);
						}
					}
					catch(SharpDXException) {
						m_InitException.Add(new EngineException(EngineMessageType.RenderDeviceCreateFailed,"Failed to create Hardware device DX9", DateTime.Now, null)); 
						d3d.Dispose();
						lock(m_lockCreate) { m_bCreating = false; }
						return false;
					}
				}

				// Update back buffer size.
				pp.BackBufferWidth = dxDevice.Viewport.Width;
				pp.BackBufferHeight = dxDevice.Viewport.Height;
				// A back buffer that does not match the WinForms client size only raises a
				// warning.
				if (m_parentControlWinForms != null) {
					if (pp.BackBufferWidth != m_parentControlWinForms.ClientSize.Width ||
						pp.BackBufferHeight != m_parentControlWinForms.ClientSize.Height) {
						EmitEngineMessage(MessageSeverity.Warning, EngineMessageType.RenderDeviceSurfaceHasWrongSize,
							"Invalid surface size", "The surface size does not match the parent control's client size.",
							this, this, DateTime.Now);
					}
				}
				// BeginRenderWPF compares these sizes against m_pp to decide whether the device
				// must be rebuilt.
				m_iBackBufferW = pp.BackBufferWidth;
				m_iBackBufferH = pp.BackBufferHeight;

				// Destroy current environment.
				if(m_dxDevice != null)
				{
					// The previous device and Direct3D object are released only once their
					// replacements exist. DestroyObjects runs before the new device is stored, and
					// RecreateObjects runs after it.
					m_dxDevice.Dispose();
				}
				if(m_D3D != null)
				{
					m_D3D.Dispose();
				}
				DestroyObjects();

				// Assign new environment.
				m_dxDevice = dxDevice;
				m_pp = pp;
				m_D3D = d3d;

				// Update anti-alias setting
				m_bIsAntiAliasSupported = m_uiAntiAliasFactor != 0;

				// Set floating point precision.
				if(FPUControl.GetFPUPrecision() < iFpuPrecision) {
					// If device creation lowered the FPU precision, the change is recorded in
					// m_bFpuPrecisionPreserved and the precision is restored to a 53-bit mantissa.
					m_bFpuPrecisionPreserved = false;
					FPUControl.SetFPUPrecision(FPUControl.FPUPrecision.Mantissa53);
				}

				// These base states are set before UpdateRenderStates and RecreateObjects run.
				m_dxDevice.SetRenderState(RenderState.FillMode, FillMode.Solid);
				m_dxDevice.SetRenderState(RenderState.CullMode, SharpDX.Direct3D9.Cull.Counterclockwise);

				// Update render states.
				this.UpdateRenderStates();
				this.RecreateObjects();
				if(m_bFastVerticesSupported) {
					// Try to draw to surface - no real need to ensure this is working since if it does not test drawing
					// will fail i.e. in RenderingEngineBase.DrawString.
					this.StartDrawingFrame(true);
					// In the trial draw, a SharpDXException turns fast vertices off and any other
					// exception is ignored. The frame is ended in every case.
					this.Clear(ColorRD.Black, 1f, 0);
					try {
						this.DrawRect(new RectangleRD(0f, 0f, 1f, 1f), ColorRD.Black);
					}
					catch(SharpDXException) {
						m_bFastVerticesSupported = false;
					}
					catch(Exception) {
						;
					}
					this.EndDrawingFrame(true, false);
				}
				// bRet is set before the WPF attach step runs, since the device is already stored
				// by this point.
				bRet = true;
				if(m_bIsWPFControl) {
					AttachDeviceWPF();
				}
			}
			catch(Exception) {
				// This catches any exception not handled above. The objects created in this call
				// are disposed, and false is returned.
				if(d3d != null) {
					d3d.Dispose();
				}
				if(dxDevice != null) {
					dxDevice.Dispose();
				}
				// Free resources to notify shared D3DImage that it is invalid.
				this.FreeResources();
			}

			// Exit critical section for next operation..
			lock(m_lockCreate) {
				// Every path that reaches this point releases the creating flag, whatever bRet is.
				m_bCreating = false;
			}

			return bRet;
		}
		/// <summary>
		/// CreateGraphicsDeviceCommon's WPF parent step, in a method of its own: it names WPF types
		/// (ContentControl, Window, WindowInteropHelper), which Mono (no PresentationCore) cannot
		/// load, and a WinForms parent never calls it.
		/// </summary>
		void SetParentControlWPF(object parentControl) {
			// A parent that is not a ContentControl leaves m_parentControlWPF null, and the caller
			// then returns false.
			m_parentControlWPF = parentControl as ContentControl;
			// The handle is taken only when the control sits in a Window. Otherwise m_parentHandle
			// keeps its earlier value.
			if(m_parentControlWPF != null && Window.GetWindow(m_parentControlWPF) != null) {
				m_parentHandle = new WindowInteropHelper(Window.GetWindow(m_parentControlWPF)).Handle;
			}
		}
		/// <summary>
		/// CreateGraphicsDeviceCommon's WPF helper window (HwndSource), in a method of its own for
		/// the same reason.
		/// </summary>
		void CreateWindowWPF(int iWidth, int iHeight) {
			// Each creation replaces the helper window, so the previous one is disposed first.
			if(m_hWindowWPF != null && !m_hWindowWPF.IsDisposed) {
				m_hWindowWPF.Dispose();
			}
			// With Direct3DEx the helper window has no parent. Otherwise it is parented to
			// m_parentHandle, and the second style value is added only when that handle is
			// non-zero.
			if(m_bDirect3DIsEx) {
				m_hWindowWPF = new HwndSource(
					0x0200, 0, 0, 0, 0, iWidth,
					iHeight, "Renderer",
					System.IntPtr.Zero);
			}
			else {
				m_hWindowWPF = new HwndSource(
					0x0200, (m_parentHandle != System.IntPtr.Zero ? 0x40000000 : 0), 0,
					0, 0, iWidth, iHeight, "Renderer", m_parentHandle);
			}
			// The helper window's handle becomes the device window.
			m_iPtrWnd = m_hWindowWPF.Handle;
		}
		/// <summary>
		/// CreateGraphicsDeviceCommon's last WPF steps (device events, D3DImage, image), in a method
		/// of their own for the same reason.
		/// </summary>
		void AttachDeviceWPF() {
			// Tell layers to do initialization for this device..
			this.OnDeviceCreated(EventArgs.Empty);
			// Listeners first get the created event and then the reset event, so each layer builds
			// its device resources.
			this.OnDeviceReset(EventArgs.Empty);
			if(m_d3dImageWPF != null) {
				m_d3dImageWPF.Lock();
				// The D3DImage is detached from any old surface under its lock before new surfaces
				// are chosen.
				m_d3dImageWPF.SetBackBuffer(D3DResourceType.IDirect3DSurface9, IntPtr.Zero);
				m_d3dImageWPF.Unlock();
			}
			// Unlike creation, this size has no 60-pixel floor; 400 wide at 1.5 gives 600. If it
			// differs from m_pp's back buffer size, the next BeginRenderWPF takes its rebuild
			// path.
			m_iBackBufferW = (int)(m_parentControlWPF.ActualWidth * m_sizeDpiFactor.Width);
			m_iBackBufferH = (int)(m_parentControlWPF.ActualHeight * m_sizeDpiFactor.Height);
			// The render target comes from one of three sources: an auxiliary surface, a save
			// surface, or the device back buffer.
			if(m_bUseAuxSurface) {
				// Re-create auxiliary surface.
				CreateAuxliaryRenderTargetSurface();
				m_dxDevice.SetRenderTarget(0, m_surfaceAuxRenderTarget);
				m_dxDevice.DepthStencilSurface = m_surfaceAuxDepthStencil;
			}
			else if(m_bUseSaveSurface) {
				// Re-create save surface.
				CreateSaveRenderTargetSurface();
				m_dxDevice.SetRenderTarget(0, m_surfaceSaveRenderTarget);
				m_dxDevice.DepthStencilSurface = m_surfaceSaveDepthStencil;
			}
			else {
				if(m_backBufferSurface != null) {
					m_backBufferSurface.Dispose();
				}
				// The index returned by GetRenderTarget is passed to
				// m_TextureUVContainer.DisposeItem once the render target has been set.
				int iRenderTargetToSelect = GetRenderTarget();
				m_dxDevice.SetRenderTarget(0, m_backBufferSurface);
				m_TextureUVContainer.DisposeItem(iRenderTargetToSelect);
			}

			// The Image is created once and reused. EndRenderWPF shows frames in it when it copies
			// them out of the D3DImage.
			if(m_imageNew == null) {
				m_imageNew = new System.Windows.Controls.Image();
				m_imageNew.MinWidth = 10; m_imageNew.MinHeight = 10;
				m_imageNew.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
				m_imageNew.VerticalAlignment = System.Windows.VerticalAlignment.Top;
			}
		}
		#region RenderingEngineBase Implementations
		/// <summary>
		/// Callers pair this with EndRenderWPF. Every path leaves m_d3dImageWPF locked, and
		/// EndRenderWPF unlocks it.
		/// </summary>
		public override void BeginRenderWPF(int width, int height) {
			// Lost control of device ?
			if (m_dxDevice == null) {
				// A missing device is recreated before any surface is touched.
				this.CreateGraphicsDevice(false);
			}
			if (!this.FrontBufferAvailable) {
				// EndRenderWPF still unlocks on this path, so the image is locked here too.
				m_d3dImageWPF.Lock();
				return;
			}
			// A rebuild happens on a size change, on a mismatch between the requested and the
			// device back-buffer size, or after the front buffer's availability changed.
			if (m_bSizeChanged || m_pp.BackBufferWidth != m_iBackBufferW || m_pp.BackBufferHeight != m_iBackBufferH ||
				m_bFrontBufferAvailableChanged) {
				// The new size comes from the caller's width and height, not from the control.
				m_iBackBufferW = width;
				m_iBackBufferH = height;
				// Must recreate DX device to change back buffer to new surface size..
				m_pp.BackBufferWidth = m_iBackBufferW;
				m_pp.BackBufferHeight = m_iBackBufferH;
				this.ReleaseBackBuffer(true);
				this.OnDeviceLost(EventArgs.Empty);
				// An Ex device can be reset in place with the new parameters. A plain device is
				// freed and created again.
				if (m_bDirect3DIsEx) {
					m_dxDevice.Reset(new PresentParameters[] { m_pp });
				}
				else {
					this.FreeResources();
					this.CreateGraphicsDevice(false);
				}
				this.OnDeviceReset(EventArgs.Empty);
				if (m_bUseAuxSurface) {
					// Create a new auxiliary surface and stroke it to the image source.
					// Release resources on auxiliary surface.
					CreateAuxliaryRenderTargetSurface();

					// Assign new surface.
					m_dxDevice.SetRenderTarget(0, m_surfaceAuxRenderTarget);
					m_dxDevice.DepthStencilSurface = m_surfaceAuxDepthStencil;
					// Each surface is swapped in under a short lock, so WPF never sees a half-set
					// back buffer.
					m_d3dImageWPF.Lock();
					m_d3dImageWPF.SetBackBuffer(D3DResourceType.IDirect3DSurface9,
						m_surfaceAuxRenderTarget.NativePointer);
					m_d3dImageWPF.Unlock();
				}
				else if (m_bUseSaveSurface) {
					// Create a new save surface.
					// Release resources on save surface.
					CreateSaveRenderTargetSurface();

					// Assign new surface.
					m_dxDevice.SetRenderTarget(0, m_surfaceSaveRenderTarget);
					m_dxDevice.DepthStencilSurface = m_surfaceSaveDepthStencil;
					m_d3dImageWPF.Lock();
					m_d3dImageWPF.SetBackBuffer(D3DResourceType.IDirect3DSurface9,
						m_surfaceSaveRenderTarget.NativePointer);
					m_d3dImageWPF.Unlock();
				}
				else {
					// Get new back buffer surface.
					if (m_backBufferSurface != null && !m_backBufferSurface.IsDisposed) {
						m_backBufferSurface.Dispose();
					}
					// The new back buffer is fetched from the device after the old wrapper is
					// disposed, and is then attached to the D3DImage.
					m_backBufferSurface = m_dxDevice.GetRenderTarget(0);
					// Attach to D3DImage.
					m_d3dImageWPF.Lock();
					m_d3dImageWPF.SetBackBuffer(D3DResourceType.IDirect3DSurface9,
						m_backBufferSurface.NativePointer);
					m_d3dImageWPF.Unlock();
				}
				m_bSizeChanged = false;
				// The front-buffer flag is cleared only once the buffer is available again, so an
				// unavailable buffer forces the rebuild on later frames.
				if (m_bFrontBufferAvailableChanged && m_bFrontBufferAvailable) {
					m_bFrontBufferAvailableChanged = false;
				}
			}
			// The dirty area covers the whole back buffer; OnWpfImageChange marks it dirty.
			m_rectDirty = new System.Windows.Int32Rect(0, 0, m_iBackBufferW, m_iBackBufferH);
			m_d3dImageWPF.Lock();
		}
		protected override void OnWpfImageChange() {
			// The current back buffer is reattached and its area marked dirty. A missing or
			// disposed back buffer is detached instead.
			if(m_d3dImageWPF != null) {
				m_d3dImageWPF.Lock();
				if(m_backBufferSurface != null && !m_backBufferSurface.IsDisposed) {
					m_d3dImageWPF.SetBackBuffer(D3DResourceType.IDirect3DSurface9, m_backBufferSurface.NativePointer);
				
					// Enhancement: only update our dirty chart area..
					m_d3dImageWPF.AddDirtyRect(m_rectDirty);
				}
				else {
					// Release back buffer.
					m_d3dImageWPF.SetBackBuffer(D3DResourceType.IDirect3DSurface9, IntPtr.Zero);
				}
				m_d3dImageWPF.Unlock();
			}
			base.OnWpfImageChange();
		}
		public override void EndRenderWPF() {
			// The D3DImage was locked by BeginRenderWPF, so each early return here unlocks it
			// after detaching the surface.
			if(!FrontBufferAvailable || m_dxDevice == null) {
				// Release surface.
				m_d3dImageWPF.SetBackBuffer(D3DResourceType.IDirect3DSurface9, System.IntPtr.Zero);
				m_d3dImageWPF.Unlock();
				return;
			}
			// Frames are copied into an Image when the two vendor ids are equal or in any terminal
			// session. For example, hardware id 0x10DE outside a session against a remote id of 0
			// keeps the D3DImage.
			bool bUseImage = m_iVendorId == m_iRemoteDeskTopVendorId ||
				SystemInformation.TerminalServerSession;
			if(m_bUseAuxSurface) {
				// In auxiliary or save mode, a missing or empty surface detaches the image and
				// ends the frame.
				if(m_surfaceAuxRenderTarget == null || m_surfaceAuxRenderTarget.NativePointer == System.IntPtr.Zero) {
					// Release surface.
					m_d3dImageWPF.SetBackBuffer(D3DResourceType.IDirect3DSurface9, System.IntPtr.Zero);
					m_d3dImageWPF.Unlock();
					return;
				}
			}
			else if(m_bUseSaveSurface) {
				if(m_surfaceSaveRenderTarget == null || m_surfaceSaveRenderTarget.NativePointer == System.IntPtr.Zero) {
					// Release surface.
					m_d3dImageWPF.SetBackBuffer(D3DResourceType.IDirect3DSurface9, System.IntPtr.Zero);
					m_d3dImageWPF.Unlock();
					return;
				}
			}
			else if(((m_backBufferSurface == null || m_backBufferSurface.NativePointer == System.IntPtr.Zero ||
				m_d3dImageWPF.Width < 1 || m_d3dImageWPF.Height < 1 ||
				m_d3dImageWPF.Width != m_iBackBufferW || m_d3dImageWPF.Height != m_iBackBufferH) || bUseImage)) {
				// The back buffer is reattached when it is missing, when the image is empty or a
				// different size, or when image copying is on. For example, an image of 800×600
				// against a back buffer of 1000×750 causes a reattach.
				int iRenderTargetToSelect = -1;
				if(m_backBufferSurface == null) {
					iRenderTargetToSelect = GetRenderTarget();
				}
				m_d3dImageWPF.SetBackBuffer(D3DResourceType.IDirect3DSurface9,
					m_backBufferSurface.NativePointer);
				// When the back buffer was present, the index stays -1 and that value is passed to
				// DisposeItem.
				m_TextureUVContainer.DisposeItem(iRenderTargetToSelect);
			}
			// Enhancement: only update our dirty chart area..
			System.Windows.Int32Rect rectDirty = new System.Windows.Int32Rect(0, 0, m_d3dImageWPF.PixelWidth, m_d3dImageWPF.PixelHeight);
			// The whole pixel area of the image is marked dirty before unlocking.
			m_d3dImageWPF.AddDirtyRect(rectDirty);
			m_d3dImageWPF.Unlock();
			// VLC (sometimes Vista TS) capture & Screeen capture workaround.
			// Remove directX surface object and replace it with Image.
			if(bUseImage) {
				// The back buffer is copied into a bitmap, any Canvas children are cleared, and
				// the Image, stretched to fill, replaces the control's content.
				BitmapSource bitmap = m_d3dImageWPF.GetBackBuffer();
				if(bitmap != null) {
					m_imageNew.Source = bitmap;
				}
				if(m_parentControlWPF.Content is Canvas) {
					(m_parentControlWPF.Content as Canvas).Children.Clear();
				}
				m_imageNew.Stretch = Stretch.Fill;
				m_parentControlWPF.Content = m_imageNew;
			}
		}
		public override void EnableAuxDepthStencilSurface() {
			if(m_dxDevice != null) {
				// Create a new depth stencil surface if needed; i.e. size changed..
				if(m_surfaceAuxDepthStencil == null || m_surfaceAuxDepthStencil.IsDisposed) {
					// The surface is created only when it is missing or disposed, sized to the
					// current back buffer without multisampling. An existing surface is reused
					// whatever its size.
					m_surfaceAuxDepthStencil = Surface.CreateDepthStencil(m_dxDevice,
						m_iBackBufferW, m_iBackBufferH, Format.D24S8, MultisampleType.None, 0, false);
				}
				// Assign new surface.
				m_dxDevice.DepthStencilSurface = m_surfaceAuxDepthStencil;
			}
		}
		/// <summary>
		/// With no device this does nothing. Otherwise it removes the depth-stencil surface from
		/// the device.
		/// </summary>
		public override void DisableAuxDepthStencilSurface() {
			if(m_dxDevice != null) {
				// Disable depth stencil surface.
				m_dxDevice.DepthStencilSurface = null;
			}
		}
		#endregion
		#region RenderingEngine9 Specific.
		public override RenderingDefinitions.RenderDeviceInfo GetRenderDeviceInfo() {
			// When m_D3D is null, the default info is returned and Created is not set.
			RenderDeviceInfo deviceInfoRD = new RenderDeviceInfo();
			if(m_D3D != null) {
				deviceInfoRD.Created = true;
				deviceInfoRD.VendorID = m_iVendorId;
				deviceInfoRD.Description = m_strAdapterDescription;
				deviceInfoRD.PureDevice = m_bIsPureDevice;
				deviceInfoRD.FastVertexFormat = m_bFastVerticesSupported;
				deviceInfoRD.HardwareVertexProcessing = m_bHardwareVertexProcessing;
				// Anti-aliasing is reported only when it is enabled and at least one quality level
				// was found.
				deviceInfoRD.AntiAliasingSupported = m_bIsAntiAliasSupported && m_iAntiAliasLevelCount > 0;
				deviceInfoRD.ShaderModel3 = m_bShaderModel3Supported;
				deviceInfoRD.IndexBuffers32Bit = this.m_indexBufferFormat == IndexBufferFormat.Format32;
				deviceInfoRD.IndexBufferMaxSize = m_iIndexBufferMaxSize;
				deviceInfoRD.TexturesSizesNonPowerOf2 = m_bRequirePowerOf2TextureSize;
				deviceInfoRD.TextureMaxWidth = m_iMaxTextureWidth;
				deviceInfoRD.TextureMaxHeight = m_iMaxTextureHeight;
				deviceInfoRD.RenderDeviceFeatureLevel = RenderingDefinitions.DXFeatureLevel.DX_9_1;
				deviceInfoRD.D2Dv11Supported = false;
				deviceInfoRD.D3DImageUsed = FrontBufferAvailable;
				// Get all GPUs.
				try {
					// Each GPU description is appended after a newline. A failure part-way keeps
					// the lines already added and then appends an error text.
					for(int i = 0; i < m_D3D.Adapters.Count; i++) {
						deviceInfoRD.AllGPUs += "\n" + m_D3D.Adapters[i].Details.Description;
					}
				}
				catch {
					deviceInfoRD.AllGPUs += "Error while collecting GPU information!";
				}
			}
			return deviceInfoRD;
		}
		/// <summary>
		/// Returns a device object for the rendering engine (DirectX Device, etc.).
		/// </summary>
		public override object GetDevice() {
			return m_dxDevice;
		}
		public override void CurrentEffectSet(object effect) {
			// A non-Effect argument makes the cast throw, while null is accepted. m_bWTSet is
			// cleared on every change of effect.
			this.m_currentEffect = (Effect)effect;
			m_bWTSet = false;
		}
		public virtual bool IsCurrentEffectSet() {
			// A disposed effect counts as not set.
			return m_currentEffect != null && !m_currentEffect.IsDisposed;
		}
		#endregion
	}
}

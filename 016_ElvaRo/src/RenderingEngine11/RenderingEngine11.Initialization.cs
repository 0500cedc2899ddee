/*
 * Initializes a Direct3D 11 rendering engine for a WPF host control, or reinitializes it, and
 * builds everything the engine draws with. Initialize first records the settings and releases the
 * previous objects. It then picks a display adapter by GPU preference, or uses WARP for the
 * software device type. Next it creates the device, swap chain, back buffer, Direct2D interop and
 * depth stencil. Last it compiles the shaders, creates the shader objects and input layouts, and
 * sets up the render states and constant buffers. Almost every failure is added to m_InitException
 * and jumps to errorHandler, which disposes the objects and returns false. An exception thrown
 * while listing adapters is rethrown to the caller instead.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using static System.Math;
using ElvaRo.Common;
using SDXColor=SharpDX.Color;
using System.Windows.Controls;
using SharpDX;
using SharpDX.Mathematics.Interop;
using SharpDX.DXGI;
using Format=SharpDX.DXGI.Format;
using DXColor=SharpDX.Mathematics.Interop.RawColorBGRA;
using SharpDX.Direct3D11;
using SharpDX.D3DCompiler;
using System.Windows;
using System.Windows.Interop;
using ElvaRo.Shaders11;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using System.Runtime.CompilerServices;
using SharpDX.Direct3D;
using D3DMatrix = SharpDX.Matrix;
using BindableCharting = ElvaRo.WPF.BindableCharting;
using System.Runtime.ExceptionServices;
using Device = SharpDX.Direct3D11.Device;

#pragma warning disable 169


namespace ElvaRo.RenderingEngine11
{
	//SharpDX Reference http://sharpdx.org/wiki/samples/

	partial class RenderingEngine11
	{
        /// <summary>
        /// This attribute lets the catch blocks below also catch corrupted-state exceptions, such
        /// as access violations from native DirectX code, instead of letting them end the process.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public override bool Initialize(object parentControl, EngineInitSettings initSettings)
		{
            // The base class handles the shared engine setup before this file's device-specific
            // work starts.
            base.Initialize(parentControl, initSettings);

            // The hardware setting maps to plain DX11; every other device type maps to the WARP
            // software rasterizer.
            m_rendererDeviceType   = initSettings.deviceType == DeviceType.Hardware ? RendererDeviceType.DX11 : RendererDeviceType.DX11_WARP;
            m_gpuPrefence          = initSettings.gpuPreference;

            // The counter goes up on every call, including calls that end in failure.
            m_InitCount++;
			// Restart count:
			m_uiFrameCount         = 0;
			// The memory figure is reset so that a failed or software-only init reports 0 rather
			// than the previous adapter's size.
			m_lMemoryDedicated     = 0;
			// Both fields are zeroed here; they get their real values only after the multisample
			// check on the new device.
			m_sdBBSampleDescriptor.Count = 0;
			m_sdBBSampleDescriptor.Quality = 0;

			// The adapter held from the previous init is released before a new one is enumerated.
			DisposeItem(ref m_adapterCurrent);
			m_FpsCounter.QueueLen = 100;

			// A fresh list is made on each call, so it only ever holds the failures of the latest
			// initialization attempt.
			m_InitException = new List<Exception>();

            // Direct2D is used only when the caller asks for it and m_D2DAllowed also permits it.
            m_bD2DEnabled = initSettings.D2DEnabled && m_D2DAllowed;
   
            bool useDebugGPU     = false;
            // When SM.LimitParallelism is true, useSingleThread becomes false, and that causes the
            // SingleThreaded creation flag to be added further down.
            bool useSingleThread = !SM.LimitParallelism;

			//Perform dispose of all
            Configuration.EnableReleaseOnFinalizer = true;
            Configuration.EnableObjectTracking = false;
            Configuration.EnableTrackingReleaseOnFinalizer = false;

            // All device-dependent objects from an earlier init are disposed before any of them
            // are rebuilt.
            DisposeObjects();

			m_blendStateDescription = new BlendStateDescription();
            m_rsDesc = new RasterizerStateDescription();
            m_rsDesc.IsDepthClipEnabled = false; // Change Z coordinate values above the maximum resource format to the maximum
            m_rsDesc.FillMode = SharpDX.Direct3D11.FillMode.Solid;
            // Triangles that face away from the camera are culled, so 3D geometry must use the
            // front-face winding order the rasterizer expects.
            m_rsDesc.CullMode = SharpDX.Direct3D11.CullMode.Back;

            Adapter adapterSelected = null;

            // The native DirectX libraries are loaded once per engine instance; later calls skip
            // this step after the flag has been set to true.
            if (!m_bDirectXDLLsInitialized)
            {
                string sError = null;
                m_bDirectXDLLsInitialized = DirectXInit.InitDirectX(out sError, DirectXInit.DxVersion.DX11);
            }

			//Setup member variables:
			m_uiAntiAliasFactor = initSettings.antiAliasFactor;
			m_bVSync = initSettings.waitForVSync;
			m_bForceRecreateDeviceOnResize = initSettings.forceDeviceCreateOnResize;
			m_bIsWPFControl = initSettings.wpfControl;
            m_bHardwareDevice = initSettings.deviceType == DeviceType.Hardware;
			m_fontsQuality = initSettings.fontQuality;

			// Only a ContentControl parent is accepted; any other object, or null, makes the whole
			// init fail.
			m_parentControl = parentControl as ContentControl;
			if (m_parentControl != null)
			{
                // The back buffer is sized in device pixels, which is the layout size times the
                // DPI factor, and is never smaller than 1. For example, an ActualWidth of 300.4
                // with a factor of 1.25 gives (int)375.5 = 375, and a control not yet laid out,
                // with width 0, gives 1.
                m_iBackBufferW = Max((int)(m_parentControl.ActualWidth * m_sizeDpiFactor.Width), 1);
                m_iBackBufferH = Max((int)(m_parentControl.ActualHeight * m_sizeDpiFactor.Height), 1);

                // The control may not be in a window yet. In that case the handle stays zero until
                // a WPF HwndSource replaces it further down.
                Window window = Window.GetWindow(m_parentControl);
                if (window != null)
                {
                    m_parentHandle = new WindowInteropHelper(window).Handle;
                }
                else
                {
                    m_parentHandle = IntPtr.Zero;
                }

			}else{
				m_InitException.Add(new Exception("Parent control not available. "));
                goto errorHandler;
			}

			// A 60/1 refresh rate is used for the swap-chain mode when VSync is on; the VSync step
			// below replaces it with 0/1.
			int numerator = 60;
			int denominator = 1;
			// A BGRA back-buffer format goes with the BgraSupport creation flag set below, which
			// Direct2D interop requires.
			m_formatBB = Format.B8G8R8A8_UNorm;

            Adapter bestAdapter = null;

            DisposeItem(ref m_factory);
            // A new DXGI factory is made on every init. The swap chain and the window association
            // both use this factory.
            m_factory = new Factory1();

            // Adapter selection runs only for hardware mode; in WARP mode bestAdapter stays null
            // and the device is created by driver type.
            if (m_bHardwareDevice)
            {
                //Make a list of valid adapters.
                List<Adapter> adaptersList = null;
                try
                {
                    // If the factory reports zero adapters, this block is skipped, bestAdapter
                    // stays null, and the "No adapter found" check below fails the init.
                    int c = m_factory.GetAdapterCount();
                    if (0 < c)
                    {
                        adaptersList = new List<Adapter>(c);
                        for (int i = 0; i < c; i++)
                        {
                            Adapter adapter = m_factory.GetAdapter(i);
                            // Blacklisted adapters are disposed at once, so they never hold COM
                            // references and can never be chosen.
                            if (CheckGpuBlacklisted(adapter.Description.VendorId, adapter.Description.DeviceId, adapter.Description.Description))
                            {
                                if (adapter != null)
                                {
                                    adapter.Dispose();
                                }
                            }
                            else
                            {
                                adaptersList.Add(adapter);
                            }
                        }

                        // Every adapter was blacklisted, so there is nothing left to choose from.
                        if (adaptersList.Count <= 0)
                        {
                            m_InitException.Add(new EngineException(BindableCharting.EngineMessageType.RenderDeviceCreateFailed, "Can't create rendering device, as there is no adapters available.", DateTime.Now));
                            goto errorHandler;
                        }

                        // The default adapter is captured before sorting, so it is the first
                        // non-blacklisted adapter in the factory's enumeration order.
                        Adapter defaultAdapter = adaptersList[0];

                        // After sorting, the list runs from least to most dedicated video memory.
                        // The first entry is the smallest card and the last is the largest.
                        adaptersList.Sort((a, b) => SortAdapterByIncreasingDedicatedVideoMemory(a, b));

                        // If it should be Low power adapter, pick the lowest memory adapter HW adapter
                        if (m_gpuPrefence == BindableCharting.GPUPreference.PreferLowPowerGraphics)
                        {
                            // The bestAdapter == null test keeps the first match, which is the
                            // adapter with the least non-zero dedicated memory. Adapters with 0
                            // bytes are skipped. If all of them have 0 bytes, bestAdapter stays
                            // null, and the fallback below has no branch for low power, so the
                            // init fails.
                            for (int i = 0; i < adaptersList.Count; i++)
                            {
                                if (0 < adaptersList[i].Description.DedicatedVideoMemory.toULong() && bestAdapter == null)
                                {
                                    bestAdapter = adaptersList[i];
                                }
                            }
                        }
                        
                        // This fallback only runs for the default and high-performance
                        // preferences. High performance picks the last sorted adapter, the one
                        // with the most dedicated memory.
                        if (bestAdapter == null)
                        {
                            if (m_gpuPrefence == BindableCharting.GPUPreference.PreferDefaultGraphics)
                            {
                                bestAdapter = defaultAdapter;
                            }
                            else if (m_gpuPrefence == BindableCharting.GPUPreference.PreferHighPerformanceGraphics)
                            {
                                bestAdapter = adaptersList[adaptersList.Count - 1];
                            }
                        }
                        
                        if (bestAdapter == null)
                        {
                            m_InitException.Add(new Exception("No valid display adapters available."));
                            goto errorHandler;
                        }
                        // The local reference is cleared so the dispose loop below is the only
                        // thing deciding what survives. Only the chosen adapter is kept.
                        defaultAdapter = null;
                        
                        // Dispose rest
                        for (int i = 0; i < adaptersList.Count; i++)
                        {
                            // Every adapter except the chosen one is released, so only bestAdapter
                            // keeps a native reference past this point.
                            if (adaptersList[i] != bestAdapter && adaptersList[i] != null)
                            {
                                adaptersList[i].Dispose();
                            }
                        }

                        adaptersList.Clear();
                        // This records the chosen adapter's dedicated memory size for the engine.
                        m_lMemoryDedicated = bestAdapter.Description.DedicatedVideoMemory;
                    }
                }
                catch (Exception)
                {
                    // -1 marks that the memory size is unknown because enumeration threw. The
                    // factory is released before the exception leaves the method.
                    m_lMemoryDedicated = -1;
                    adaptersList.DisposeAllAndClear();
                    DisposeItem(ref m_factory);
                    throw;
                }

                bool fail = false;
                string sAdditionalMessage = "Creation of hardware DX1 device without valid display adapter is prevented after v8.2.1.1 version.";
                // An adapter with 0 bytes of dedicated memory is treated as a software device and
                // rejected in hardware mode. That covers the case where the preference branches
                // chose one.
                if (bestAdapter == null)
                {
                    m_InitException.Add(new EngineException(BindableCharting.EngineMessageType.RenderDeviceCreateFailed, string.Format("No adapter found. {0}", sAdditionalMessage), DateTime.Now));
                    fail = true;
                }
                else if(bestAdapter.Description.DedicatedVideoMemory == PointerSize.Zero)
                {
                    m_InitException.Add(new EngineException(BindableCharting.EngineMessageType.RenderDeviceCreateFailed, string.Format("Invalid adapter. Adapter '{0}' has no memory and is thus deemed as software device. {1}", bestAdapter.Description.Description, sAdditionalMessage), DateTime.Now));
                    fail = true;
                }

                if (fail)
                {
                    // The memory figure is reset and the rejected adapter is disposed, so a failed
                    // hardware attempt keeps no adapter.
                    m_lMemoryDedicated = 0;

                    if (bestAdapter != null)
                    {
                        bestAdapter.Dispose();
                    }
                    goto errorHandler;
                }
            }
			// In WARP mode this stores null, so every later adapter-based decision takes its
			// no-adapter path.
			adapterSelected = bestAdapter;
			m_adapterCurrent = adapterSelected;

			// Reusing the antialiased texture as a render target is allowed only when a real
			// adapter exists and its vendor ID is none of the three listed here. In WARP mode it
			// is always false.
			m_bReusingAATextureAsRenderTargetSupported = m_adapterCurrent != null
				&& (
				0x8086 != m_adapterCurrent.Description.VendorId
				&& 0x8087 != m_adapterCurrent.Description.VendorId
				&& !( 0x10De == m_adapterCurrent.Description.VendorId)
				);

			//Set current adapter name
			if (String.IsNullOrEmpty(m_strAdapter))
			{
				// The adapter name is only filled in when none was stored yet, so a reinit keeps
				// the name found first. If no name is found, "Unknown adapter" is used.
				if (adapterSelected != null)
				{
					m_strAdapter = adapterSelected.Description.Description;
					m_iVendorId = adapterSelected.Description.VendorId;
				}
				if (String.IsNullOrEmpty(m_strAdapter))
				{
					m_strAdapter = "Unknown adapter";
				}
			}


			//Create BackBuffer objects
			int antiAliasFactor = 0;

			// The requested sample count is rounded down to a power of two between 1 and 32. For
			// example, 40 becomes 32, 12 becomes 2^(int)log2(12) = 2^3 = 8, 3 becomes 2, and 0
			// skips the power test (0 & -1 == 0) and ends as 1.
			antiAliasFactor = (int)m_uiAntiAliasFactor;

			//Round the AA samples to nearest power of two (1,2,4,8,16,32)
			if (32 < antiAliasFactor)
			{
				antiAliasFactor = 32;
			}
			// n & (n - 1) is non-zero only when n has more than one bit set, which means n is not
			// a power of two.
			if (0 != (antiAliasFactor & (antiAliasFactor - 1)))
			{
				antiAliasFactor = (int)Pow(2, (int)Log(antiAliasFactor, 2));
			}
			if (antiAliasFactor <= 0)
			{
				antiAliasFactor = 1;
			}

			// In WPF mode the engine renders into a hidden child HwndSource with the back-buffer
			// size. Its handle, not the parent window's, becomes the swap-chain output window.
			if (m_bIsWPFControl)
			{
                try
                {
                    // Any HwndSource left from an earlier init is disposed and its stored handle
                    // cleared before a new one is made.
                    DisposeItem(ref m_hWindowWPF);
                    m_hWindowWPFHandle = IntPtr.Zero;

                    m_hWindowWPF = new HwndSource(0, 0, 0, 0, 0, m_iBackBufferW, m_iBackBufferH, "Renderer", IntPtr.Zero);
                }
                catch (Exception ex)
                {
                    // A failure here is reported as recoverable, since a later init on the same
                    // renderer type may create the HwndSource.
                    m_InitException.Add(ex);
                    // We can try the createt device once more.
                    EmitEngineMessage(BindableCharting.MessageSeverity.RecoverableError, BindableCharting.EngineMessageType.RenderDeviceCreateFailed,
                                                "Failed to create HWND Source. ",
                                                string.Format("Failed to create HWND Source for the Rendering Device DX11, Creation of the HWND Source threw exception '{0}'. Further tries on the same renderer type might succeed. See GetLastEngineInitResults for more information.", ex.ToString()), this, this, DateTime.Now);
                    goto errorHandler;
                }
                

				m_parentHandle = m_hWindowWPF.Handle;
				m_hWindowWPFHandle = m_hWindowWPF.Handle;

				// The D3DImage's back buffer is detached while it is locked, so WPF stops showing
				// a surface that belonged to the old device.
				if (m_d3dImageWPF != null && !m_bHeadless)
				{
					m_d3dImageWPF.Lock();
					m_d3dImageWPF.SetBackBuffer(System.Windows.Interop.D3DResourceType.IDirect3DSurface9, IntPtr.Zero);
					m_d3dImageWPF.Unlock();
				}
			}

			// Without VSync the refresh rate is set to 0/1, which leaves the mode refresh rate
			// unspecified.
			if (!m_bVSync)
			{
				numerator = 0;
				denominator = 1;
			}

			//Create device
			DriverType  deviceDriverType  = m_bHardwareDevice ? DriverType.Hardware : DriverType.Warp;
            // BgraSupport is always set because the Direct2D interop and the BGRA back buffer need
            // it.
            DeviceCreationFlags flags = DeviceCreationFlags.BgraSupport;
			if (useDebugGPU)
			{
				flags |= DeviceCreationFlags.Debug;
			}
			// The SingleThreaded flag skips the device's internal locking, so once it is set all
			// device calls must come from one thread.
			if (!useSingleThread)
			{
				flags |= DeviceCreationFlags.SingleThreaded;
			}
			int iTrySamplecount = 0;


            // The vertex buffer handler belongs to the old device and is released before that
            // device is replaced. It is rebuilt after the back buffer exists.
            DisposeItem(ref m_Buffers);

			try
			{
                Device newDevice = null;
                try
                {
                    // A hardware device is created on the chosen adapter. When there is no
                    // adapter, as in WARP mode, it is created from the driver type.
                    if (adapterSelected != null && deviceDriverType == DriverType.Hardware)
                    {
                        newDevice = new Device(adapterSelected, flags, m_aSupportedFeatureLevels);
                    }
                    else
                    {
                        newDevice = new Device(deviceDriverType, flags, m_aSupportedFeatureLevels);
                    }
                }
                catch
                {
                    // The half-built device and the factory are released, and the exception is
                    // then rethrown into the outer catch, which records it and jumps to
                    // errorHandler.
                    DisposeItem(ref newDevice);
                    DisposeItem(ref m_factory);
                    throw;
                }
                


				//Set correct antialiasing sampling test
				while (0 >= iTrySamplecount && (0 < antiAliasFactor && iTrySamplecount < 1))
				{
					iTrySamplecount = newDevice.CheckMultisampleQualityLevels(m_formatBB, antiAliasFactor);
					if (0 >= iTrySamplecount)
					{
						antiAliasFactor /= 2; //Try again with lower sampling factor
						if (antiAliasFactor < 1) //Clamp to 1
						{
							antiAliasFactor = 1;
							iTrySamplecount++;
						}
					}
				}
				m_uiAntiAliasFactor = (uint)antiAliasFactor;

				//Set up BackBuffer textures
				iTrySamplecount = 0;	//Always 0, because of current unsupportness of other quality levels.
				// This sample description is shared by the swap chain and the render targets made
				// later, so they all use the same sample count.
				m_sdBBSampleDescriptor.Count = antiAliasFactor;
				m_sdBBSampleDescriptor.Quality = iTrySamplecount;

				//Releave preallocated resources:
				if (m_context != null)
				{
                    DisposeItem(ref m_context);
				}
				if (m_swapChain != null)
				{
                    DisposeItem(ref m_swapChain);
				}
				if (m_device != null)
				{
                    DisposeItem(ref m_device);
				}

				m_device = newDevice;
				
                // A headless engine has no window and gets no swap chain; rendering then relies on
                // the back buffer from CreateBackBuffer alone.
                if (!m_bHeadless)
                {
                    // The swap chain uses two windowed buffers of the back-buffer size. Discard
                    // means their contents are undefined after each present.
                    SwapChainDescription scDesc = new SwapChainDescription
                    {
                        BufferCount = 2,
                        ModeDescription = new ModeDescription(m_iBackBufferW, m_iBackBufferH, new Rational(numerator, denominator), m_formatBB),
                        IsWindowed = true,
                        OutputHandle = m_hWindowWPFHandle,
                        SampleDescription = m_sdBBSampleDescriptor,
                        SwapEffect = SwapEffect.Discard,
                        Usage = Usage.RenderTargetOutput,
                        Flags = SwapChainFlags.AllowModeSwitch
                    };
                    m_swapChain = new SwapChain(m_factory, newDevice, scDesc);
                }


				if (m_device != null)
				{
					// The immediate context used for all draw calls belongs to the device, so it
					// becomes invalid whenever the device is replaced.
					m_context = m_device.ImmediateContext;
					
				}
			}
			catch (Exception e)
			{

                // Only the local reference is disposed; m_adapterCurrent still points to the same
                // adapter object.
                DisposeItem(ref adapterSelected);
                if (e is SharpDXException)
                {
                    SharpDXException se = e as SharpDXException;
                    // An out-of-memory result keeps the short message; any other DirectX error
                    // records the full exception text. Both are tagged as memory allocation
                    // errors.
                    if (se.ResultCode == SharpDX.Result.OutOfMemory.Result)
                    {
                        m_InitException.Add(new EngineException(BindableCharting.EngineMessageType.MemoryAllocationError, "Device creation failed: " + e.Message, DateTime.Now, e));
                    }
                    else
                    {
                        m_InitException.Add(new EngineException(BindableCharting.EngineMessageType.MemoryAllocationError, string.Format("Device creation failed on SharpDX Exception '{0}'", e.ToString()), DateTime.Now, e));  
                    }
                }
                else
                {
                    m_InitException.Add(new EngineException(BindableCharting.EngineMessageType.RenderDeviceCreateFailed, "Device creation failed: " + e.Message, DateTime.Now, e));
                }
                goto errorHandler;
			}

			// A null device means neither creation path produced one, even though no exception was
			// thrown.
			if (m_device == null)
			{
                m_InitException.Add(new Exception("Device creation failed."));
                goto errorHandler;
			}

			// The feature level the device actually got, picked from m_aSupportedFeatureLevels, is
			// kept for later capability checks.
			m_featureLevel = m_device.FeatureLevel;

			try
			{

                if (!m_bHeadless)
                {
                    // DXGI is told not to handle Alt+Enter on the render window, so the key never
                    // switches the swap chain to fullscreen.
                    m_factory.MakeWindowAssociation(m_hWindowWPFHandle, WindowAssociationFlags.IgnoreAltEnter);
                }
                else
                {
                    // Headless mode has no window to associate, so the factory is simply recreated
                    // instead.
                    if (m_factory != null)
                    {
                        DisposeItem(ref m_factory);
                    }
                    
                    m_factory = new Factory1();
                }
                bool v_OK, v_bMultithread;
                m_device.CheckThreadingSupport(out v_OK, out v_bMultithread);


				// Create Backbuffer
				SetRenderTarget(CreateBackBuffer(m_iBackBufferW, m_iBackBufferH));
				// Direct2D is set up only once per engine, as long as m_d2dInitOk stays true. In
				// hardware mode, a missing Direct2D 1.1 ends the init.
				if (m_d2dInitOk == false)
				{
					InitD2D();
                    if (m_bHardwareDevice)
                    {
                        if (!m_bHasD2D1)
                        {
                            m_InitException.Add(new EngineException(BindableCharting.EngineMessageType.RenderDeviceCreateFailed, "System requirements not fulfilled for hardware DX11 device - D2D V1.1 is required for hardware mode. Please install appropriate windows update", DateTime.Now));
                            goto errorHandler;
                        }
                    }
				}
				// Create DepthStencil
				CreateDepthStencilView();
			}
            catch(NotImplementedException)
            {
                // A NotImplementedException ends the init without adding anything to
                // m_InitException.
                goto errorHandler;
            }
			catch (Exception e)
			{
                // Shader compile failures, out-of-memory and everything else are recorded
                // differently: the first two get their own messages, and the rest are wrapped with
                // the original as inner exception.
                if (e is CompilationException)
                {
                    m_InitException.Add(new EngineException(BindableCharting.EngineMessageType.ShaderLoadingFailed, "Some of the basic shaders failed to compile at engine initialization.", DateTime.Now));
                }
                else if(e is SharpDXException && (e as SharpDXException).ResultCode == SharpDX.Result.OutOfMemory.Result)
				{
                    m_InitException.Add(e);
					
				}else{
					m_InitException.Add(new Exception("Failure at Factory, Backbuffer or D2D initialization. See Inner exception for more details.", e));
				}
                goto errorHandler;
			}



            //Init Vertex buffer
            m_Buffers = new BufferHandler(this);


			//Init LC-WPF & SharpDX:
			if (m_bIsWPFControl)
			{
				// The WPF Image element is created once and reused across reinits; its Tag marks
				// it for the host.
				if (m_imageNew == null)
				{
                    m_imageNew = new Image();
				    m_imageNew.Tag = "LCWPF";
				}
			}

            //Handle shaders loading:
            m_bMaterialShadersInitialized = false;

            string shaderFileName = ShaderEffectBasic.ShaderFileName;
            ShaderFlags flags2 = ShaderFlags.None;
		    // The macros pass the contour step count, light counts and circle sector count into
		    // the shader source, so the shaders compiled with them follow those values.
		    ShaderMacro[] macros = ShaderEffectBasic.CreateShaderMacros(m_iContourStepCount, m_iDirLightCount, m_iPointLightCount, m_iCircleSectorsCount);

			//Load shader objects
            m_crVertexShader_VS = GetShaderFromResource(shaderFileName, "VS", "vs_4_0");
            m_crVertexShaderValue_VS = GetShaderFromResource(shaderFileName, "VS_Value", "vs_4_0", flags2, false, macros, EffectFlags.None);
            m_crVertexShader_VSInstanced = GetShaderFromResource(shaderFileName, "VSInstanced", "vs_4_0");
            m_crVertexShader_VSInstanced3D = GetShaderFromResource(shaderFileName, "VSInstanced3D", "vs_4_0");
            m_crVertexShader_VSInstanced3DFor2DShapes = GetShaderFromResource(shaderFileName, "VSInstanced3DFor2DShapes", "vs_4_0");

			m_crVertexShader_VSTexture = GetShaderFromResource(shaderFileName, "VSTexture", "vs_4_0");
            m_crVertexShader_VSTextureInstanced = GetShaderFromResource(shaderFileName, "VSTextureInstanced", "vs_4_0");
			
			m_crVertexShader_VSPosColor3DPasstrough = GetShaderFromResource(shaderFileName, "VSPosColor3DPasstrough", "vs_4_0");

            m_crPixelShader_PS = GetShaderFromResource(shaderFileName, "PS", "ps_4_0");
            m_crPixelShaderValue_PS = GetShaderFromResource(shaderFileName, "PS_Value", "ps_4_0", flags2, false, macros, EffectFlags.None);
            m_crPixelShader_PSTexture = GetShaderFromResource(shaderFileName, "PSTexture", "ps_4_0");
            m_crPixelShader_PSTexturePaletted = GetShaderFromResource(shaderFileName, "PSTexturePaletted", "ps_4_0");

            m_crPixelShader3DClipAndColor = GetShaderFromResource(shaderFileName, "PSClipAndColor", "ps_4_0");
            m_crVertexShader3D_VS = GetShaderFromResource(shaderFileName, "VSBasicSolidColorWithNormals", "vs_4_0", flags2, false, macros, EffectFlags.None);
            m_crPixelShader3D_PS = GetShaderFromResource(shaderFileName, "PSBasic", "ps_4_0", flags2, false, macros, EffectFlags.None);
            m_crVertexShader3DPosColor_VS = GetShaderFromResource(shaderFileName, "VSBasicSolidColor3D", "vs_4_0", flags2, false, macros, EffectFlags.None);
            m_crVertexShader3DHairline_VS = GetShaderFromResource(shaderFileName, "VSBasicHairline3D", "vs_4_0", flags2, false, macros, EffectFlags.None);

			//Other shaders:
            m_crVertexShader_VSGSLine = GetShaderFromResource(shaderFileName, "VSGSLine", "vs_4_0");

            m_crVertexShaderFloatArray = GetShaderFromResource(shaderFileName, "VSFloatArray", "vs_4_0", flags2, false, macros, EffectFlags.None);
            m_crPixelShaderFloatArray = GetShaderFromResource(shaderFileName, "PSFloatArray", "ps_4_0");

            m_crVertexShaderOFXY = GetShaderFromResource(shaderFileName, "VSOFXY", "vs_4_0", flags2, false, macros, EffectFlags.None);

            m_crPixelShaderBlendOutput = GetShaderFromResource(shaderFileName, "PSBlendOutput", "ps_4_0", flags2, false, macros, EffectFlags.None);
            m_crPixelShaderBlendOutputAA = GetShaderFromResource(shaderFileName, "PSBlendOutputAA", "ps_4_0", flags2, false, macros, EffectFlags.None);

            m_crVertexShaderMultiSector = GetShaderFromResource(shaderFileName, "VSMultiSector", "vs_4_0", flags2, false, macros, EffectFlags.None);

			//Check which are to be recreated:
			//Shaders:
			CreateMaterialShaders();

			// Each shader object is created only when it is missing or already disposed, so
			// objects that survive DisposeObjects are kept. The DebugName labels the object in
			// graphics debuggers.
			if (null == m_vertexShaderPassThrough2D || m_vertexShaderPassThrough2D.IsDisposed)
			{
                m_vertexShaderPassThrough2D = new VertexShader(m_device, m_crVertexShader_VS);
				m_vertexShaderPassThrough2D.DebugName = "VS";
			}

            if (null == m_vertexShaderGSLine || m_vertexShaderGSLine.IsDisposed)
            {
                m_vertexShaderGSLine = new VertexShader(m_device, m_crVertexShader_VSGSLine);
                m_vertexShaderGSLine.DebugName = "VSGSLine";
            }

            if (null == m_vertexShaderPassThrough2DValue || m_vertexShaderPassThrough2DValue.IsDisposed)
            {
                m_vertexShaderPassThrough2DValue = new VertexShader(m_device, m_crVertexShaderValue_VS);
                m_vertexShaderPassThrough2DValue.DebugName = "VS_Value";
            }

			if (null == m_vertexShaderPassThrough2DInstanced || m_vertexShaderPassThrough2DInstanced.IsDisposed)
			{
				m_vertexShaderPassThrough2DInstanced = new VertexShader(m_device, m_crVertexShader_VSInstanced);
				m_vertexShaderPassThrough2DInstanced.DebugName = "VS2DInstanced";
			}
            if (null == m_vertexShader3DInstancedPosNormalInsColorPosSize || m_vertexShader3DInstancedPosNormalInsColorPosSize.IsDisposed)
            {
                m_vertexShader3DInstancedPosNormalInsColorPosSize = new VertexShader(m_device, m_crVertexShader_VSInstanced3D);
                m_vertexShader3DInstancedPosNormalInsColorPosSize.DebugName = "VS3DInstanced";
            }

            if (null == m_pixelShaderPassThrough2D || m_pixelShaderPassThrough2D.IsDisposed)
            {
                m_pixelShaderPassThrough2D = new PixelShader(m_device, m_crPixelShader_PS);
                m_pixelShaderPassThrough2D.DebugName = "PS";
            }

			if (null == m_vertexShaderTexture2D  || m_vertexShaderTexture2D.IsDisposed)
			{
                m_vertexShaderTexture2D = new VertexShader(m_device, m_crVertexShader_VSTexture);
				m_vertexShaderTexture2D.DebugName = "VSTexture";
			}
			if (null == m_vertexShaderTexture2DInstanced  || m_vertexShaderTexture2DInstanced.IsDisposed)
			{
                m_vertexShaderTexture2DInstanced = new VertexShader(m_device, m_crVertexShader_VSTextureInstanced);
				m_vertexShaderTexture2DInstanced.DebugName = "VSTextureInstanced";
			}

			if (null == m_vertexShaderVSPosColor3DPasstrough || m_vertexShaderVSPosColor3DPasstrough.IsDisposed)
			{
                m_vertexShaderVSPosColor3DPasstrough = new VertexShader(m_device, m_crVertexShader_VSPosColor3DPasstrough);
				m_vertexShaderVSPosColor3DPasstrough.DebugName = "VSPosColor3DPasstrough";
			}
			if (null == m_pixelShaderTexture2D || m_pixelShaderTexture2D.IsDisposed)
			{
                m_pixelShaderTexture2D = new PixelShader(m_device, m_crPixelShader_PSTexture);
				m_pixelShaderTexture2D.DebugName = "PSTexture";
			}
			if (null == m_pixelShaderTexture2DPaletted  || m_pixelShaderTexture2DPaletted.IsDisposed)
			{
                m_pixelShaderTexture2DPaletted = new PixelShader(m_device, m_crPixelShader_PSTexturePaletted);
				m_pixelShaderTexture2DPaletted.DebugName = "PSTexturePaletted";
			}

            if (null == m_pixelShaderPassThrough2DValue || m_pixelShaderPassThrough2DValue.IsDisposed)
            {
                m_pixelShaderPassThrough2DValue = new PixelShader(m_device, m_crPixelShaderValue_PS);
                m_pixelShaderPassThrough2DValue.DebugName = "PS_Value";
            }

			if (null == m_pixelShaderPassThrough3D || m_pixelShaderPassThrough3D.IsDisposed)
			{
                m_pixelShaderPassThrough3D = new PixelShader(m_device, m_crPixelShader3D_PS);
				m_pixelShaderPassThrough3D.DebugName = "PSBasicPassThrough3D";
			}
			if (null == m_pixelShaderClipAndColor3D || m_pixelShaderClipAndColor3D.IsDisposed)
			{
                m_pixelShaderClipAndColor3D = new PixelShader(m_device, m_crPixelShader3DClipAndColor);
				m_pixelShaderClipAndColor3D.DebugName = "PSClipAndColor";
			}

            if (null == m_vertexShaderBasicSolidColorWithNormals || m_vertexShaderBasicSolidColorWithNormals.IsDisposed)
            {
                m_vertexShaderBasicSolidColorWithNormals = new VertexShader(m_device, m_crVertexShader3D_VS);
                m_vertexShaderBasicSolidColorWithNormals.DebugName = "VSBasicSolidColorWithNormals";
            }
			if (null == m_vertexShaderPassThrough3DPosColor || m_vertexShaderPassThrough3DPosColor.IsDisposed)
			{
                m_vertexShaderPassThrough3DPosColor = new VertexShader(m_device, m_crVertexShader3DPosColor_VS);
				m_vertexShaderPassThrough3DPosColor.DebugName = "VSBasicSolidColor3D";
			}
			if (null == m_vertexShaderPassThrough3DHairline || m_vertexShaderPassThrough3DHairline.IsDisposed)
			{
                m_vertexShaderPassThrough3DHairline = new VertexShader(m_device, m_crVertexShader3DHairline_VS);
				m_vertexShaderPassThrough3DHairline.DebugName = "VSBasicHairline3D";
			}

			if (null == m_vertexShader3DFor2DShapesInstanced || m_vertexShader3DFor2DShapesInstanced.IsDisposed)
			{
                m_vertexShader3DFor2DShapesInstanced = new VertexShader(m_device, m_crVertexShader_VSInstanced3DFor2DShapes);
				m_vertexShader3DFor2DShapesInstanced.DebugName = "VSInstanced3DFor2DShapes";
			}

            if (null == m_vertexShaderVSFloatArray || m_vertexShaderVSFloatArray.IsDisposed)
            {
                m_vertexShaderVSFloatArray = new VertexShader(m_device, m_crVertexShaderFloatArray);
                m_vertexShaderVSFloatArray.DebugName = "VSFloatArray";
            }

            if (null == m_vertexShaderMultiSector || m_vertexShaderMultiSector.IsDisposed)
            {
                m_vertexShaderMultiSector = new VertexShader(m_device, m_crVertexShaderMultiSector);
                m_vertexShaderMultiSector.DebugName = "VSMultiSector";
            }

			if (null == m_pixelShaderPSFloatArray || m_pixelShaderPSFloatArray.IsDisposed)
			{
                m_pixelShaderPSFloatArray = new PixelShader(m_device, m_crPixelShaderFloatArray);
				m_pixelShaderPSFloatArray.DebugName = "PSFloatArray";
			}

			if(null == m_pixelShaderBlendOutput || m_pixelShaderBlendOutput.IsDisposed)
			{
                m_pixelShaderBlendOutput = new PixelShader(m_device, m_crPixelShaderBlendOutput);
				m_pixelShaderBlendOutput.DebugName = "PSBlendOutput";
			}

			if(null == m_pixelShaderBlendOutputAA || m_pixelShaderBlendOutputAA.IsDisposed)
			{
                m_pixelShaderBlendOutputAA = new PixelShader(m_device, m_crPixelShaderBlendOutputAA);
				m_pixelShaderBlendOutputAA.DebugName = "PSBlendOutputAA";
			}

			if (null == m_vertexShaderOFXY || m_vertexShaderOFXY.IsDisposed)
			{
                m_vertexShaderOFXY = new VertexShader(m_device, m_crVertexShaderOFXY);
				m_vertexShaderOFXY.DebugName = "VSOFXY";
			}

			// For geometry shaders the bytecode is also compiled only when its field is still
			// null, so the bytecode is reused on later inits.
			if (null == m_geometryShaderParticle || m_geometryShaderParticle.IsDisposed)
			{
                if (m_crGeometryShaderParticle == null)
                {
                    m_crGeometryShaderParticle = GetShaderFromResource(shaderFileName, "GSParticle", "gs_4_0", flags2, false, macros, EffectFlags.None);
                }
                m_geometryShaderParticle = new GeometryShader(m_device, m_crGeometryShaderParticle);
                m_geometryShaderParticle.DebugName = "GSParticle";
            }
            if (null == m_geometryShaderValue || m_geometryShaderValue.IsDisposed)
            {
                if (m_crGeometryShaderValue == null)
                {
                    m_crGeometryShaderValue = GetShaderFromResource(shaderFileName, "GSParticleValue", "gs_4_0", flags2, false, macros, EffectFlags.None);
                }
                m_geometryShaderValue = new GeometryShader(m_device, m_crGeometryShaderValue);
                m_geometryShaderValue.DebugName = "GSParticleValue";
            }

            if (null == m_geometryShaderLineList || m_geometryShaderLineList.IsDisposed)
            {
                if (m_crGeometryShaderLineList == null)
                {
                    // The line-list geometry shaders are compiled with OptimizationLevel3, while
                    // the other geometry shaders use no flags.
                    m_crGeometryShaderLineList = GetShaderFromResource(shaderFileName, "GSLineList", "gs_4_0", ShaderFlags.OptimizationLevel3, false, macros, EffectFlags.None);
                }
                m_geometryShaderLineList = new GeometryShader(m_device, m_crGeometryShaderLineList);
                m_geometryShaderLineList.DebugName = "GSLineList";
            }

            if (null == m_geometryShaderLineListRounded || m_geometryShaderLineListRounded.IsDisposed)
            {
                if (m_crGeometryShaderLineListRounded == null)
                {
                    m_crGeometryShaderLineListRounded = GetShaderFromResource(shaderFileName, "GSLineListRounded", "gs_4_0", ShaderFlags.OptimizationLevel3, false, macros, EffectFlags.None);
                }
                m_geometryShaderLineListRounded = new GeometryShader(m_device, m_crGeometryShaderLineListRounded);
                m_geometryShaderLineListRounded.DebugName = "GSLineListRounded";
            }

            if (null == m_geometryShaderLineListBeginRounded || m_geometryShaderLineListBeginRounded.IsDisposed)
            {
                if (m_crGeometryShaderLineListBeginRounded == null)
                {
                    m_crGeometryShaderLineListBeginRounded = GetShaderFromResource(shaderFileName, "GSLineListBeginRounded", "gs_4_0", ShaderFlags.OptimizationLevel3, false, macros, EffectFlags.None);
                }
                m_geometryShaderLineListBeginRounded = new GeometryShader(m_device, m_crGeometryShaderLineListBeginRounded);
                m_geometryShaderLineListBeginRounded.DebugName = "GSLineListBeginRounded";
            }

            if (null == m_geometryShaderLineListValue || m_geometryShaderLineListValue.IsDisposed)
            {
                if (m_crGeometryShaderLineListValue == null)
                {
                    m_crGeometryShaderLineListValue = GetShaderFromResource(shaderFileName, "GSLineListValue", "gs_4_0", ShaderFlags.OptimizationLevel3, false, macros, EffectFlags.None);
                }
                m_geometryShaderLineListValue = new GeometryShader(m_device, m_crGeometryShaderLineListValue);
                m_geometryShaderLineListValue.DebugName = "GSLineListValue";
            }

            if (null == m_geometryShaderLineListRoundedValue || m_geometryShaderLineListRoundedValue.IsDisposed)
            {
                if (m_crGeometryShaderLineListRoundedValue == null)
                {
                    m_crGeometryShaderLineListRoundedValue = GetShaderFromResource(shaderFileName, "GSLineListRoundedValue", "gs_4_0", ShaderFlags.OptimizationLevel3, false, macros, EffectFlags.None);
                }
                m_geometryShaderLineListRoundedValue = new GeometryShader(m_device, m_crGeometryShaderLineListRoundedValue);
                m_geometryShaderLineListRoundedValue.DebugName = "GSLineListRoundedValue";
            }
            

            if (null == m_geometryShader3DPointToRect2D || m_geometryShader3DPointToRect2D.IsDisposed)
            {
                if (m_crGeometryShader3DPointToRect2D == null)
                {
                    m_crGeometryShader3DPointToRect2D = GetShaderFromResource(shaderFileName, "GS3DPointToRect2D", "gs_4_0", flags2, false, macros, EffectFlags.None);
                }
                m_geometryShader3DPointToRect2D = new GeometryShader(m_device, m_crGeometryShader3DPointToRect2D);
                m_geometryShader3DPointToRect2D.DebugName = "GS3DPointToRect2D";
            }
			if (null == m_geometryShaderLineListFloatArray || m_geometryShaderLineListFloatArray.IsDisposed)
			{
                if (m_crGeometryShaderLineListFloatArray == null || m_crGeometryShaderLineListFloatArray.IsDisposed)
                {
                    m_crGeometryShaderLineListFloatArray = GetShaderFromResource(shaderFileName, "GSLineListFloatArray", "gs_4_0", flags2, false, macros, EffectFlags.None);
                }
                m_geometryShaderLineListFloatArray = new GeometryShader(m_device, m_crGeometryShaderLineListFloatArray);
				m_geometryShaderLineListFloatArray.DebugName = "GSLineListFloatArray";
			}
            if (null == m_geometryShaderLineListClamped || m_geometryShaderLineListClamped.IsDisposed)
            {
                // This bytecode is needed only to create the shader object, so it is disposed
                // right away instead of being kept in a field.
                CompilationResult geomCompressed = GetShaderFromResource(shaderFileName, "GSLineListFloatClamped", "gs_4_0", flags2, false, macros, EffectFlags.None);
                m_geometryShaderLineListClamped = new GeometryShader(m_device, geomCompressed);
                m_geometryShaderLineListClamped.DebugName = "GSLineListFloatClamped";
                geomCompressed.Dispose();
            }
			// The POSITION element is two floats (8 bytes), so COLOR starts at 8 and takes 4
			// bytes, and TEXCOORD starts at 12. That makes a 20-byte vertex, and the vertex
			// buffers must match it.
			UpdateInputLayout(ref m_inputLayoutVSTexture, m_crVertexShader_VSTexture, new[]{
				new InputElement("POSITION", 0, Format.R32G32_Float, 0, 0),
                new InputElement("COLOR", 0, Format.B8G8R8A8_UNorm, 8, 0),//offset is 4char * uint/char =sizeof(float)*2=8
                new InputElement("TEXCOORD", 0, Format.R32G32_Float, 12, 0)
			}, "m_inputLayoutVSTexture");

            // The second TEXCOORD comes from slot 1 with step rate 1, so it moves forward once per
            // instance rather than once per vertex.
            UpdateInputLayout(ref m_inputLayoutVSTextureInstanced, m_crVertexShader_VSTextureInstanced, new[]{
				new InputElement("POSITION", 0, Format.R32G32_Float, 0, 0),
                new InputElement("COLOR", 0, Format.B8G8R8A8_UNorm, 8, 0),//offset is 4char * uint/char =sizeof(float)*2=8
                new InputElement("TEXCOORD", 0, Format.R32G32_Float, 12, 0),

                new InputElement("TEXCOORD", 1, Format.R32G32_Float,   0, 1,			InputClassification.PerInstanceData, 1)
			}, "m_inputLayoutVSTextureInstanced");

			UpdateInputLayout(ref m_inputLayoutVSPosColor, m_crVertexShader_VS, new[]{
				new InputElement("POSITION", 0, Format.R32G32_Float, 0, 0),
                new InputElement("COLOR", 0, Format.B8G8R8A8_UNorm, 8, 0)//offset is 4char * uint/char =sizeof(float)*2=8
			}, "m_inputLayoutVSPosColor");
				// Each vertex is a 2D position plus one float value in PSIZE at offset 8, which
				// makes a 12-byte vertex.
				UpdateInputLayout(ref m_inputLayoutVSPosValue, m_crVertexShaderValue_VS, new[]{
				new InputElement("POSITION", 0, Format.R32G32_Float, 0, 0),
                new InputElement("PSIZE", 0, Format.R32_Float, 8, 0)
			}, "m_inputLayoutVSPosValue");

			// The instance position and instance color come from separate buffers in slots 1 and
			// 2, and each advances once per instance.
			UpdateInputLayout(ref m_inputLayoutVSPosColorInstanced, m_crVertexShader_VSInstanced, new[]{
				new InputElement("POSITION", 0, Format.R32G32_Float, 0, 0),
                new InputElement("COLOR", 0, Format.B8G8R8A8_UNorm, 8, 0),//offset is 4char * uint/char =sizeof(float)*2=8
				new InputElement("INSTANCEPOS", 0, Format.R32G32_Float,   0, 1,			InputClassification.PerInstanceData, 1),
				new InputElement("INSTANCECOL", 0, Format.B8G8R8A8_UNorm,   0, 2,		InputClassification.PerInstanceData, 1)
			}, "m_inputLayoutVSPosColorInstanced");

			// Per vertex, the position takes 12 bytes, the normal sits at 12, and the color at 24,
			// giving 28 bytes. Slots 1, 2 and 3 each give one element per instance: position,
			// color and 3D size.
			UpdateInputLayout(ref m_inputLayoutVSPosNormalColorTexInstanced3D, m_crVertexShader_VSInstanced3D, new[]{
                new InputElement("POSITION",		0, Format.R32G32B32_Float,	0,				0),
				new InputElement("NORMAL",			0, Format.R32G32B32_Float,	12,				0),
				new InputElement("COLOR",			0, Format.B8G8R8A8_UNorm,	12 + 12,		0),

				new InputElement("INSTANCEPOS",		0, Format.R32G32B32_Float,   0,	1,					InputClassification.PerInstanceData, 1),
				new InputElement("INSTANCECOLOR",	0, Format.B8G8R8A8_UNorm, 0,					2,	InputClassification.PerInstanceData, 1),
				new InputElement("INSTANCESIZE",	0, Format.R32G32B32_Float,   0,					3,	InputClassification.PerInstanceData, 1) // instance size
			}, "m_inputLayoutVSPosNormalColorTexInstanced3D");

			UpdateInputLayout(ref m_inputLayoutVSPos3DColor, m_crVertexShader3DPosColor_VS, new[]{
				new InputElement("POSITION", 0, Format.R32G32B32_Float, 0, 0),
                new InputElement("COLOR", 0, Format.B8G8R8A8_UNorm, 12 , 0),
			}, "m_inputLayoutVSPos3DColor");

			UpdateInputLayout(ref m_inputLayoutVSPos3DWithNormalColor, m_crVertexShader3D_VS, new[]{
                new InputElement("POSITION", 0, Format.R32G32B32_Float, 0, 0),
				new InputElement("NORMAL", 0, Format.R32G32B32_Float, 12, 0),
				new InputElement("COLOR",	0, Format.B8G8R8A8_UNorm, 12 + 12, 0),
			}, "m_inputLayoutVSPos3DWithNormalColor");

			// This vertex shader is compiled only to check the layout signature, and its bytecode
			// is then disposed. The shader object itself is not created here.
			var contourMapShaderCompiled = GetShaderFromResource(shaderFileName, "VSBasicNmVcContourMapValue", "vs_4_0");
			UpdateInputLayout(ref m_inputLayoutVSPos3DWithNormalValue, contourMapShaderCompiled, new[]{
				new InputElement("POSITION", 0, Format.R32G32B32_Float, 0, 0),
				new InputElement("NORMAL", 0, Format.R32G32B32_Float, 12, 0),
				new InputElement("PSIZE", 0, Format.R32_Float, 12 + 12, 0),
			}, "m_inputLayoutVSPos3DWithNormalValue");
			contourMapShaderCompiled.Dispose();

			contourMapShaderCompiled = GetShaderFromResource(shaderFileName, "VSBasicContourMapValue", "vs_4_0");
			UpdateInputLayout(ref m_inputLayoutVSPos3DWithValue, contourMapShaderCompiled, new[]{
				new InputElement("POSITION", 0, Format.R32G32B32_Float, 0, 0),
				new InputElement("PSIZE", 0, Format.R32_Float, 12, 0),
			}, "m_inputLayoutVSPos3DWithValue");
			contourMapShaderCompiled.Dispose();
			contourMapShaderCompiled = null;

			UpdateInputLayout(ref m_inputLayoutVSHairline, m_crVertexShader3DHairline_VS, new[]{
                new InputElement("POSITION", 0, Format.R32G32B32_Float, 0, 0),
			}, "m_inputLayoutVSHairline");

			// This layout relies on m_crVertexShader3D_VS_MaterialTex already holding compiled
			// bytecode at this point. TEXCOORD follows position, normal and color at 12 + 12 + 4 =
			// 28, making a 36-byte vertex.
			UpdateInputLayout(ref m_inputLayoutVSPos3DColorTexture, m_crVertexShader3D_VS_MaterialTex, new[]{
                new InputElement("POSITION", 0, Format.R32G32B32_Float, 0, 0),
				new InputElement("NORMAL", 0, Format.R32G32B32_Float, 12, 0),
				new InputElement("COLOR",	0, Format.B8G8R8A8_UNorm, 12 + 12, 0),
				new InputElement("TEXCOORD",0, Format.R32G32_Float, 12 + 12 + 4, 0)
			}, "m_inputLayoutVSPos3DColorTexture");

			// Same vertex layout as the material-texture one, plus per-instance position, color
			// and a 2D size in slots 1 to 3.
			UpdateInputLayout(ref m_inputLayoutVSPosColorInstanced3DFor2DShapes, m_crVertexShader_VSInstanced3DFor2DShapes, new[]{
				new InputElement("POSITION", 0, Format.R32G32B32_Float, 0, 0),
                new InputElement("NORMAL", 0, Format.R32G32B32_Float, 12, 0),
				new InputElement("COLOR", 0, Format.B8G8R8A8_UNorm, 12 + 12, 0),
                new InputElement("TEXCOORD", 0, Format.R32G32_Float, 12 + 12 + 4, 0),

				new InputElement("INSTANCEPOS", 0, Format.R32G32B32_Float,		0,	1,		InputClassification.PerInstanceData, 1),
				new InputElement("INSTANCECOLOR", 0, Format.B8G8R8A8_UNorm,		0,	2,		InputClassification.PerInstanceData, 1),
				new InputElement("INSTANCESIZE", 0, Format.R32G32_Float,		0,	3,		InputClassification.PerInstanceData, 1)
			}, "m_inputLayoutVSPosColorInstanced3D");

			// The normal follows the three position floats at offset 3 * 4 = 12 bytes. The
			// bytecode comes from m_crVertexShader3D_VS_Volume, which must already be set.
			UpdateInputLayout(ref m_inputLayoutVSVolume, m_crVertexShader3D_VS_Volume, new[]{
				new InputElement("POSITION", 0, Format.R32G32B32_Float, 0, 0),
				new InputElement("NORMAL", 0, Format.R32G32B32_Float, sizeof(float) * 3, 0)
			}, "m_inputLayoutVSVolume");

            // Each vertex is a single float, making a stream of 4-byte values.
            UpdateInputLayout(ref m_inputLayoutFloat, m_crVertexShaderFloatArray, new[] { new InputElement("POSITION", 0, Format.R32_Float, 0, 0) }, "m_inputLayoutFloat");

			UpdateInputLayout(ref m_inputLayoutFloatPoint, m_crVertexShaderOFXY, new[]{
				new InputElement("POSITION", 0, Format.R32G32_Float, 0, 0)
			}, "m_inputLayoutFloatPoint");


			//Set all render states for the device:
			UpdateRenderStates();

			//Setup constant buffers
			//constant buffer for 3D clipping and coloring
            m_bufferClipPlanes = new ClipPlanes_buffer();
		    // A clip-plane mask of 0 has no bits set, so 3D clipping starts with no plane chosen.
		    m_i3DClipPlaneMask = 0;

		
			//D3D Internal 3D rendering: matrix buffer for 3Dshape rendering

			m_bufferPerObject3D = new ConstantBufferPer3DObject_buffer();
			// The per-object 3D constant buffer is filled in after its container is created; this
			// is the last setup step before success.
			Initialize3DBufferPerObject();

			return true;

			// Every failure path lands here, so the objects built so far are released and the
			// engine is left without a device. The caller gets false and can read m_InitException.
			errorHandler:
			DisposeObjects();
			return false;
		}
	}
}
#pragma warning restore 169

/*
 * Sets up the Direct3D 11 device for a Windows Forms UserControl. It resets the engine's counters
 * and state and picks a DXGI adapter according to the GPU preference. It then reduces the
 * anti-aliasing sample count to one the device supports and creates the device, its immediate
 * context and, unless headless, a swap chain on the control's window. Most device-phase failures
 * record an exception in m_listExceptionsOfDeviceTest, call Clean and return false, while an
 * exception during adapter enumeration is rethrown to the caller. Once the device exists, it
 * builds anti-aliasing render targets, shaders, input layouts and state objects; every one of
 * these needs m_iDevice, and each input layout needs the bytecode of its vertex shader, so
 * compilation results are kept in m_cres fields.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using ElvaRo.RenderingEngine;
using ElvaRo.WinForms.Charting;
using SharpDX;
using SharpDX.D3DCompiler;
using SharpDX.DXGI;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.Mathematics.Interop;

namespace Render
{
    internal partial class DirectX11RenderingEngine : RenderingEngineBase, IRenderingDevice
    {
        /// <summary>
        /// Init DirectX device and resources
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public override bool InitializeDevice(object objControl, EngineRenderOptions RenderOptions)
        {
            base.InitializeDevice(objControl, RenderOptions);

            // The device type counts as Automatic only when RendererDevice holds its enum default;
            // any other value, Hardware included, is Explicit.
            m_rendererDeviceType = RenderOptions.RendererDevice == default(EngineRendererDevice) ? RenderDeviceType.Automatic : RenderDeviceType.Explicit;
            m_GPUPreference = RenderOptions.GPUPreference;
            // Counts how many times initialization has run on this engine; unlike the frame count
            // and memory usage below, it is never reset here.
            m_iInitializeCount++;
            m_uiFrameCount = 0;
            m_llCurrentGPUMemoryUsage = 0;
            // Count and Quality later become the swap chain's SampleDescription, so they start at
            // zero until the multisample check fills them in.
            m_StateCurrentlySet.Count = 0;
            m_StateCurrentlySet.Quality = 0;
            // An adapter kept from an earlier initialization is released before a new one is
            // chosen; m_currentAdapter is reassigned later in this method.
            SafeDispose(ref m_currentAdapter);
            m_frameStatistics.MaxSamples = 100;
            m_listExceptionsOfDeviceTest = new List<Exception>();
            // Setup exceptions are collected only when the caller asks for the test and the engine
            // also allows it; both must be true.
            m_bCollectDeviceSetupExceptions = RenderOptions.DeviceSetupExceptionInfoTest && m_bDeviceSetupExceptionsAllowed;
            bool bD3D11Debug = false;
            // When single-threaded rendering is forced, bAllowTexturePacking is false and the
            // device is later created with DeviceCreationFlags.SingleThreaded.
            bool bAllowTexturePacking = !RenderingEngineSettings.ForceSingleThreaded;
            // These SharpDX Configuration switches are static and process-wide, so they affect
            // every SharpDX object in the process, not just this engine's.
            Configuration.EnableReleaseOnFinalizer = false;
            Configuration.EnableObjectTracking = false;
            Configuration.EnableTrackingReleaseOnFinalizer = false;
            // Clean runs before any new resource is created so that nothing from a previous device
            // survives into this one.
            Clean();
            m_blendStateDesc = default(BlendStateDescription);

			// Rasterizer defaults: solid fill, back faces culled and depth clipping turned off;
			// the description is stored for later state creation.
			m_rasterizerStateDesc = default(RasterizerStateDescription);
            {
                m_rasterizerStateDesc.IsDepthClipEnabled = (RawBool)(false);
                m_rasterizerStateDesc.FillMode = FillMode.Solid;
                m_rasterizerStateDesc.CullMode = CullMode.Back;
            }

			// The runtime check runs only until it succeeds once; its error message is discarded
			// and only the boolean result is kept.
			if (!m_bRuntimeDLLAvailable)
            {
                string sLoadErrorMsg;
                m_bRuntimeDLLAvailable = ElvaRo.DirectXInit.InitDirectX(out sLoadErrorMsg, ElvaRo.DirectXInit.DxVersion.D3D11);
            }

            m_uiAntiAliasFactor = RenderOptions.AntiAliasFactor;
            m_bVSync = RenderOptions.VSync;
            m_bAllowMultipleInstances = RenderOptions.AllowMultipleInstances;
            m_bIsWPFControl = RenderOptions.IsWPFControl;
            m_bUseHardwareDevice = RenderOptions.RendererDevice == EngineRendererDevice.Hardware;
            m_fontsQuality = RenderOptions.FontsQuality;
            // Only a UserControl is accepted; its current size becomes the back-buffer size and
            // its window handle becomes the swap chain's output.
            m_uccParentControl = objControl as System.Windows.Forms.UserControl;
            if (m_uccParentControl != null)
            {
                m_iBackBufferW = m_uccParentControl.Width;
                m_iBackBufferH = m_uccParentControl.Height;
                m_parentHandle = m_uccParentControl.Handle;
            }
            else
            {
                // Any other control type, null included, ends setup with a recorded exception and
                // a false result.
                m_listExceptionsOfDeviceTest.Add(new Exception(
                    "DiagramBuilder.InitializeDirect3D: Type of parent control is not supported, this control must be an Windows Form UserControl."));
                Clean();
                return false;
            }

            // prepare adapter and swap chain descriptions
            Adapter uSelectedAdapter = null;
            // The swap chain mode always uses a refresh rate of 60/1.
            int iRefreshRate = 60;
            int iRefreshDen = 1;
            // BGRA 8-bit is used both for the swap chain mode and for the multisample quality
            // query, which matches the BgraSupport creation flag added below.
            m_bcfTextureFormatPreferred = Format.B8G8R8A8_UNorm;
            SafeDispose(ref m_dxgiFactory);
            // A fresh DXGI factory is created on every initialization after the old one is
            // disposed.
            m_dxgiFactory = new Factory1();
            // Adapter enumeration happens only for the hardware device; for the WARP device
            // uSelectedAdapter stays null and the device is created by driver type alone.
            if (m_bUseHardwareDevice)
            {
                // check bias for selecting high performance or low power adapter
                List<Adapter> listAll = null;
                try
                {
                    // With zero adapters this block is skipped entirely, listAll stays null, and
                    // the null check after the catch reports the failure.
                    int iAdapterCount = m_dxgiFactory.GetAdapterCount();
                    if (0 < iAdapterCount)
                    {
                        listAll = new List<Adapter>(iAdapterCount);
                        // Each enumerated adapter is either kept in listAll or, if the virtual
                        // display check flags it, disposed right away, so no adapter object leaks
                        // from this loop.
                        for (int i = 0; i < iAdapterCount; ++i)
                        {
                            Adapter a = m_dxgiFactory.GetAdapter(i);
                            bool bVirtualDisplayAdapter = CheckMicrosoftRemoteDesktopVirtualAdapter(
                                a.Description.VendorId, a.Description.DeviceId, a.Description.Description);
                            if (!bVirtualDisplayAdapter)
                            {
                                listAll.Add(a);
                            }
                            else
                            {
                                if (a != null)
                                {
                                    a.Dispose();
                                }
                            }
                        }

                        // If every adapter was filtered out as virtual, no GPU is left and setup
                        // fails.
                        if (listAll.Count <= 0)
                        {
                            m_listExceptionsOfDeviceTest.Add(new LanneRenDirectXRenderingEngineException(
                                EngineMessageType.RenderDeviceCreateFailed, "No adapter to use for rendering! Possible causes: specific GPU does not support DirectX 11, or our software failed to find matching GPU.", DateTime.Now, null));
                            Clean();
                            return false;
                        }

                        // The first adapter is captured before sorting so that it keeps its
                        // enumeration position; it is the choice for the default preference.
                        Adapter uLowPowerAdap = listAll[0];

                        // CompareAdapters orders the list; the low-power search scans from the
                        // front and the high-performance choice takes the last element, so the
                        // result depends on that ordering.
                        listAll.Sort(CompareAdapters);

                        // find first adapter with dedicated video memory for low-power..
                        if (m_GPUPreference == GPUPreference.PreferLowPowerGraphics)
                        {
                            // For the low-power preference, the first adapter in sorted order that
                            // reports nonzero dedicated video memory is chosen.
                            for (int i = 0; i < listAll.Count; ++i)
                            {
                                if (0UL < PointerSizeHelper.ToUInt64(listAll[i].Description.DedicatedVideoMemory) && uSelectedAdapter == null)
                                {
                                    uSelectedAdapter = listAll[i];
                                    break;
                                }
                            }
                        }

                        // Fallbacks: the default preference takes the first enumerated adapter and
                        // high performance takes the last sorted one; any other preference that
                        // found nothing leaves the adapter null.
                        if (uSelectedAdapter == null)
                        {
                            if (m_GPUPreference == default(GPUPreference))
                            {
                                uSelectedAdapter = uLowPowerAdap;
                            }
                            else if (m_GPUPreference == GPUPreference.PreferHighPerformanceGraphics)
                            {
                                uSelectedAdapter = listAll[listAll.Count - 1];
                            }
                        }

                        // A null adapter at this point means no preference rule matched, so setup
                        // fails.
                        if (uSelectedAdapter == null)
                        {
                            m_listExceptionsOfDeviceTest.Add(new Exception("No adapter for rendering was found when trying to init DirectX graphics engine."));
                            Clean();
                            return false;
                        }

                        // dispose all other adapters..
                        uLowPowerAdap = null;
                        for (int i = 0; i < listAll.Count; ++i)
                        {
                            if (listAll[i] != uSelectedAdapter && listAll[i] != null)
                            {
                                listAll[i].Dispose();
                            }
                        }

                        listAll.Clear();
                        // The dedicated video memory of the chosen adapter becomes the initial GPU
                        // memory usage figure.
                        m_llCurrentGPUMemoryUsage = uSelectedAdapter.Description.DedicatedVideoMemory;
                    }
                }
                catch (Exception)
                {
                    m_llCurrentGPUMemoryUsage = -1;
                    DisposeHelper.DisposeAll(listAll);
                    SafeDispose(ref m_dxgiFactory);
                    throw;
                }

                // Post-checks: a null adapter means no adapters were enumerated at all, and an
                // adapter with zero dedicated memory is rejected even if a preference rule picked
                // it.
                bool bAdapterErr = false;
                string sADStr = "rendering device (GPU or CPU)";
                if (uSelectedAdapter == null)
                {
                    m_listExceptionsOfDeviceTest.Add(new LanneRenDirectXRenderingEngineException(
                        EngineMessageType.RenderDeviceCreateFailed, String.Format(
                            "Found no {0} that would be compatible with LanneRen .NET DirectX Renderer.", sADStr), DateTime.Now, null));
                    bAdapterErr = true;
                }
                else if (uSelectedAdapter.Description.DedicatedVideoMemory == PointerSize.Zero)
                {
                    m_listExceptionsOfDeviceTest.Add(new LanneRenDirectXRenderingEngineException(
                        EngineMessageType.RenderDeviceCreateFailed, String.Format(
                            "Selected GPU {0} does not provide any video memory that would be needed for {1} to run on the GPU.", 
                            uSelectedAdapter.Description.Description, sADStr), DateTime.Now, null));
                    bAdapterErr = true;
                }

                // On either error the memory figure goes back to 0, and any adapter that exists is
                // disposed before setup fails.
                if (bAdapterErr)
                {
                    m_llCurrentGPUMemoryUsage = 0;
                    if (uSelectedAdapter == null)
                    {
                        Clean();
                        return false;
                    }
                    uSelectedAdapter.Dispose();
                    Clean();
                    return false;
                }
            }
            // Stays null for the WARP device, so every later use of m_currentAdapter is
            // null-checked.
            m_currentAdapter = uSelectedAdapter;
            // Reusing the anti-aliasing texture as a render target is allowed only when an adapter
            // exists and its vendor ID is none of the three listed; the WARP path always gets
            // false.
            m_bReusingAATextureAsRenderTargetSupported =
                m_currentAdapter != null &&
                (0x8086 != m_currentAdapter.Description.VendorId &&
                    0x8087 != m_currentAdapter.Description.VendorId && 0x10DE != m_currentAdapter.Description.VendorId);
            // The GPU description is filled only while it is still empty, so later initializations
            // keep the first description; WARP leaves it null and it becomes "None".
            if (String.IsNullOrEmpty(m_sGpuDescription))
            {
                if (m_currentAdapter != null)
                {
                    m_sGpuDescription = m_currentAdapter.Description.Description;
                    m_iVendorId = m_currentAdapter.Description.VendorId;
                }
                if (String.IsNullOrEmpty(m_sGpuDescription))
                {
                    m_sGpuDescription = "None";
                }
            }
            
            // Sample count rules: anything above 32 becomes 32 and a non-power of two is rounded
            // down. For example, 6 gives Log2(6)≈2.58, truncated to 2, so 2^2 = 4; 3 gives 2; 0
            // passes the power test since 0 & -1 is 0 and is then raised to 1.
            int iSampleCount = (int)m_uiAntiAliasFactor;
            if (32 < iSampleCount)
            {
                iSampleCount = 32;
            }
            if ((iSampleCount & (iSampleCount - 1)) != 0)
            {
                iSampleCount = (int)Math.Pow(2, (int)Math.Log(iSampleCount, 2));
            }
            if (iSampleCount <= 0)
            {
                iSampleCount = 1;
            }

            // The hardware driver is used only for the Hardware renderer option; every other
            // option runs on the WARP software rasterizer.
            SharpDX.Direct3D.DriverType dtDriverType = m_bUseHardwareDevice ? 
                SharpDX.Direct3D.DriverType.Hardware : SharpDX.Direct3D.DriverType.Warp;
            var dcfFlags = DeviceCreationFlags.BgraSupport;
            if (bD3D11Debug)
            {
                dcfFlags |= DeviceCreationFlags.Debug;
            }
            // With texture packing disallowed, the device is created single-threaded.
            if (!bAllowTexturePacking)
            {
                dcfFlags |= DeviceCreationFlags.SingleThreaded;
            }

            int iTotalTryCount = 0;

            // The state cache depends on the device, so it is dropped here and rebuilt only after
            // the device and its resources are ready.
            SafeDispose(ref m_stateCache);

            try
            {
                SharpDX.Direct3D11.Device dxDevice = null;
                try
                {
                    // For hardware with a chosen adapter, the adapter overload is used and the
                    // driver type comes from the adapter; otherwise the driver type overload
                    // creates the device, which is the WARP path.
                    if (m_currentAdapter != null && dtDriverType == SharpDX.Direct3D.DriverType.Hardware)
                    {
                        dxDevice = new SharpDX.Direct3D11.Device(m_currentAdapter, dcfFlags, m_FeatureLevels);
                    }
                    else
                    {
                        dxDevice = new SharpDX.Direct3D11.Device(dtDriverType, dcfFlags, m_FeatureLevels);
                    }
                }
                catch
                {
                    SafeDispose(ref dxDevice);
                    SafeDispose(ref m_dxgiFactory);
                    throw;
                }

                int iQuality = 0;
                // Halves the sample count until the device reports quality levels for it. For
                // example, 8 unsupported gives 4, then 2, then 1; if even 1 reports zero, it
                // halves to 0, is reset to 1 and iTotalTryCount reaches 1, which ends the loop.
                while (iQuality <= 0 && 0 < iSampleCount && iTotalTryCount < 1)
                {
                    iQuality = dxDevice.CheckMultisampleQualityLevels(m_bcfTextureFormatPreferred, iSampleCount);
                    if (iQuality <= 0)
                    {
                        iSampleCount /= 2;
                        if (iSampleCount < 1)
                        {
                            iSampleCount = 1;
                            ++iTotalTryCount;
                        }
                    }
                }
                // The sample count actually settled on replaces the requested anti-aliasing
                // factor, so later code sees the reduced value.
                m_uiAntiAliasFactor = (uint)iSampleCount;

                // Quality index 0 is stored with the chosen count; this pair becomes the swap
                // chain's sample description on the non-flip path.
                iQuality = 0;
                m_StateCurrentlySet.Count = iSampleCount;
                m_StateCurrentlySet.Quality = iQuality;

                // Dispose previously used device
                SafeDispose(ref m_iDeviceContext);
                SafeDispose(ref m_iSwapChain);
                SafeDispose(ref m_iDevice);

                // Setup new device
                m_iDevice = dxDevice;
                // A headless engine renders off-screen only, so it gets no swap chain and has no
                // window to present to.
                if (!m_bHeadless)
                {
                    System.Version os_vers = System.Environment.OSVersion.Version;
                    // Flip presentation is used only for a WPF host on OS version 6.2 or later,
                    // with major version 10 and up also accepted.
                    bool bUse_WpfFlip = m_bIsWPFControl && (10 <= os_vers.Major || 
                        (6 <= os_vers.Major && os_vers.Minor >= 2));

                    // Double-buffered, windowed swap chain at the control's size on its handle.
                    // The flip path forces one sample with quality 0, because flip-model swap
                    // chains cannot be multisampled; the discard path uses the sample description
                    // chosen above.
                    var dxgiSCDesc = new SwapChainDescription()
                        {
                            BufferCount = 2, 
                            ModeDescription = new ModeDescription(m_iBackBufferW, m_iBackBufferH, new Rational(iRefreshRate, iRefreshDen), m_bcfTextureFormatPreferred),
                            IsWindowed = (RawBool)(true),
                            OutputHandle = m_parentHandle,
                            SampleDescription = bUse_WpfFlip ? new SampleDescription(1, 0) : m_StateCurrentlySet,
                            SwapEffect = bUse_WpfFlip ? SwapEffect.FlipSequential : SwapEffect.Discard,
                            Usage = Usage.RenderTargetOutput,
                            Flags = SwapChainFlags.AllowModeSwitch
                        };
                    m_iSwapChain = new SwapChain(m_dxgiFactory, dxDevice, dxgiSCDesc);
                }
                if (m_iDevice != null)
                {
                    // The immediate context is taken from the device and later released by the
                    // SafeDispose calls above on the next initialization.
                    m_iDeviceContext = m_iDevice.ImmediateContext;
                }
            }
            catch (Exception excDX)
            {
                SafeDispose(ref uSelectedAdapter);

                var dxExc = excDX as SharpDXException;
                if (dxExc != null)
                {
                    // A SharpDX out-of-memory result is recorded with its short message; other
                    // SharpDX errors are recorded with the full exception text; non-SharpDX errors
                    // are recorded as a device creation failure.
                    if (dxExc.ResultCode == Result.OutOfMemory)
                    {
                        m_listExceptionsOfDeviceTest.Add(new LanneRenDirectXRenderingEngineException(
                            EngineMessageType.MemoryAllocationError, "DiagramBuilder.InitializeDirect3D: Not enough GPU memory. Details: " + excDX.Message, DateTime.Now, excDX));
                    }
                    else
                    {
                        m_listExceptionsOfDeviceTest.Add(new LanneRenDirectXRenderingEngineException(
                            EngineMessageType.MemoryAllocationError, String.Format(
                            "DiagramBuilder.InitializeDirect3D: Not enough GPU memory, this is a critical error and rendering cannot start. Additional detailed C# exception = {0}.", excDX.ToString()), DateTime.Now, excDX));
                    }
                }
                else
                {
                    m_listExceptionsOfDeviceTest.Add(new LanneRenDirectXRenderingEngineException(
                        EngineMessageType.RenderDeviceCreateFailed, "DiagramBuilder.InitializeDirect3D: Not enough GPU memory. Details: " + excDX.Message, DateTime.Now, excDX));
                }
                Clean();
                return false;
            }

            // Guards against a device that is still null without any exception having been thrown.
            if (m_iDevice == null)
            {
                m_listExceptionsOfDeviceTest.Add(new Exception("DiagramBuilder.InitializeDirect3D: DirectX graphics device is null."));
                Clean();
                return false;
            }

            // Records the feature level the device actually got from the m_FeatureLevels list.
            m_utilFeatureLevelCurrent = m_iDevice.FeatureLevel;

            try
            {
                // ignore Windows ALT + ENTER (shortcut to enter fullscreen mode)
            	if (!m_bHeadless)
				{
	                m_dxgiFactory.MakeWindowAssociation(m_parentHandle, WindowAssociationFlags.IgnoreAltEnter);
				}
				else
				{
                    if (m_dxgiFactory != null)
                    {
                        SafeDispose(ref m_dxgiFactory);
                    }
					m_dxgiFactory = new Factory1();
				}

                bool procMultithread, supportConcurrentResources;
                m_iDevice.CheckThreadingSupport(out procMultithread, out supportConcurrentResources);

                // Anti-aliasing render targets are sized from the back-buffer size through
                // CalcRenderTargetSize and need the device created above.
                Create_AA_RTs(CalcRenderTargetSize(this.m_iBackBufferW, this.m_iBackBufferH));

                // create new shaders if D3D device creation was a success
                if (!m_bContextAllocatedItemsAreSetup)
                {
                    LoadShaders();
                    if (m_bUseHardwareDevice && !m_bShadersLoaded)
                    {
                        m_listExceptionsOfDeviceTest.Add(new LanneRenDirectXRenderingEngineException(
                            EngineMessageType.RenderDeviceCreateFailed,
                            "DiagramBuilder.InitializeDirect3D: Shader compilation failed, this is a critical error and rendering cannot start.", DateTime.Now, null));
                        Clean();
                        return false;
                    }
                }
                // Buffer objects are created last in this block, after the render targets and
                // shaders.
                SetupNeededBufferObjects();
            }
            catch (NotImplementedException)
            {
                Clean();
                return false;
            }
            catch (Exception exc)
            {
                var sdxe = exc as SharpDXException;
                if (exc is CompilationException)
                {
                    m_listExceptionsOfDeviceTest.Add(new LanneRenDirectXRenderingEngineException(
                        EngineMessageType.ShaderLoadingFailed, "Cannot load some shaders used in rendering. Possible cause: software installation issue causing files missing or corrupted files.", DateTime.Now, null));
                }
                else if (sdxe != null && sdxe.ResultCode == Result.OutOfMemory)
                {
                    m_listExceptionsOfDeviceTest.Add(exc);
                }
                else
                {
                    m_listExceptionsOfDeviceTest.Add(new Exception(
                        "DiagramBuilder.SetupDevice: Error creating D3D11 device objects, this is critical error and rendering cannot take place! Additional C# exception=", exc));
                }
                Clean();
                return false;
            }

            // The state cache is rebuilt against the new device, and the flag below makes shader
            // resource views be set up again later.
            m_stateCache = new StateCache(this);
            m_bShaderResourceViewsSetup = false;

            var mVSShaderMode = ProfileType.ShaderModel4;
            ShaderFlags mShaderCompileFlags = ShaderFlags.None;
            // These four tessellation and output limits are turned into shader preprocessor
            // defines by CreateDefines and passed to every compile from resource.
            int[] oMaxTessFactorDefine = new int[]
            {
                DefaultMaxTessFactor,
                DefaultTFOLimit,
                DefaultOutputTerrainLimit,
                DefaultOutputSkirtLimit,
            };
            EffectFlags mEfFlags = EffectFlags.None;
            var uDefines = ProfileType.CreateDefines(oMaxTessFactorDefine);
            // Target profiles for pixel, vertex and geometry shaders; ProfileType.ShaderModel4 is
            // passed separately as the mode for every compile.
            string sPSShaderMode = "ps_5_0", sVSShaderMode = "vs_5_0", sGSShaderMode = "gs_5_0";

            // DEFAULT SHADERS
            m_cresBasic2DVS					= CompileShader(mVSShaderMode, EncodedStrings.Get(3781), sVSShaderMode);
            m_cresValue2DVS					= CompileShaderFromResource(mVSShaderMode, EncodedStrings.Get(3671), sVSShaderMode, mShaderCompileFlags, false, uDefines, mEfFlags);
            m_cresInstanced2DVS				= CompileShader(mVSShaderMode, EncodedStrings.Get(3676), sVSShaderMode);
            m_cresInstanced3DVS				= CompileShader(mVSShaderMode, EncodedStrings.Get(4532), sVSShaderMode);
            m_cresInstancedLit3DVS			= CompileShader(mVSShaderMode, EncodedStrings.Get(4507), sVSShaderMode);
            m_cresTextured2DVS				= CompileShader(mVSShaderMode, EncodedStrings.Get(4592), sVSShaderMode);
            m_cresTexturedInstanced2DVS		= CompileShader(mVSShaderMode, EncodedStrings.Get(4556), sVSShaderMode);
            m_cresOverlay2DVS				= CompileShader(mVSShaderMode, EncodedStrings.Get(4387), sVSShaderMode);
            m_cresDefaultPS					= CompileShader(mVSShaderMode, EncodedStrings.Get(4378), sPSShaderMode);
            m_cresColorPS					= CompileShaderFromResource(mVSShaderMode, EncodedStrings.Get(4427), sPSShaderMode, mShaderCompileFlags, false, uDefines, mEfFlags);
            m_cresTexturePS					= CompileShader(mVSShaderMode, EncodedStrings.Get(4276), sPSShaderMode);
            m_cresTextureAlphaPS			= CompileShader(mVSShaderMode, EncodedStrings.Get(4134), sPSShaderMode);
            m_cresTextPS					= CompileShader(mVSShaderMode, EncodedStrings.Get(4116), sPSShaderMode);
            m_cresLit3DVS					= CompileShaderFromResource(mVSShaderMode, EncodedStrings.Get(4107), sVSShaderMode, mShaderCompileFlags, false, uDefines, mEfFlags);
            m_cresLightingPS				= CompileShaderFromResource(mVSShaderMode, EncodedStrings.Get(5001), sPSShaderMode, mShaderCompileFlags, false, uDefines, mEfFlags);
            m_cresColored3DVS				= CompileShaderFromResource(mVSShaderMode, EncodedStrings.Get(4926), sVSShaderMode, mShaderCompileFlags, false, uDefines, mEfFlags);
            m_cresPosition3DVS				= CompileShaderFromResource(mVSShaderMode, EncodedStrings.Get(4768), sVSShaderMode, mShaderCompileFlags, false, uDefines, mEfFlags);
            m_cresOverlay3DVS				= CompileShader(mVSShaderMode, EncodedStrings.Get(4861), sVSShaderMode);
            m_cresScalarVS					= CompileShaderFromResource(mVSShaderMode, EncodedStrings.Get(4679), sVSShaderMode, mShaderCompileFlags, false, uDefines, mEfFlags);
            m_cresPalettePS					= CompileShader(mVSShaderMode, EncodedStrings.Get(5549), sPSShaderMode);
            m_cresPosition2DVS				= CompileShaderFromResource(mVSShaderMode, EncodedStrings.Get(5534), sVSShaderMode, mShaderCompileFlags, false, uDefines, mEfFlags);
            m_cresPaletteAlphaPS			= CompileShaderFromResource(mVSShaderMode, EncodedStrings.Get(5488), sPSShaderMode, mShaderCompileFlags, false, uDefines, mEfFlags);
            m_cresIntensityPS				= CompileShaderFromResource(mVSShaderMode, EncodedStrings.Get(5470), sPSShaderMode, mShaderCompileFlags, false, uDefines, mEfFlags);
            m_cresScreenVS					= CompileShaderFromResource(mVSShaderMode, EncodedStrings.Get(5302), sVSShaderMode, mShaderCompileFlags, false, uDefines, mEfFlags);
            // Runs after all compilation results above are assigned and before any shader object
            // is created from them.
            PrepareCompiledShaders();

            // Each shader object is created only when its field is null or disposed, so a repeated
            // initialization creates only the missing ones; casting a CompilationResult to byte[]
            // yields its bytecode.
            if (m_vsBasic2D == null || m_vsBasic2D.IsDisposed)
            {
                m_vsBasic2D = new VertexShader(m_iDevice, (byte[])m_cresBasic2DVS, null);
                m_vsBasic2D.DebugName = EncodedStrings.Get(3781);
            }
            if (m_vsValue2D == null || m_vsValue2D.IsDisposed)
            {
                m_vsValue2D = new VertexShader(m_iDevice, (byte[])m_cresValue2DVS, null);
                m_vsValue2D.DebugName = EncodedStrings.Get(3671);
            }
            if (m_vsInstanced2D == null || m_vsInstanced2D.IsDisposed)
            {
                m_vsInstanced2D = new VertexShader(m_iDevice, (byte[])m_cresInstanced2DVS, null);
                m_vsInstanced2D.DebugName = EncodedStrings.Get(5345);
            }
            if (m_vsInstanced3D == null || m_vsInstanced3D.IsDisposed)
            {
                m_vsInstanced3D = new VertexShader(m_iDevice, (byte[])m_cresInstanced3DVS, null);
                m_vsInstanced3D.DebugName = EncodedStrings.Get(5140);
            }
            if (m_psDefault == null || m_psDefault.IsDisposed)
            {
                m_psDefault = new PixelShader(m_iDevice, (byte[])m_cresDefaultPS, null);
                m_psDefault.DebugName = EncodedStrings.Get(4378);
            }
            // The stencil and clear pixel shaders go through the CreatePixelShader helper, which
            // takes the source name and compile settings rather than a precompiled result.
            CreatePixelShader(EncodedStrings.Get(5126), ref m_psStencil, mVSShaderMode, sPSShaderMode, mShaderCompileFlags, uDefines);
            CreatePixelShader(EncodedStrings.Get(5235), ref m_psClear, mVSShaderMode, sPSShaderMode, mShaderCompileFlags, uDefines);
            if (m_vsTextured2D == null || m_vsTextured2D.IsDisposed)
            {
                m_vsTextured2D = new VertexShader(m_iDevice, (byte[])m_cresTextured2DVS, null);
                m_vsTextured2D.DebugName = EncodedStrings.Get(4592);
            }
            if (m_vsTexturedInstanced2D == null || m_vsTexturedInstanced2D.IsDisposed)
            {
                m_vsTexturedInstanced2D = new VertexShader(m_iDevice, (byte[])m_cresTexturedInstanced2DVS, null);
                m_vsTexturedInstanced2D.DebugName = EncodedStrings.Get(4556);
            }
            if (m_vsOverlay2D == null || m_vsOverlay2D.IsDisposed)
            {
                m_vsOverlay2D = new VertexShader(m_iDevice, (byte[])m_cresOverlay2DVS, null);
                m_vsOverlay2D.DebugName = EncodedStrings.Get(4387);
            }
            if (m_psTexture == null || m_psTexture.IsDisposed)
            {
                m_psTexture = new PixelShader(m_iDevice, (byte[])m_cresTexturePS, null);
                m_psTexture.DebugName = EncodedStrings.Get(4276);
            }
            if (m_psTextureAlpha == null || m_psTextureAlpha.IsDisposed)
            {
                m_psTextureAlpha = new PixelShader(m_iDevice, (byte[])m_cresTextureAlphaPS, null);
                m_psTextureAlpha.DebugName = EncodedStrings.Get(4134);
            }
            if (m_psColor == null || m_psColor.IsDisposed)
            {
                m_psColor = new PixelShader(m_iDevice, (byte[])m_cresColorPS, null);
                m_psColor.DebugName = EncodedStrings.Get(4427);
            }
            if (m_psLighting == null || m_psLighting.IsDisposed)
            {
                m_psLighting = new PixelShader(m_iDevice, (byte[])m_cresLightingPS, null);
                m_psLighting.DebugName = EncodedStrings.Get(6118);
            }
            if (m_psText == null || m_psText.IsDisposed)
            {
                m_psText = new PixelShader(m_iDevice, (byte[])m_cresTextPS, null);
                m_psText.DebugName = EncodedStrings.Get(4116);
            }
            if (m_vsLit3D == null || m_vsLit3D.IsDisposed)
            {
                m_vsLit3D = new VertexShader(m_iDevice, (byte[])m_cresLit3DVS, null);
                m_vsLit3D.DebugName = EncodedStrings.Get(4107);
            }
            if (m_vsColored3D == null || m_vsColored3D.IsDisposed)
            {
                m_vsColored3D = new VertexShader(m_iDevice, (byte[])m_cresColored3DVS, null);
                m_vsColored3D.DebugName = EncodedStrings.Get(4926);
            }
            if (m_vsPosition3D == null || m_vsPosition3D.IsDisposed)
            {
                m_vsPosition3D = new VertexShader(m_iDevice, (byte[])m_cresPosition3DVS, null);
                m_vsPosition3D.DebugName = EncodedStrings.Get(4768);
            }
            if (m_vsInstancedLit3D == null || m_vsInstancedLit3D.IsDisposed)
            {
                m_vsInstancedLit3D = new VertexShader(m_iDevice, (byte[])m_cresInstancedLit3DVS, null);
                m_vsInstancedLit3D.DebugName = EncodedStrings.Get(4507);
            }
            if (m_vsScalar == null || m_vsScalar.IsDisposed)
            {
                m_vsScalar = new VertexShader(m_iDevice, (byte[])m_cresScalarVS, null);
                m_vsScalar.DebugName = EncodedStrings.Get(4679);
            }
            if (m_vsScreen == null || m_vsScreen.IsDisposed)
            {
                m_vsScreen = new VertexShader(m_iDevice, (byte[])m_cresScreenVS, null);
                m_vsScreen.DebugName = EncodedStrings.Get(5302);
            }
            if (m_psPalette == null || m_psPalette.IsDisposed)
            {
                m_psPalette = new PixelShader(m_iDevice, (byte[])m_cresPalettePS, null);
                m_psPalette.DebugName = EncodedStrings.Get(5549);
            }
            if (m_psPaletteAlpha == null || m_psPaletteAlpha.IsDisposed)
            {
                m_psPaletteAlpha = new PixelShader(m_iDevice, (byte[])m_cresPaletteAlphaPS, null);
                m_psPaletteAlpha.DebugName = EncodedStrings.Get(5488);
            }
            if (m_psIntensity == null || m_psIntensity.IsDisposed)
            {
                m_psIntensity = new PixelShader(m_iDevice, (byte[])m_cresIntensityPS, null);
                m_psIntensity.DebugName = EncodedStrings.Get(5470);
            }
            if (m_vsPosition2D == null || m_vsPosition2D.IsDisposed)
            {
                m_vsPosition2D = new VertexShader(m_iDevice, (byte[])m_cresPosition2DVS, null);
                m_vsPosition2D.DebugName = EncodedStrings.Get(5534);
            }
            if (m_vsOverlay3D == null || m_vsOverlay3D.IsDisposed)
            {
                m_vsOverlay3D = new VertexShader(m_iDevice, (byte[])m_cresOverlay3DVS, null);
                m_vsOverlay3D.DebugName = EncodedStrings.Get(4861);
            }

            // GEOMETRY SHADERS
            if (m_gsLineList == null || m_gsLineList.IsDisposed)
            {
                if (m_cresLineListGS == null)
                {
                    m_cresLineListGS = CompileShaderFromResource(mVSShaderMode, EncodedStrings.Get(5892), sGSShaderMode, mShaderCompileFlags, false, uDefines, mEfFlags);
                }
                m_gsLineList = new GeometryShader(m_iDevice, (byte[])m_cresLineListGS, null);
                m_gsLineList.DebugName = EncodedStrings.Get(5892);
            }
            if (m_gsLineStrip == null || m_gsLineStrip.IsDisposed)
            {
                if (m_cresLineStripGS == null)
                {
                    m_cresLineStripGS = CompileShaderFromResource(mVSShaderMode, EncodedStrings.Get(5879), sGSShaderMode, mShaderCompileFlags, false, uDefines, mEfFlags);
                }
                m_gsLineStrip = new GeometryShader(m_iDevice, (byte[])m_cresLineStripGS, null);
                m_gsLineStrip.DebugName = EncodedStrings.Get(5879);
            }
            if (m_gsWideLineList == null || m_gsWideLineList.IsDisposed)
            {
                if (m_cresWideLineListGS == null)
                {
                    m_cresWideLineListGS = CompileShaderFromResource(mVSShaderMode, EncodedStrings.Get(5837), sGSShaderMode, ShaderFlags.OptimizationLevel3, false, uDefines, mEfFlags);
                }
                m_gsWideLineList = new GeometryShader(m_iDevice, (byte[])m_cresWideLineListGS, null);
                m_gsWideLineList.DebugName = EncodedStrings.Get(5837);
            }
            if (m_gsWideLineStrip == null || m_gsWideLineStrip.IsDisposed)
            {
                if (m_cresWideLineStripGS == null)
                {
                    m_cresWideLineStripGS = CompileShaderFromResource(mVSShaderMode, EncodedStrings.Get(5652), sGSShaderMode, ShaderFlags.OptimizationLevel3, false, uDefines, mEfFlags);
                }
                m_gsWideLineStrip = new GeometryShader(m_iDevice, (byte[])m_cresWideLineStripGS, null);
                m_gsWideLineStrip.DebugName = EncodedStrings.Get(5652);
            }
            if (m_gsPointList == null || m_gsPointList.IsDisposed)
            {
                if (m_cresPointListGS == null)
                {
                    m_cresPointListGS = CompileShaderFromResource(mVSShaderMode, EncodedStrings.Get(5722), sGSShaderMode, ShaderFlags.OptimizationLevel3, false, uDefines, mEfFlags);
                }
                m_gsPointList = new GeometryShader(m_iDevice, (byte[])m_cresPointListGS, null);
                m_gsPointList.DebugName = EncodedStrings.Get(5722);
            }
            if (m_gsPointSprite == null || m_gsPointSprite.IsDisposed)
            {
                if (m_cresPointSpriteGS == null)
                {
                    m_cresPointSpriteGS = CompileShaderFromResource(mVSShaderMode, EncodedStrings.Get(6643), sGSShaderMode, ShaderFlags.OptimizationLevel3, false, uDefines, mEfFlags);
                }
                m_gsPointSprite = new GeometryShader(m_iDevice, (byte[])m_cresPointSpriteGS, null);
                m_gsPointSprite.DebugName = EncodedStrings.Get(6643);
            }
            if (m_gsBarList == null || m_gsBarList.IsDisposed)
            {
                if (m_cresBarListGS == null)
                {
                    m_cresBarListGS = CompileShaderFromResource(mVSShaderMode, EncodedStrings.Get(6202), sGSShaderMode, ShaderFlags.OptimizationLevel3, false, uDefines, mEfFlags);
                }
                m_gsBarList = new GeometryShader(m_iDevice, (byte[])m_cresBarListGS, null);
                m_gsBarList.DebugName = EncodedStrings.Get(6202);
            }
            if (m_gsMeshBorder == null || m_gsMeshBorder.IsDisposed)
            {
                if (m_cresMeshBorderGS == null)
                {
                    m_cresMeshBorderGS = CompileShaderFromResource(mVSShaderMode, EncodedStrings.Get(7164), sGSShaderMode, mShaderCompileFlags, false, uDefines, mEfFlags);
                }
                m_gsMeshBorder = new GeometryShader(m_iDevice, (byte[])m_cresMeshBorderGS, null);
                m_gsMeshBorder.DebugName = EncodedStrings.Get(7164);
            }
            if (m_gsMeshBorderWarped == null || m_gsMeshBorderWarped.IsDisposed)
            {
                // This geometry shader's cached result is recompiled when it is null or disposed.
                if (m_cresMeshBorderWarpedGS == null || m_cresMeshBorderWarpedGS.IsDisposed)
                {
                    m_cresMeshBorderWarpedGS = CompileShaderFromResource(mVSShaderMode, EncodedStrings.Get(7108), sGSShaderMode, mShaderCompileFlags, false, uDefines, mEfFlags);
                }
                m_gsMeshBorderWarped = new GeometryShader(m_iDevice, (byte[])m_cresMeshBorderWarpedGS, null);
                m_gsMeshBorderWarped.DebugName = EncodedStrings.Get(7108);
            }
            if (m_gsClipper == null || m_gsClipper.IsDisposed)
            {
                // The clipper's bytecode is compiled each time the shader is missing, and the
                // result is disposed right after creation instead of being cached.
                CompilationResult csClipperGS = CompileShaderFromResource(mVSShaderMode, EncodedStrings.Get(6954), sGSShaderMode, mShaderCompileFlags, false, uDefines, mEfFlags);
                m_gsClipper = new GeometryShader(m_iDevice, (byte[])csClipperGS, null);
                m_gsClipper.DebugName = EncodedStrings.Get(6954);
                csClipperGS.Dispose();
            }

            // INPUT LAYOUTS
            CreateInputLayout(ref m_ilTextured2D, m_cresTextured2DVS, new[]
                {
                    new InputElement(EncodedStrings.Get(6914), 0, Format.R32G32_Float, 0, 0),
                    new InputElement(EncodedStrings.Get(6923), 0, Format.B8G8R8A8_UNorm, 8, 0),
                    new InputElement(EncodedStrings.Get(6923), 1, Format.R32G32_Float, 12, 0)
                }, EncodedStrings.Get(7024));
            // The fourth element comes from slot 1 at offset 0 as per-instance data with step rate
            // 1, so it advances once per instance instead of per vertex.
            CreateInputLayout(ref m_ilTexturedInstanced2D, m_cresTexturedInstanced2DVS, new[]
                {
                    new InputElement(EncodedStrings.Get(6914), 0, Format.R32G32_Float, 0, 0),
                    new InputElement(EncodedStrings.Get(6923), 0, Format.B8G8R8A8_UNorm, 8, 0),
                    new InputElement(EncodedStrings.Get(6923), 1, Format.R32G32_Float, 12, 0),
                    new InputElement(EncodedStrings.Get(6923), 2, Format.R32G32_Float, 0, 1, InputClassification.PerInstanceData, 1)
                }, EncodedStrings.Get(6837));
            CreateInputLayout(ref m_ilBasic2D, m_cresBasic2DVS, new[]
                {
                    new InputElement(EncodedStrings.Get(6914), 0, Format.R32G32_Float, 0, 0),
                    new InputElement(EncodedStrings.Get(6923), 0, Format.B8G8R8A8_UNorm, 8, 0)
                }, EncodedStrings.Get(6718));
            CreateInputLayout(ref m_ilValue2D, m_cresValue2DVS, new[]
                {
                    new InputElement(EncodedStrings.Get(6914), 0, Format.R32G32_Float, 0, 0),
                    new InputElement(EncodedStrings.Get(6923), 0, Format.R32_Float, 8, 0)
                }, EncodedStrings.Get(7475));
            // Instanced 2D drawing reads per-vertex data from slot 0, plus two per-instance
            // streams in slots 1 and 2, each starting at offset 0.
            CreateInputLayout(ref m_ilInstanced2D, m_cresInstanced2DVS, new[]
                {
                    new InputElement(EncodedStrings.Get(6914), 0, Format.R32G32_Float, 0, 0),
                    new InputElement(EncodedStrings.Get(6923), 0, Format.B8G8R8A8_UNorm, 8, 0),
                    new InputElement(EncodedStrings.Get(7467), 0, Format.R32G32_Float, 0, 1, InputClassification.PerInstanceData, 1),
                    new InputElement(EncodedStrings.Get(7447), 0, Format.B8G8R8A8_UNorm, 0, 2, InputClassification.PerInstanceData, 1)
                }, EncodedStrings.Get(7427));
            // 3D vertices are 12-byte positions, normals at 12 and colors at 24; three
            // per-instance streams occupy slots 1 to 3.
            CreateInputLayout(ref m_ilInstanced3D, m_cresInstanced3DVS, new[]
                {
                    new InputElement(EncodedStrings.Get(6914), 0, Format.R32G32B32_Float, 0, 0),
                    new InputElement(EncodedStrings.Get(7372), 0, Format.R32G32B32_Float, 12, 0),
                    new InputElement(EncodedStrings.Get(7223), 0, Format.B8G8R8A8_UNorm, 24, 0),
                    new InputElement(EncodedStrings.Get(7467), 0, Format.R32G32B32_Float, 0, 1, InputClassification.PerInstanceData, 1),
                    new InputElement(EncodedStrings.Get(7225), 0, Format.B8G8R8A8_UNorm, 0, 2, InputClassification.PerInstanceData, 1),
                    new InputElement(EncodedStrings.Get(7211), 0, Format.R32G32B32_Float, 0, 3, InputClassification.PerInstanceData, 1)
                }, EncodedStrings.Get(7188));
            CreateInputLayout(ref m_ilColored3D, m_cresColored3DVS, new[]
                {
                    new InputElement(EncodedStrings.Get(6914), 0, Format.R32G32B32_Float, 0, 0),
                    new InputElement(EncodedStrings.Get(7223), 0, Format.B8G8R8A8_UNorm, 12, 0)
                }, EncodedStrings.Get(8190));
            CreateInputLayout(ref m_ilLit3D, m_cresLit3DVS, new[]
                {
                    new InputElement(EncodedStrings.Get(6914), 0, Format.R32G32B32_Float, 0, 0),
                    new InputElement(EncodedStrings.Get(7372), 0, Format.R32G32B32_Float, 12, 0),
                    new InputElement(EncodedStrings.Get(7223), 0, Format.B8G8R8A8_UNorm, 24, 0)
                }, EncodedStrings.Get(8148));
            // This layout's bytecode comes from a vertex shader compiled only for validation; the
            // result is disposed once the layout exists, and the variable is reused for the next
            // layout.
            CompilationResult crLayoutSource = CompileShader(mVSShaderMode, EncodedStrings.Get(7992), sVSShaderMode);
            CreateInputLayout(ref m_ilLitValue3D, crLayoutSource, new[]
                {
                    new InputElement(EncodedStrings.Get(6914), 0, Format.R32G32B32_Float, 0, 0),
                    new InputElement(EncodedStrings.Get(7372), 0, Format.R32G32B32_Float, 12, 0),
                    new InputElement(EncodedStrings.Get(6923), 0, Format.R32_Float, 24, 0)
                }, EncodedStrings.Get(7949));
            crLayoutSource.Dispose();
            crLayoutSource = CompileShader(mVSShaderMode, EncodedStrings.Get(7930), sVSShaderMode);
            CreateInputLayout(ref m_ilValue3D, crLayoutSource, new[]
                {
                    new InputElement(EncodedStrings.Get(6914), 0, Format.R32G32B32_Float, 0, 0),
                    new InputElement(EncodedStrings.Get(6923), 0, Format.R32_Float, 12, 0)
                }, EncodedStrings.Get(7705));
            crLayoutSource.Dispose();
            CreateInputLayout(ref m_ilPosition3D, m_cresPosition3DVS, new[]
                {
                    new InputElement(EncodedStrings.Get(6914), 0, Format.R32G32B32_Float, 0, 0)
                }, EncodedStrings.Get(8612));
            // The texture coordinate sits at 28, right after the 4-byte color at 24 that follows
            // two 12-byte vectors.
            CreateInputLayout(ref m_ilLitTextured3D, m_cresLitTextured3DVS, new[]
                {
                    new InputElement(EncodedStrings.Get(6914), 0, Format.R32G32B32_Float, 0, 0),
                    new InputElement(EncodedStrings.Get(7372), 0, Format.R32G32B32_Float, 12, 0),
                    new InputElement(EncodedStrings.Get(7223), 0, Format.B8G8R8A8_UNorm, 24, 0),
                    new InputElement(EncodedStrings.Get(6923), 0, Format.R32G32_Float, 28, 0)
                }, EncodedStrings.Get(8640));
            // Same per-vertex data as the textured lit layout, plus per-instance data in slots 1
            // to 3; the slot 3 element is two floats here, compared with three in the instanced 3D
            // layout.
            CreateInputLayout(ref m_ilInstancedLit3D, m_cresInstancedLit3DVS, new[]
                {
                    new InputElement(EncodedStrings.Get(6914), 0, Format.R32G32B32_Float, 0, 0),
                    new InputElement(EncodedStrings.Get(7372), 0, Format.R32G32B32_Float, 12, 0),
                    new InputElement(EncodedStrings.Get(7223), 0, Format.B8G8R8A8_UNorm, 24, 0),
                    new InputElement(EncodedStrings.Get(6923), 0, Format.R32G32_Float, 28, 0),
                    new InputElement(EncodedStrings.Get(7467), 0, Format.R32G32B32_Float, 0, 1, InputClassification.PerInstanceData, 1),
                    new InputElement(EncodedStrings.Get(7225), 0, Format.B8G8R8A8_UNorm, 0, 2, InputClassification.PerInstanceData, 1),
                    new InputElement(EncodedStrings.Get(7211), 0, Format.R32G32_Float, 0, 3, InputClassification.PerInstanceData, 1)
                }, EncodedStrings.Get(8215));
            CreateInputLayout(ref m_ilNormal3D, m_cresNormal3DVS, new[]
                {
                    new InputElement(EncodedStrings.Get(6914), 0, Format.R32G32B32_Float, 0, 0),
                    new InputElement(EncodedStrings.Get(7372), 0, Format.R32G32B32_Float, 12, 0)
                }, EncodedStrings.Get(9129));
            // The scalar and 2D position layouts each have a single element at offset 0 in slot 0.
            CreateInputLayout(ref m_ilScalar, m_cresScalarVS, new[]
                {
                    new InputElement(EncodedStrings.Get(6914), 0, Format.R32_Float, 0, 0)
                }, EncodedStrings.Get(8932));
            CreateInputLayout(ref m_ilPosition2D, m_cresPosition2DVS, new[]
                {
                    new InputElement(EncodedStrings.Get(6914), 0, Format.R32G32_Float, 0, 0)
                }, EncodedStrings.Get(8730));
            // Each using block compiles one series shader, creates both the vertex shader and its
            // input layout from the same bytecode, and disposes the compilation result on exit.
            using (CompilationResult crSeriesValue = CompileShader(mVSShaderMode, EncodedStrings.Get(9402), sVSShaderMode))
            {
                CreateVertexShader(EncodedStrings.Get(9402), crSeriesValue, ref m_vsSeriesValue);
                CreateInputLayout(ref m_ilSeriesValue, crSeriesValue, new[]
                    {
                        new InputElement(EncodedStrings.Get(6914), 0, Format.R32G32_Float, 0, 0),
                        new InputElement(EncodedStrings.Get(6923), 0, Format.R32_Float, 8, 0)
                    }, EncodedStrings.Get(9243));
            }
            using (CompilationResult crSeriesColorValue = CompileShader(mVSShaderMode, EncodedStrings.Get(9340), sVSShaderMode))
            {
                CreateVertexShader(EncodedStrings.Get(9402), crSeriesColorValue, ref m_vsSeriesColorValue);
                CreateInputLayout(ref m_ilSeriesColorValue, crSeriesColorValue, new[]
                    {
                        new InputElement(EncodedStrings.Get(6914), 0, Format.R32G32_Float, 0, 0),
                        new InputElement(EncodedStrings.Get(6923), 0, Format.B8G8R8A8_UNorm, 8, 0),
                        new InputElement(EncodedStrings.Get(6923), 1, Format.R32_Float, 12, 0)
                    }, EncodedStrings.Get(10178));
            }
            using (CompilationResult crSeriesRange = CompileShader(mVSShaderMode, EncodedStrings.Get(10052), sVSShaderMode))
            {
                CreateVertexShader(EncodedStrings.Get(10052), crSeriesRange, ref m_vsSeriesRange);
                // Range vertices carry a 2D position followed by two separate floats at offsets 8
                // and 12.
                CreateInputLayout(ref m_ilSeriesRange, crSeriesRange, new[]
                    {
                        new InputElement(EncodedStrings.Get(6914), 0, Format.R32G32_Float, 0, 0),
                        new InputElement(EncodedStrings.Get(6923), 0, Format.R32_Float, 8, 0),
                        new InputElement(EncodedStrings.Get(6923), 1, Format.R32_Float, 12, 0)
                    }, EncodedStrings.Get(10586));
            }
            using (CompilationResult crSeriesRangeEx = CompileShaderFromResource(mVSShaderMode, EncodedStrings.Get(10429), sVSShaderMode, mShaderCompileFlags, false, uDefines, mEfFlags))
            {
                CreateVertexShader(EncodedStrings.Get(10429), crSeriesRangeEx, ref m_vsSeriesRangeEx);
                CreateInputLayout(ref m_ilSeriesRangeEx, crSeriesRangeEx, new[]
                    {
                        new InputElement(EncodedStrings.Get(6914), 0, Format.R32G32_Float, 0, 0),
                        new InputElement(EncodedStrings.Get(6923), 0, Format.R32_Float, 8, 0),
                        new InputElement(EncodedStrings.Get(6923), 1, Format.R32_Float, 12, 0)
                    }, EncodedStrings.Get(10396));
            }
            using (CompilationResult crSeriesColorRange = CompileShaderFromResource(mVSShaderMode, EncodedStrings.Get(10491), sVSShaderMode, mShaderCompileFlags, false, uDefines, mEfFlags))
            {
                CreateVertexShader(EncodedStrings.Get(10491), crSeriesColorRange, ref m_vsSeriesColorRange);
                // Color-range vertices take 20 bytes: position 8, color 4, then two floats at 12
                // and 16.
                CreateInputLayout(ref m_ilSeriesColorRange, crSeriesColorRange, new[]
                    {
                        new InputElement(EncodedStrings.Get(6914), 0, Format.R32G32_Float, 0, 0),
                        new InputElement(EncodedStrings.Get(6923), 0, Format.B8G8R8A8_UNorm, 8, 0),
                        new InputElement(EncodedStrings.Get(6923), 1, Format.R32_Float, 12, 0),
                        new InputElement(EncodedStrings.Get(6923), 2, Format.R32_Float, 16, 0)
                    }, EncodedStrings.Get(10253));
            }
            // State objects are created last, after all shaders. Bound resources, the snapshot and
            // the pipeline are then reset so the first frame sets every state from scratch.
            CreateStateObjects();
            Array.Clear(m_boundShaderResources, 0, m_boundShaderResources.Length);
            m_iBoundResourceCount = 0;
            m_currentRenderState = default(RenderStateSnapshot);
            ResetPipelineState();
            return true;
        }
    }
}

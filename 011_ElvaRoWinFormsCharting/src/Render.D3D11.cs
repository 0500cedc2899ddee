/*
 * Brings up the Direct3D 11 rendering engine for a WinForms chart control. It resets per-session
 * state and, when the GDI-compatibility method is selected, enumerates DXGI adapters and picks one
 * by GPU preference. It then clamps the anti-alias sample count to one the device accepts and
 * creates the device, swap chain and immediate context. Finally it compiles the shaders and builds
 * the input layouts, default states and constant buffers. Each `return false` first records its
 * failure in m_alExceptions and calls ReleaseRasterObject, although two catch blocks rethrow after
 * disposing the factory. Draw code in the rest of the partial class relies on these fields, so
 * this method must succeed before anything is rendered.
 */
using SharpDX;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using SharpDX.D3DCompiler;
using ElvaRo.RenderingEngine;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// DirectX 11 implementation of rendering engine.
    /// </summary>
    internal partial class D3D11Renderer : RenderingEngineBase, IDirectXRenderingEngine
    {
        /// <summary>
        /// Initialize engine.
        /// </summary>
        /// <param name="parentControl"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        [HandleProcessCorruptedStateExceptions]
        public override bool Initialize(object parentControl, InitializeParameters parameters)
        {
            // The base class runs first and its result is ignored. Whether this method returns
            // true depends only on the steps below.
            base.Initialize(parentControl, parameters);
            // Only the GDI-compatibility rendering method maps to a hardware graphics device type.
            // Every other method is recorded as WARP.
            m_rendererDeviceType = parameters.RenderingMethod == RenderingMethod.GDICompatibility ? RendererDeviceType.Directx11Graphics : RendererDeviceType.Directx11Warp;
            // The GPU preference is only consulted while an adapter is being chosen in
            // GDI-compatibility mode. In WARP mode it has no effect.
            m_preferedGPU = parameters.PreferedGPU;
            // Incremented on every call, including calls that later fail or throw.
            m_trackFrameForDeviceLost++;
            m_uiFrameCount = 0;
            m_renderMemoryOccupied = 0;

            // Clears the stored multisample description. The anti-alias probe below refills it
            // before the swap chain is described.
            m_storedNonExistingResolutionOptions.Count = 0;
            m_storedNonExistingResolutionOptions.Quality = 0;
            // Any adapter held from a previous call is released here. The field is reassigned once
            // the new adapter has been chosen further down.
            RenderingEngineBase.SafeDispose(ref m_adapter);
            m_antialiasState.SelectedLevel = 100;
            m_alExceptions = new List<Exception>();
            // Headless mode needs both the caller's request and environment support. If either is
            // false the engine runs with a window.
            m_headlessSupportedMode = parameters.Headless && m_headlessSupportedByEnv;
            bool debugEngine = false;
            // When the fallback rasterizer is not needed, the device is later created with the
            // SingleThreaded flag. Such a device must then only be used from one thread.
            bool useFallbackRasterizer = !ChartTools.ScatterRenderingEngineUsagePossible;
            // These SharpDX Configuration settings are process-wide static switches, so they
            // affect every SharpDX object in the process. Wrappers that are finalized without
            // Dispose release their COM object, and object tracking stays off.
            Configuration.EnableReleaseOnFinalizer = true;
            Configuration.EnableObjectTracking = false;
            Configuration.EnableTrackingReleaseOnFinalizer = false;
            // ReleaseRasterObject runs here and before each `return false` below. The engine is
            // therefore emptied both at the start and on every path that reports failure.
            ReleaseRasterObject();

            // The blend description is left at its defaults. The rasterizer description uses solid
            // fill with back-face culling and no depth clipping.
            m_blendStateDesc = new BlendStateDescription();
            m_smoothingStateDesc = new RasterizerStateDescription();
            m_smoothingStateDesc.IsDepthClipEnabled = false;
            m_smoothingStateDesc.FillMode = FillMode.Solid;
            m_smoothingStateDesc.CullMode = CullMode.Back;

            // InitDirectX is retried on every Initialize call until it succeeds once. The flag
            // only becomes true on success, and the returned message is discarded.
            if (!m_dxInitReferenced)
            {
                string message;
                m_dxInitReferenced = ElvaRo.DirectXInit.InitDirectX(out message, DirectXInit.DxVersion.IDX11_1);
            }

            // The requested anti-alias factor is stored raw here. Later it is replaced by the
            // clamped sample count that the device actually supports.
            m_uiAntiAliasFactor = parameters.AntiAliasFactor;
            m_bVSync = parameters.AwaitVerticalSync;
            m_D2DRenderingAA = parameters.EnableAA;
            m_bIsWPFControl = parameters.IsWpfControl;
            // This flag drives the whole hardware path: adapter enumeration, the Hardware driver
            // type and the explicit adapter passed to the device.
            m_bGDICompatibility = parameters.RenderingMethod == RenderingMethod.GDICompatibility;
            m_fontsQuality = parameters.Quality;

            // Only a UserControl parent is accepted. A null parent or any other type takes the
            // else branch, logs a message and fails.
            m_parentControl = parentControl as UserControl;
            if (m_parentControl != null)
            {
                // The back buffer size is the control size scaled by the DPI factor and truncated.
                // For example, a 400x300 control with factor 1.5 gives 600x450.
                m_iBackBufferW = (int)(((Control)m_parentControl).Width * m_sizeDpiFactor.Width);
                m_iBackBufferH = (int)(((Control)m_parentControl).Height * m_sizeDpiFactor.Height);
                // Reading Control.Handle creates the window handle if it does not exist yet. The
                // handle is later used for the swap chain and the window association.
                m_parentHandle = ((Control)m_parentControl).Handle;
            }
            else
            {
                m_alExceptions.Add(new Exception(Localization.DirectX11ParentIsNotControl));
                ReleaseRasterObject();
                return false;
            }

            Adapter adapter = null;
            // The swap chain mode is described with a 60/1 refresh rational.
            int iFPS = 60;
            const int refreshPeriod = 1;
            // The BGRA 8-bit format is used both for the multisample probe and for the swap chain
            // back buffer. Keeping them the same means the probed sample counts apply to the
            // buffer actually created.
            m_MSAASupportedFormat = Format.B8G8R8A8_UNorm;

            // A fresh DXGI factory is created on every call. Any factory left from a previous
            // initialization is disposed first.
            RenderingEngineBase.SafeDispose(ref m_factory);
            m_factory = new Factory1();

            // Adapters are only enumerated in GDI-compatibility mode. Otherwise adapter stays null
            // and the device is created from the WARP driver type alone.
            if (m_bGDICompatibility)
            {
                List<Adapter> listCandidateDevices = null;

                try
                {
                    // With zero adapters this whole block is skipped. adapter then stays null, and
                    // the null check further down reports the failure.
                    if (0 < m_factory.GetAdapterCount())
                    {
                        listCandidateDevices = new List<Adapter>(m_factory.GetAdapterCount());
                        for (int i = 0; i < m_factory.GetAdapterCount(); i++)
                        {
                            // Every adapter obtained here must be disposed. Excluded ones are
                            // released immediately, and the rest are released after selection
                            // unless chosen.
                            Adapter chosenAdapter = m_factory.GetAdapter(i);
                            //Ignore any known render devices that are software based.
                            if (ExcludeDevice(chosenAdapter.Description.VendorId, chosenAdapter.Description.DeviceId, chosenAdapter.Description.Description))
                            { chosenAdapter?.Dispose(); continue; }
                            listCandidateDevices.Add(chosenAdapter);
                        }

                        // Every adapter was excluded, so initialization fails without a device.
                        if (listCandidateDevices.Count <= 0)
                        {
                            m_alExceptions.Add(new LcException(ElvaRo.WinForms.Charting.EngineMessageType.RenderDeviceCreateFailed, Localization.ScatterEng_FailedToFindDesktopGPU, DateTime.Now, null));
                            ReleaseRasterObject();
                            return false;
                        }

                        // The first non-excluded adapter in enumeration order is saved before
                        // sorting. AutoSelect therefore keeps enumeration order rather than the
                        // memory order.
                        Adapter defaultAdapter = listCandidateDevices[0];

                        // The sort decides which adapters the low-power and high-performance
                        // branches see first. High performance takes the last element after
                        // sorting.
                        listCandidateDevices.Sort(CompareAdaptersByMemory);
                        // Low power takes the first adapter in sorted order that reports nonzero
                        // dedicated video memory. For example, with sorted values of 0, 128 MB and
                        // 4 GB, the 128 MB adapter is chosen.
                        if (m_preferedGPU == GPUPreference.PreferLowPowerGraphics)
                        {
                            for (int i = 0; i < listCandidateDevices.Count; i++)
                            {
                                if (0UL < PointerSizeConverter.ToUInt64(listCandidateDevices[i].Description.DedicatedVideoMemory) && adapter == null)
                                {
                                    adapter = listCandidateDevices[i];
                                    break;
                                }
                            }
                        }

                        // Fallback choice when low power found nothing or another preference is
                        // set. AutoSelect uses the saved first adapter and high performance the
                        // last sorted one. A low-power request with no adapter reporting memory
                        // leaves adapter null.
                        if (adapter == null)
                        {
                            if (m_preferedGPU == GPUPreference.AutoSelect)
                            {
                                adapter = defaultAdapter;
                            }
                            else if (m_preferedGPU == GPUPreference.PreferHighPerformanceGraphics)
                            {
                                //Get first high memory device since sorted in ascending order
                                adapter = listCandidateDevices[listCandidateDevices.Count - 1];
                            }
                        }

                        // No adapter matched the preference, so a message is logged and
                        // initialization fails.
                        if (adapter == null)
                        {
                            m_alExceptions.Add(new Exception(Localization.ScatterEng_FailedToFindDedicatedGPU));
                            ReleaseRasterObject();
                            return false;
                        }

                        // Every candidate except the chosen adapter is disposed. The chosen one is
                        // kept and later stored in m_adapter.
                        foreach (var adapt in listCandidateDevices)
                        {
                            if (adapt != adapter)
                                adapt?.Dispose();
                        }

                        listCandidateDevices.Clear();

                        // Records the chosen adapter's dedicated video memory, converted to a
                        // signed long.
                        m_renderMemoryOccupied = (long)adapter.Description.DedicatedVideoMemory;
                    }
                }
                catch (Exception)
                {
                    // -1 marks a failed enumeration. Candidates and the factory are released and
                    // the exception is rethrown to the caller instead of turning into `return
                    // false`.
                    m_renderMemoryOccupied = -1;
                    DisposeHelper.DisposeAll(listCandidateDevices);
                    RenderingEngineBase.SafeDispose(ref m_factory);
                    throw;
                }

                // Second validation of the choice. Either no adapter was found at all, or the
                // chosen one reports zero dedicated memory, which can happen with AutoSelect or
                // high performance. Both messages include the localized auto-select hint.
                bool errIssued = false;
                string useAuto = Localization.UseAutoSelectGpuRenderingEngine;
                if (adapter == null)
                {
                    m_alExceptions.Add(new LcException(ElvaRo.WinForms.Charting.EngineMessageType.RenderDeviceCreateFailed, string.Format(Localization.DirectX11FailedToFindDeviceAdapterForDriverType, useAuto), DateTime.Now, null));
                    errIssued = true;
                }
                else if (adapter.Description.DedicatedVideoMemory == PointerSize.Zero)
                {
                    m_alExceptions.Add(new LcException(ElvaRo.WinForms.Charting.EngineMessageType.RenderDeviceCreateFailed, string.Format(Localization.DirectX11AdapterFailsReportedMinimumMemBytesRestricted, adapter.Description.Description, useAuto), DateTime.Now, null));
                    errIssued = true;
                }

                if (errIssued)
                {
                    // The adapter is disposed here because it has not yet been stored in
                    // m_adapter. The memory figure is reset to 0.
                    m_renderMemoryOccupied = 0;
                    if (adapter != null)
                    { adapter.Dispose(); }
                    ReleaseRasterObject();
                    return false;
                }
            }

            // m_adapter takes the chosen adapter. In WARP mode this is null.
            m_adapter = adapter;
            // Reusing the anti-alias texture as a render target is enabled only when an adapter
            // exists and its vendor ID is not one of the three listed. With WARP there is no
            // adapter, so it is always off.
            m_bReusingAATextureAsRenderTargetSupported = m_adapter != null
                && 0x8086 != m_adapter.Description.VendorId
                && 0x8087 != m_adapter.Description.VendorId
                && 0x10DE != m_adapter.Description.VendorId;

            // The description is only filled while it is still empty, so a value from an earlier
            // initialization is kept. The vendor ID is set only together with it, and the
            // localized unknown text is used when no adapter or description exists.
            if (string.IsNullOrEmpty(m_adapterDescription))
            {
                if (adapter != null)
                {
                    m_adapterDescription = adapter.Description.Description;
                    m_iVendorId = adapter.Description.VendorId;
                }
                if (string.IsNullOrEmpty(m_adapterDescription))
                {
                    m_adapterDescription = Localization.UnknownAdapterDescription;
                }
            }

            // Works on a signed copy so that halving and the checks against zero below behave
            // simply.
            int uiTempAAFactor = (int)m_uiAntiAliasFactor;

            //limit number of samples to supported maximum
            if (uiTempAAFactor > 32)
            {
                uiTempAAFactor = 32;
            }

            //find out prev. power of 2 if desired number of samples is not a power of two 
            if ((uiTempAAFactor & (uiTempAAFactor - 1)) != 0)
            {
                // Rounds down to the previous power of two. For 12, log2 is about 3.58, which
                // truncates to 3 and gives 8. For 24 the result is 16.
                uiTempAAFactor = (int)Math.Pow(2.0, (double)(int)Math.Log(uiTempAAFactor, 2.0));
            }

            // range check for valid values
            if (uiTempAAFactor <= 0)
            {
                // A requested factor of 0 passes the power-of-two test, since 0 & -1 is 0, and
                // ends here as 1, meaning a single sample.
                uiTempAAFactor = 1;
            }

            // The driver type is Hardware only in GDI-compatibility mode and WARP otherwise. BGRA
            // support is always requested, and the Debug flag is added only when debugEngine is
            // set.
            DriverType driverType = m_bGDICompatibility ? DriverType.Hardware : DriverType.Warp;
            DeviceCreationFlags selectedCreationFlags = DeviceCreationFlags.BgraSupport;
            if (debugEngine)
            {
                selectedCreationFlags |= DeviceCreationFlags.Debug;
            }
            if (!useFallbackRasterizer)
            {
                selectedCreationFlags |= DeviceCreationFlags.SingleThreaded;
            }

            int fallback = 0;
            // The state manager is released now and only recreated after the device and its render
            // target are set up.
            RenderingEngineBase.SafeDispose(ref m_stateManager);

            try
            {
                SharpDX.Direct3D11.Device tempDevice = null;
                try
                {
                    // An explicit adapter is used only with the hardware driver. WARP is created
                    // by driver type alone, and m_FL supplies the feature levels tried in both
                    // cases.
                    if (adapter != null && driverType == DriverType.Hardware)
                    {
                        tempDevice = new SharpDX.Direct3D11.Device(adapter, selectedCreationFlags, m_FL);
                    }
                    else
                    {
                        tempDevice = new SharpDX.Direct3D11.Device(driverType, selectedCreationFlags, m_FL);
                    }
                }
                catch
                {
                    // The partially created device and the factory are released before rethrowing.
                    // The enclosing catch then logs the error, releases the engine and returns
                    // false.
                    RenderingEngineBase.SafeDispose(ref tempDevice);
                    RenderingEngineBase.SafeDispose(ref m_factory);
                    throw;
                }

                // Halves the sample count until the device reports at least one quality level. For
                // example, a request of 8 on a device that only supports 4 gives 8 with no levels,
                // then 4, which succeeds.
                int qualityLevels = 0;
                while (qualityLevels <= 0 && 0 < uiTempAAFactor && fallback < 1)
                {
                    qualityLevels = tempDevice.CheckMultisampleQualityLevels(m_MSAASupportedFormat, uiTempAAFactor);

                    if (qualityLevels <= 0)
                    {
                        uiTempAAFactor = uiTempAAFactor / 2;
                        // Dropping below 1 resets the count to 1 and sets fallback, which ends the
                        // loop even if 1 sample reports no levels. The loop therefore cannot spin
                        // forever.
                        if (uiTempAAFactor < 1)
                        {
                            uiTempAAFactor = 1;
                            fallback += 1;
                        }
                    }
                }

                // Stores the negotiated sample count, so later code reads the count actually in
                // use rather than the requested one.
                m_uiAntiAliasFactor = (uint)uiTempAAFactor;
                qualityLevels = 0;

                // The multisample description uses the negotiated count with quality index 0.
                // Index 0 is valid for any count that reported at least one level.
                m_storedNonExistingResolutionOptions.Count = uiTempAAFactor;
                m_storedNonExistingResolutionOptions.Quality = qualityLevels;

                // The old context, swap chain and device are released in that order before the new
                // device replaces them.
                RenderingEngineBase.SafeDispose(ref m_renderingContext);
                RenderingEngineBase.SafeDispose(ref m_swapChain);
                RenderingEngineBase.SafeDispose(ref m_device);
                m_device = tempDevice;

                // Headless mode creates no swap chain. Rendering then depends on the offscreen
                // path set up later.
                if (false == m_bHeadless)
                {
                    // Two windowed buffers with the discard swap effect, which allows the
                    // multisampled description from the probe. The back buffer uses the DPI-scaled
                    // size.
                    SwapChainDescription swapChain = new SwapChainDescription
                    {
                        BufferCount = 2,
                        ModeDescription = new ModeDescription(m_iBackBufferW, m_iBackBufferH, new Rational(iFPS, refreshPeriod), m_MSAASupportedFormat),
                        IsWindowed = true,
                        OutputHandle = m_parentHandle,
                        SampleDescription = m_storedNonExistingResolutionOptions,
                        SwapEffect = SwapEffect.Discard,
                        Usage = Usage.RenderTargetOutput,
                        Flags = SwapChainFlags.AllowModeSwitch,
                    };

                    m_swapChain = new SharpDX.DXGI.SwapChain(m_factory, tempDevice, swapChain);
                }

                if (m_device != null)
                {
                    // The immediate context of the new device becomes the rendering context used
                    // for drawing.
                    m_renderingContext = m_device.ImmediateContext;
                }
            }
            catch (Exception error)
            {
                RenderingEngineBase.SafeDispose(ref adapter);

                // SharpDX errors are logged as memory allocation errors, with a dedicated message
                // for the out-of-memory HRESULT. Any other exception is logged as a device
                // creation failure.
                SharpDXException hresult = error as SharpDXException;

                if (hresult != null)
                {
                    if (hresult.ResultCode == SharpDX.Result.OutOfMemory.Result)
                    {
                        m_alExceptions.Add(new LcException(EngineMessageType.MemoryAllocationError, Localization.GpuOutOfMemoryLookingForStartTrace + error.Message, DateTime.Now, error));
                    }
                    else
                    {
                        m_alExceptions.Add(new LcException(EngineMessageType.MemoryAllocationError, string.Format(Localization.ScatterEngineGPUMemoryNotSufficient, error.ToString()), DateTime.Now, error));
                    }
                }
                else
                {
                    m_alExceptions.Add(new LcException(EngineMessageType.RenderDeviceCreateFailed, Localization.GpuOutOfMemoryLookingForStartTrace + error.Message, DateTime.Now, error));
                }
                ReleaseRasterObject();
                return false;
            }

            // Without a device only a message is logged, and execution falls through to the
            // release and `return false` at the end.
            if (m_device == null)
            {
                m_alExceptions.Add(new Exception(Localization.DXDeviceIsNull));
            }
            else
            {
                // Records the feature level the device was actually created with, chosen from the
                // m_FL list.
                m_deviceFeatureLevel = m_device.FeatureLevel;

                try
                {
                    if (false == m_bHeadless)
                    {
                        // IgnoreAltEnter stops DXGI from handling Alt+Enter for the parent window,
                        // so it does not switch the window to full screen.
                        m_factory.MakeWindowAssociation(m_parentHandle, WindowAssociationFlags.IgnoreAltEnter);
                    }
                    else
                    {
                        // In headless mode the factory is simply replaced with a new one, since no
                        // window association is needed.
                        if (m_factory != null)
                        { RenderingEngineBase.SafeDispose(ref m_factory); }
                        m_factory = new Factory1();
                    }
                    bool concurrencySupported, commandListSupported;
                    m_device.CheckThreadingSupport(out concurrencySupported, out commandListSupported);

                    // Backbuffer resources are rebuilt for the size RequiredBackbufferSize derives
                    // from the DPI-scaled width and height. This happens before the render target
                    // setup that follows.
                    ReCreate(RequiredBackbufferSize(m_iBackBufferW, m_iBackBufferH));

                    // The render target and back buffer are only set up for on-screen rendering.
                    // In GDI-compatibility mode, missing hardware render-target support is a hard
                    // failure rather than a fallback.
                    if (!m_bOffscreenRenderTarget)
                    {
                        SetupRenderTargetAndBackBuffer();
                        if (m_bGDICompatibility && !m_bHardwareRenderTargetSupported)
                        {
                            m_alExceptions.Add(new LcException(ElvaRo.WinForms.Charting.EngineMessageType.RenderDeviceCreateFailed, Localization.GraphicsCardDoesNotSupportWARPFallback, DateTime.Now, null));
                            ReleaseRasterObject();
                            return false;
                        }
                    }

                    // Catch order matters here. NotImplementedException fails silently with no
                    // message, shader compilation errors get a shader-model message, out-of-memory
                    // results are logged as they are, and everything else is wrapped with a
                    // shader-loading message.
                    RenderPassStart();
                }
                catch (System.NotImplementedException)
                {
                    ReleaseRasterObject();
                    return false;
                }
                catch (System.Exception error)
                {
                    SharpDXException hresult = error as SharpDXException;

                    if (error is SharpDX.CompilationException)
                    {
                        m_alExceptions.Add(new LcException(EngineMessageType.ShaderLoadingFailed, Localization.ShaderModelVersionIsNotSupportedShaderCompilationFailed, DateTime.Now, null));
                    }
                    else if (hresult != null && hresult.ResultCode == SharpDX.Result.OutOfMemory.Result)
                    {
                        m_alExceptions.Add(error);
                    }
                    else
                    {
                        m_alExceptions.Add(new Exception(Localization.DirectXFailedToLoadShader, error));
                    }

                    ReleaseRasterObject();
                    return false;
                }

                // The state manager is only created once device, swap chain and render target
                // setup have all succeeded.
                m_stateManager = new StateManager(this);

                m_d2dForce = false;

                string shaderModel = ShaderTools.ShaderModel;

                ShaderFlags shaderFlags = ShaderFlags.None;

                // The four anti-alias macro values become one shared macro set. Every
                // CompileShaderWithMacros call below uses this same set.
                ShaderMacro[] shaderMacroFinal = ShaderTools.ToShaderMacro(new int[] { m_iAaMacroValue1, m_iAaMacroValue2, m_iAaMacroValue3, m_iAaMacroValue4 });

                // Blobs are compiled on every call and kept in fields because the input layouts
                // below are validated against their signatures.
                hM_lineVertexShaderBlob = CompileShaderFromFile(shaderModel, Localization.ShaderFileLineVs, Localization.VsMainShaderEntryPoint);
                hM_lineAAVertexShaderBlob = CompileShaderWithMacros(shaderModel, Localization.ShaderFileLineAAVs, Localization.VsMainShaderEntryPoint, shaderFlags, false, shaderMacroFinal, EffectFlags.None);
                hM_lineInstancedVertexShaderBlob = CompileShaderFromFile(shaderModel, Localization.ShaderFileLineInstancedVs, Localization.VsMainShaderEntryPoint);
                hM_meshInstancedVertexShaderBlob = CompileShaderFromFile(shaderModel, Localization.ShaderFileMeshInstancedVs, Localization.VsMainShaderEntryPoint);
                hM_texturedMeshInstancedVertexShaderBlob = CompileShaderFromFile(shaderModel, Localization.ShaderFileTexturedMeshInstancedVs, Localization.VsMainShaderEntryPoint);
                hM_texturedVertexShaderBlob = CompileShaderFromFile(shaderModel, Localization.ShaderFileTexturedVs, Localization.VsMainShaderEntryPoint);
                hM_texturedInstancedVertexShaderBlob = CompileShaderFromFile(shaderModel, Localization.ShaderFileTexturedInstancedVs, Localization.VsMainShaderEntryPoint);
                hM_screenVertexShaderBlob = CompileShaderFromFile(shaderModel, Localization.ShaderFileScreenVs, Localization.VsMainShaderEntryPoint);
                hM_pixelShaderBlob = CompileShaderFromFile(shaderModel, Localization.ShaderFilePs, Localization.PsMainShaderEntryPoint);
                hM_pixelShaderAABlob = CompileShaderWithMacros(shaderModel, Localization.ShaderFileAAPs, Localization.PsMainShaderEntryPoint, shaderFlags, false, shaderMacroFinal, EffectFlags.None);
                hM_texturedPixelShaderBlob = CompileShaderFromFile(shaderModel, Localization.ShaderFileTexturedPs, Localization.PsMainShaderEntryPoint);
                hM_fontPixelShaderBlob = CompileShaderFromFile(shaderModel, Localization.ShaderFileFontPs, Localization.PsMainShaderEntryPoint);
                hM_meshVertexShaderBlob = CompileShaderWithMacros(shaderModel, Localization.ShaderFileMeshVs, Localization.VsMainShaderEntryPoint, shaderFlags, false, shaderMacroFinal, EffectFlags.None);
                hM_meshPixelShaderBlob = CompileShaderWithMacros(shaderModel, Localization.ShaderFileMeshPs, Localization.PsMainShaderEntryPoint, shaderFlags, false, shaderMacroFinal, EffectFlags.None);
                hM_colorVertexShaderBlob = CompileShaderWithMacros(shaderModel, Localization.ShaderFileColorVs, Localization.VsMainShaderEntryPoint, shaderFlags, false, shaderMacroFinal, EffectFlags.None);
                hM_positionVertexShaderBlob = CompileShaderWithMacros(shaderModel, Localization.ShaderFilePositionVs, Localization.VsMainShaderEntryPoint, shaderFlags, false, shaderMacroFinal, EffectFlags.None);
                hM_solidVertexShaderBlob = CompileShaderFromFile(shaderModel, Localization.ShaderFileSolidVs, Localization.VsMainShaderEntryPoint);
                hM_scalarVertexShaderBlob = CompileShaderWithMacros(shaderModel, Localization.ShaderFileScalarVs, Localization.VsMainShaderEntryPoint, shaderFlags, false, shaderMacroFinal, EffectFlags.None);
                hM_solidPixelShaderBlob = CompileShaderFromFile(shaderModel, Localization.ShaderFileSolidPs, Localization.PsMainShaderEntryPoint);
                hM_pointVertexShaderBlob = CompileShaderWithMacros(shaderModel, Localization.ShaderFilePointVs, Localization.VsMainShaderEntryPoint, shaderFlags, false, shaderMacroFinal, EffectFlags.None);
                hM_pointPixelShaderBlob = CompileShaderWithMacros(shaderModel, Localization.ShaderFilePointPs, Localization.PsMainShaderEntryPoint, shaderFlags, false, shaderMacroFinal, EffectFlags.None);
                hM_scalarPixelShaderBlob = CompileShaderWithMacros(shaderModel, Localization.ShaderFileScalarPs, Localization.PsMainShaderEntryPoint, shaderFlags, false, shaderMacroFinal, EffectFlags.None);
                CompileAuxiliaryShaders();

                // Each shader object is created from its blob only when the field is null or
                // disposed. A live object already in the field is kept as it is.
                if (hM_lineVertexShader == null || hM_lineVertexShader.IsDisposed)
                {
                    hM_lineVertexShader = new VertexShader(m_device, hM_lineVertexShaderBlob, null);
                    hM_lineVertexShader.DebugName = Localization.ShaderFileLineVs;
                }

                if (hM_solidVertexShader == null || hM_solidVertexShader.IsDisposed)
                {
                    hM_solidVertexShader = new VertexShader(m_device, hM_solidVertexShaderBlob, null);
                    hM_solidVertexShader.DebugName = Localization.ShaderFileSolidVs;
                }

                if (hM_lineAAVertexShader == null || hM_lineAAVertexShader.IsDisposed)
                {
                    hM_lineAAVertexShader = new VertexShader(m_device, hM_lineAAVertexShaderBlob, null);
                    hM_lineAAVertexShader.DebugName = Localization.ShaderFileLineAAVs;
                }

                if (hM_lineInstancedVertexShader == null || hM_lineInstancedVertexShader.IsDisposed)
                {
                    hM_lineInstancedVertexShader = new VertexShader(m_device, hM_lineInstancedVertexShaderBlob, null);
                    hM_lineInstancedVertexShader.DebugName = Localization.LineInstancedShaderName;
                }

                if (hM_meshInstancedVertexShader == null || hM_meshInstancedVertexShader.IsDisposed)
                {
                    hM_meshInstancedVertexShader = new VertexShader(m_device, hM_meshInstancedVertexShaderBlob, null);
                    hM_meshInstancedVertexShader.DebugName = Localization.MeshInstancedShaderName;
                }

                if (hM_pixelShader == null || hM_pixelShader.IsDisposed)
                {
                    hM_pixelShader = new PixelShader(m_device, hM_pixelShaderBlob, null);
                    hM_pixelShader.DebugName = Localization.ShaderFilePs;
                }

                if (hM_texturedVertexShader == null || hM_texturedVertexShader.IsDisposed)
                {
                    hM_texturedVertexShader = new VertexShader(m_device, hM_texturedVertexShaderBlob, null);
                    hM_texturedVertexShader.DebugName = Localization.ShaderFileTexturedVs;
                }

                if (hM_texturedInstancedVertexShader == null || hM_texturedInstancedVertexShader.IsDisposed)
                {
                    hM_texturedInstancedVertexShader = new VertexShader(m_device, hM_texturedInstancedVertexShaderBlob, null);
                    hM_texturedInstancedVertexShader.DebugName = Localization.ShaderFileTexturedInstancedVs;
                }

                if (hM_screenVertexShader == null || hM_screenVertexShader.IsDisposed)
                {
                    hM_screenVertexShader = new VertexShader(m_device, hM_screenVertexShaderBlob, null);
                    hM_screenVertexShader.DebugName = Localization.ShaderFileScreenVs;
                }

                if (hM_texturedPixelShader == null || hM_texturedPixelShader.IsDisposed)
                {
                    hM_texturedPixelShader = new PixelShader(m_device, hM_texturedPixelShaderBlob, null);
                    hM_texturedPixelShader.DebugName = Localization.ShaderFileTexturedPs;
                }

                if (hM_pixelShaderAA == null || hM_pixelShaderAA.IsDisposed)
                {
                    hM_pixelShaderAA = new PixelShader(m_device, hM_pixelShaderAABlob, null);
                    hM_pixelShaderAA.DebugName = Localization.ShaderFileAAPs;
                }

                if (hM_meshPixelShader == null || hM_meshPixelShader.IsDisposed)
                {
                    hM_meshPixelShader = new PixelShader(m_device, hM_meshPixelShaderBlob, null);
                    hM_meshPixelShader.DebugName = Localization.MeshPixelShaderName;
                }

                if (hM_fontPixelShader == null || hM_fontPixelShader.IsDisposed)
                {
                    hM_fontPixelShader = new PixelShader(m_device, hM_fontPixelShaderBlob, null);
                    hM_fontPixelShader.DebugName = Localization.ShaderFileFontPs;
                }

                if (hM_meshVertexShader == null || hM_meshVertexShader.IsDisposed)
                {
                    hM_meshVertexShader = new VertexShader(m_device, hM_meshVertexShaderBlob, null);
                    hM_meshVertexShader.DebugName = Localization.ShaderFileMeshVs;
                }

                if (hM_colorVertexShader == null || hM_colorVertexShader.IsDisposed)
                {
                    hM_colorVertexShader = new VertexShader(m_device, hM_colorVertexShaderBlob, null);
                    hM_colorVertexShader.DebugName = Localization.ShaderFileColorVs;
                }

                if (hM_positionVertexShader == null || hM_positionVertexShader.IsDisposed)
                {
                    hM_positionVertexShader = new VertexShader(m_device, hM_positionVertexShaderBlob, null);
                    hM_positionVertexShader.DebugName = Localization.ShaderFilePositionVs;
                }

                if (hM_texturedMeshInstancedVertexShader == null || hM_texturedMeshInstancedVertexShader.IsDisposed)
                {
                    hM_texturedMeshInstancedVertexShader = new VertexShader(m_device, hM_texturedMeshInstancedVertexShaderBlob, null);
                    hM_texturedMeshInstancedVertexShader.DebugName = Localization.ShaderFileTexturedMeshInstancedVs;
                }

                if (hM_scalarVertexShader == null || hM_scalarVertexShader.IsDisposed)
                {
                    hM_scalarVertexShader = new VertexShader(m_device, hM_scalarVertexShaderBlob, null);
                    hM_scalarVertexShader.DebugName = Localization.ShaderFileScalarVs;
                }

                if (hM_solidPixelShader == null || hM_solidPixelShader.IsDisposed)
                {
                    hM_solidPixelShader = new PixelShader(m_device, hM_solidPixelShaderBlob, null);
                    hM_solidPixelShader.DebugName = Localization.ShaderFileSolidPs;
                }

                if (hM_pointPixelShader == null || hM_pointPixelShader.IsDisposed)
                {
                    hM_pointPixelShader = new PixelShader(m_device, hM_pointPixelShaderBlob, null);
                    hM_pointPixelShader.DebugName = Localization.ShaderFilePointPs;
                }

                if (hM_scalarPixelShader == null || hM_scalarPixelShader.IsDisposed)
                {
                    hM_scalarPixelShader = new PixelShader(m_device, hM_scalarPixelShaderBlob, null);
                    hM_scalarPixelShader.DebugName = Localization.ShaderFileScalarPs;
                }

                if (hM_pointVertexShader == null || hM_pointVertexShader.IsDisposed)
                {
                    hM_pointVertexShader = new VertexShader(m_device, hM_pointVertexShaderBlob, null);
                    hM_pointVertexShader.DebugName = Localization.ShaderFilePointVs;
                }

                // A geometry shader blob is compiled only when its field is null, so a blob kept
                // from an earlier call is reused. The bar, bar-instanced, text, font and
                // font-instanced shaders use OptimizationLevel3, and the rest use the empty flags.
                if (hM_lineGeometryShader == null || hM_lineGeometryShader.IsDisposed)
                {
                    if (hM_lineGeometryShaderBlob == null)
                    {
                        hM_lineGeometryShaderBlob = CompileShaderWithMacros(shaderModel, Localization.ShaderFileLineGs, Localization.ScatterEngineShaderGeometryShaderEntryPoint, shaderFlags, false, shaderMacroFinal, EffectFlags.None);
                    }
                    hM_lineGeometryShader = new GeometryShader(m_device, hM_lineGeometryShaderBlob, null);
                    hM_lineGeometryShader.DebugName = Localization.ShaderFileLineGs;
                }

                if (hM_lineInstancedGeometryShader == null || hM_lineInstancedGeometryShader.IsDisposed)
                {
                    if (hM_lineInstancedGeometryShaderBlob == null)
                    {
                        hM_lineInstancedGeometryShaderBlob = CompileShaderWithMacros(shaderModel, Localization.ShaderFileLineInstancedGs, Localization.ScatterEngineShaderGeometryShaderEntryPoint, shaderFlags, false, shaderMacroFinal, EffectFlags.None);
                    }
                    hM_lineInstancedGeometryShader = new GeometryShader(m_device, hM_lineInstancedGeometryShaderBlob, null);
                    hM_lineInstancedGeometryShader.DebugName = Localization.ShaderFileLineInstancedGs;
                }

                if (hM_barGeometryShader == null || hM_barGeometryShader.IsDisposed)
                {
                    if (hM_barGeometryShaderBlob == null)
                    {
                        hM_barGeometryShaderBlob = CompileShaderWithMacros(shaderModel, Localization.ShaderFileBarGs, Localization.ScatterEngineShaderGeometryShaderEntryPoint, ShaderFlags.OptimizationLevel3, false, shaderMacroFinal, EffectFlags.None);
                    }
                    hM_barGeometryShader = new GeometryShader(m_device, hM_barGeometryShaderBlob, null);
                    hM_barGeometryShader.DebugName = Localization.ShaderFileBarGs;
                }

                if (hM_barInstancedGeometryShader == null || hM_barInstancedGeometryShader.IsDisposed)
                {
                    if (hM_barInstancedGeometryShaderBlob == null)
                    {
                        hM_barInstancedGeometryShaderBlob = CompileShaderWithMacros(shaderModel, Localization.ShaderFileBarInstancedGs, Localization.ScatterEngineShaderGeometryShaderEntryPoint, ShaderFlags.OptimizationLevel3, false, shaderMacroFinal, EffectFlags.None);
                    }
                    hM_barInstancedGeometryShader = new GeometryShader(m_device, hM_barInstancedGeometryShaderBlob, null);
                    hM_barInstancedGeometryShader.DebugName = Localization.ShaderFileBarInstancedGs;
                }

                if (hM_textGeometryShader == null || hM_textGeometryShader.IsDisposed)
                {
                    if (hM_textGeometryShaderBlob == null)
                    {
                        hM_textGeometryShaderBlob = CompileShaderWithMacros(shaderModel, Localization.ShaderFileTextGs, Localization.ScatterEngineShaderGeometryShaderEntryPoint, ShaderFlags.OptimizationLevel3, false, shaderMacroFinal, EffectFlags.None);
                    }
                    hM_textGeometryShader = new GeometryShader(m_device, hM_textGeometryShaderBlob, null);
                    hM_textGeometryShader.DebugName = Localization.ShaderFileTextGs;
                }

                if (hM_fontInstancedGeometryShader == null || hM_fontInstancedGeometryShader.IsDisposed)
                {
                    if (hM_fontInstancedGeometryShaderBlob == null)
                    {
                        hM_fontInstancedGeometryShaderBlob = CompileShaderWithMacros(shaderModel, Localization.ShaderFileFontInstancedGs, Localization.ScatterEngineShaderGeometryShaderEntryPoint, ShaderFlags.OptimizationLevel3, false, shaderMacroFinal, EffectFlags.None);
                    }
                    hM_fontInstancedGeometryShader = new GeometryShader(m_device, hM_fontInstancedGeometryShaderBlob, null);
                    hM_fontInstancedGeometryShader.DebugName = Localization.ShaderFileFontInstancedGs;
                }

                if (hM_fontGeometryShader == null || hM_fontGeometryShader.IsDisposed)
                {
                    if (hM_fontGeometryShaderBlob == null)
                    {
                        hM_fontGeometryShaderBlob = CompileShaderWithMacros(shaderModel, Localization.ShaderFileFontGs, Localization.ScatterEngineShaderGeometryShaderEntryPoint, ShaderFlags.OptimizationLevel3, false, shaderMacroFinal, EffectFlags.None);
                    }
                    hM_fontGeometryShader = new GeometryShader(m_device, hM_fontGeometryShaderBlob, null);
                    hM_fontGeometryShader.DebugName = Localization.ShaderFileFontGs;
                }

                if (hM_orientedGlyphGeometryShader == null || hM_orientedGlyphGeometryShader.IsDisposed)
                {
                    if (hM_orientedGlyphGeometryShaderBlob == null)
                    {
                        hM_orientedGlyphGeometryShaderBlob = CompileShaderWithMacros(shaderModel, Localization.ShaderFileOrientedGlyphGs, Localization.ScatterEngineShaderGeometryShaderEntryPoint, shaderFlags, false, shaderMacroFinal, EffectFlags.None);
                    }
                    hM_orientedGlyphGeometryShader = new GeometryShader(m_device, hM_orientedGlyphGeometryShaderBlob, null);
                    hM_orientedGlyphGeometryShader.DebugName = Localization.ShaderFileOrientedGlyphGs;
                }

                if (hM_pointGeometryShader == null || hM_pointGeometryShader.IsDisposed)
                {
                    // Unlike the other geometry shader blobs, the point blob is also recompiled
                    // when it has been disposed.
                    if (hM_pointGeometryShaderBlob == null || hM_pointGeometryShaderBlob.IsDisposed)
                    {
                        hM_pointGeometryShaderBlob = CompileShaderWithMacros(shaderModel, Localization.ShaderFilePointGs, Localization.ScatterEngineShaderGeometryShaderEntryPoint, shaderFlags, false, shaderMacroFinal, EffectFlags.None);
                    }
                    hM_pointGeometryShader = new GeometryShader(m_device, hM_pointGeometryShaderBlob, null);
                    hM_pointGeometryShader.DebugName = Localization.ShaderFilePointGs;
                }

                if (hM_identifierGeometryShader == null || hM_identifierGeometryShader.IsDisposed)
                {
                    // The identifier blob is a local that is disposed right after the shader is
                    // built, because no input layout uses its signature.
                    CompilationResult identifierShaderBlob = CompileShaderWithMacros(shaderModel, Localization.ShaderFileIdentifierGs, Localization.ScatterEngineShaderGeometryShaderEntryPoint, shaderFlags, false, shaderMacroFinal, EffectFlags.None);
                    hM_identifierGeometryShader = new GeometryShader(m_device, identifierShaderBlob, null);
                    hM_identifierGeometryShader.DebugName = Localization.ShaderFileIdentifierGs;
                    identifierShaderBlob.Dispose();
                }

                // Offsets are in bytes within slot 0. Position takes two floats (8 bytes), color 4
                // bytes at offset 8 and texcoord two floats at offset 12, so each vertex is 20
                // bytes.
                CreateInputLayout(ref hM_texturedLayout, hM_texturedVertexShaderBlob, new InputElement[]
                {
                    new InputElement(Localization.SemanticPosition, 0, Format.R32G32_Float, 0, 0),
                    new InputElement(Localization.SemanticColor, 0, Format.B8G8R8A8_UNorm, 8, 0),
                    new InputElement(Localization.SemanticTexCoord, 0, Format.R32G32_Float, 12, 0)
                }, Localization.TexturedInputLayout);

                // The second texcoord comes from slot 1 and is read once per instance with step
                // rate 1. The per-vertex data in slot 0 is laid out exactly as in the textured
                // layout.
                CreateInputLayout(ref hM_texturedInstancedLayout, hM_texturedInstancedVertexShaderBlob, new InputElement[]
                {
                    new InputElement(Localization.SemanticPosition, 0, Format.R32G32_Float, 0, 0),
                    new InputElement(Localization.SemanticColor, 0, Format.B8G8R8A8_UNorm, 8, 0),
                    new InputElement(Localization.SemanticTexCoord, 0, Format.R32G32_Float, 12, 0),
                    new InputElement(Localization.SemanticTexCoord, 1, Format.R32G32_Float, 0, 1, InputClassification.PerInstanceData, 1)
                }, Localization.TexturedInstancedInputLayout);

                CreateInputLayout(ref hM_lineLayout, hM_lineVertexShaderBlob, new InputElement[]
                {
                    new InputElement(Localization.SemanticPosition, 0, Format.R32G32_Float, 0, 0),
                    new InputElement(Localization.SemanticColor, 0, Format.B8G8R8A8_UNorm, 8, 0)
                }, Localization.LineInputLayout);

                // The anti-aliased line vertex carries a size float at offset 8 instead of a
                // color.
                CreateInputLayout(ref hM_lineAALayout, hM_lineAAVertexShaderBlob, new InputElement[]
                {
                    new InputElement(Localization.SemanticPosition, 0, Format.R32G32_Float, 0, 0),
                    new InputElement(Localization.SemanticSize, 0, Format.R32_Float, 8, 0)
                }, Localization.LineAAInputLayout);

                // Instance offset and instance color come from separate slots 1 and 2. Each starts
                // at offset 0 and advances once per instance.
                CreateInputLayout(ref hM_lineInstancedLayout, hM_lineInstancedVertexShaderBlob, new InputElement[]
                {
                    new InputElement(Localization.SemanticPosition, 0, Format.R32G32_Float, 0, 0),
                    new InputElement(Localization.SemanticColor, 0, Format.B8G8R8A8_UNorm, 8, 0),
                    new InputElement(Localization.SemanticInstanceOffset, 0, Format.R32G32_Float, 0, 1, InputClassification.PerInstanceData, 1),
                    new InputElement(Localization.SemanticInstanceColor, 0, Format.B8G8R8A8_UNorm, 0, 2, InputClassification.PerInstanceData, 1)
                }, Localization.LineInstancedInputLayout);

                // The per-vertex data holds a 12-byte position, a 12-byte normal at offset 12 and
                // color at offset 24, 28 bytes in all. Offset, tint and three-float scale each
                // come from their own per-instance slot, 1 to 3.
                CreateInputLayout(ref hM_meshInstancedLayout, hM_meshInstancedVertexShaderBlob, new InputElement[]
                {
                    new InputElement(Localization.SemanticPosition, 0, Format.R32G32B32_Float, 0, 0),
                    new InputElement(Localization.SemanticNormal, 0, Format.R32G32B32_Float, 12, 0),
                    new InputElement(Localization.SemanticColor, 0, Format.B8G8R8A8_UNorm, 24, 0),
                    new InputElement(Localization.SemanticInstanceOffset, 0, Format.R32G32B32_Float, 0, 1, InputClassification.PerInstanceData, 1),
                    new InputElement(Localization.SemanticInstanceTint, 0, Format.B8G8R8A8_UNorm, 0, 2, InputClassification.PerInstanceData, 1),
                    new InputElement(Localization.SemanticInstanceScale, 0, Format.R32G32B32_Float, 0, 3, InputClassification.PerInstanceData, 1)
                }, Localization.MeshInstancedInputLayout);

                // Color follows a three-float position at offset 12, so each vertex is 16 bytes.
                CreateInputLayout(ref hM_colorLayout, hM_colorVertexShaderBlob, new InputElement[]
                {
                    new InputElement(Localization.SemanticPosition, 0, Format.R32G32B32_Float, 0, 0),
                    new InputElement(Localization.SemanticColor, 0, Format.B8G8R8A8_UNorm, 12, 0)
                }, Localization.ColorInputLayout);

                CreateInputLayout(ref hM_meshLayout, hM_meshVertexShaderBlob, new InputElement[]
                {
                    new InputElement(Localization.SemanticPosition, 0, Format.R32G32B32_Float, 0, 0),
                    new InputElement(Localization.SemanticNormal, 0, Format.R32G32B32_Float, 12, 0),
                    new InputElement(Localization.SemanticColor, 0, Format.B8G8R8A8_UNorm, 24, 0)
                }, Localization.MeshInputLayout);

                // This blob is compiled only to supply a signature for the layout and is disposed
                // straight after. The next layout does the same with its own temporary blob.
                CompilationResult layoutShader = CompileShaderFromFile(shaderModel, Localization.ShaderFileMeshSizeVs, Localization.VsMainShaderEntryPoint);
                CreateInputLayout(ref hM_meshSizeLayout, layoutShader, new InputElement[]
                {
                    new InputElement(Localization.SemanticPosition, 0, Format.R32G32B32_Float, 0, 0),
                    new InputElement(Localization.SemanticNormal, 0, Format.R32G32B32_Float, 12, 0),
                    new InputElement(Localization.SemanticSize, 0, Format.R32_Float, 24, 0)
                }, Localization.MeshSizeInputLayout);
                layoutShader.Dispose();

                layoutShader = CompileShaderFromFile(shaderModel, Localization.ShaderFilePositionSizeVs, Localization.VsMainShaderEntryPoint);
                CreateInputLayout(ref hM_positionSizeLayout, layoutShader, new InputElement[]
                {
                    new InputElement(Localization.SemanticPosition, 0, Format.R32G32B32_Float, 0, 0),
                    new InputElement(Localization.SemanticSize, 0, Format.R32_Float, 12, 0)
                }, Localization.PositionSizeInputLayout);
                layoutShader.Dispose();
                layoutShader = null;

                // A single three-float position per vertex, used with the position vertex shader.
                CreateInputLayout(ref hM_positionLayout, hM_positionVertexShaderBlob, new InputElement[]
                {
                    new InputElement(Localization.SemanticPosition, 0, Format.R32G32B32_Float, 0, 0)
                }, Localization.PositionInputLayout);

                // Texcoord follows the 4-byte color at offset 28, so each vertex is 36 bytes.
                CreateInputLayout(ref hM_texturedMeshLayout, hM_texturedMeshVertexShaderBlob, new InputElement[]
                {
                    new InputElement(Localization.SemanticPosition, 0, Format.R32G32B32_Float, 0, 0),
                    new InputElement(Localization.SemanticNormal, 0, Format.R32G32B32_Float, 12, 0),
                    new InputElement(Localization.SemanticColor, 0, Format.B8G8R8A8_UNorm, 24, 0),
                    new InputElement(Localization.SemanticTexCoord, 0, Format.R32G32_Float, 28, 0)
                }, Localization.TexturedMeshInputLayout);

                // Same per-vertex layout as the textured mesh, plus three per-instance slots. Here
                // the instance scale has two floats, while the untextured instanced mesh uses
                // three.
                CreateInputLayout(ref hM_texturedMeshInstancedLayout, hM_texturedMeshInstancedVertexShaderBlob, new InputElement[]
                {
                    new InputElement(Localization.SemanticPosition, 0, Format.R32G32B32_Float, 0, 0),
                    new InputElement(Localization.SemanticNormal, 0, Format.R32G32B32_Float, 12, 0),
                    new InputElement(Localization.SemanticColor, 0, Format.B8G8R8A8_UNorm, 24, 0),
                    new InputElement(Localization.SemanticTexCoord, 0, Format.R32G32_Float, 28, 0),
                    new InputElement(Localization.SemanticInstanceOffset, 0, Format.R32G32B32_Float, 0, 1, InputClassification.PerInstanceData, 1),
                    new InputElement(Localization.SemanticInstanceTint, 0, Format.B8G8R8A8_UNorm, 0, 2, InputClassification.PerInstanceData, 1),
                    new InputElement(Localization.SemanticInstanceScale, 0, Format.R32G32_Float, 0, 3, InputClassification.PerInstanceData, 1)
                }, Localization.TexturedMeshInstancedInputLayout);

                CreateInputLayout(ref hM_normalLayout, hM_normalVertexShaderBlob, new InputElement[]
                {
                    new InputElement(Localization.SemanticPosition, 0, Format.R32G32B32_Float, 0, 0),
                    new InputElement(Localization.SemanticNormal, 0, Format.R32G32B32_Float, 12, 0)
                }, Localization.NormalInputLayout);

                // The scalar layout reads one float per vertex as its position.
                CreateInputLayout(ref hM_scalarLayout, hM_scalarVertexShaderBlob, new InputElement[]
                {
                    new InputElement(Localization.SemanticPosition, 0, Format.R32_Float, 0, 0)
                }, Localization.ScalarInputLayout);

                CreateInputLayout(ref hM_pointLayout, hM_pointVertexShaderBlob, new InputElement[]
                {
                    new InputElement(Localization.SemanticPosition, 0, Format.R32G32_Float, 0, 0)
                }, Localization.PointInputLayout);

                // The cached draw-state and buffer-binding keys are reset to their defaults and
                // the bound resource count is zeroed. Whatever cache check later uses these keys
                // therefore starts again from empty.
                CreateDefaultStates();
                m_lastDrawState = default(DrawStateKey);
                m_iBoundResourceCount = 0;
                m_lastBufferBinding = default(BufferBindingKey);
                CreateConstantBuffers();

                // True is returned only on this path, where the device exists and every step above
                // completed.
                return true;
            }

            // Reached only when no device was created.
            ReleaseRasterObject();
            return false;
        }
    }
}

/*
 * Brings up a Direct3D 11 renderer for a WPF ContentControl, or with no swap chain when headless,
 * and returns a bool, with the causes of failure collected in m_InitException. Initialize works in
 * a fixed order: base setup and counter resets, then the DXGI factory and adapter choice,
 * antialias clamping, a hidden HwndSource for WPF, the device and swap chain, and the back buffer
 * with Direct2D and depth stencil. After that it builds the buffer handler, the shaders, the input
 * layouts and the render states. Nearly every failure branch records an exception, calls
 * DisposeObjects and returns false. An exception while enumerating adapters is rethrown instead.
 * Shader objects and geometry shader bytecode are built only when their fields are null or
 * disposed, so later calls reuse whatever survives.
 */
using System;
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using SharpDX;
using SharpDX.Mathematics.Interop;
using SharpDX.DXGI;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.D3DCompiler;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Views;
using System.Windows.Interop;
using System.Windows;
using ElvaRo.WPF.Charting.Views._2D;
using ElvaRo.WPF.Charting.Views._3D;
using ElvaRo.WPF.Charting.Cameras;
using ElvaRo.RenderingEngine.LogicAndLoops;
using ElvaRo.Interfaces;
using SharpDX.Windows;
using ILBuilders;
using System.Windows.Forms;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingEngine;
using System.Windows.Controls;
using ElvaRo.RenderingDefinitions;
using ElvaRo.Common.RenderingAssets;
using ElvaRo.Common;
using Color = System.Drawing.Color;

namespace ElvaRo.RenderingEngine11
{
    partial class RenderingEngine11 : RenderingEngineBase, IDebugRE
    {
        #region Initialize

        /// <summary>
        /// Lets the catch blocks below also see corrupted-state exceptions, such as access
        /// violations raised inside native DirectX calls, which the .NET Framework otherwise does
        /// not deliver to managed handlers.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        override public bool Initialize(object parentControl, EngineInitSettings initSettings)
        {
            // Base initialization runs first so that shared fields such as m_sizeDpiFactor and
            // m_bHeadless, which this method reads later, are already in place.
            base.Initialize(parentControl, initSettings);
            // Hardware maps to the DirectX11 label and every other device type maps to DirectX10,
            // even though the device created below is always a Direct3D 11 device.
            m_rendererDeviceType =
                initSettings.deviceType == DeviceType.Hardware ? RendererDeviceType.DirectX11 : RendererDeviceType.DirectX10;
            m_gpuPrefence = initSettings.gpuPreference;

            // Counts how many times Initialize has been entered over the instance's life,
            // successful or not.
            m_InitCount++;
            // Frame count and dedicated memory start at zero on every call. Memory is later set
            // from the chosen adapter, to -1 when enumeration throws, or back to 0 when the
            // adapter is rejected.
            m_uiFrameCount = 0;
            m_lMemoryDedicated = 0;

            // The back-buffer sample descriptor is cleared here and refilled only once the
            // multisample probe further down has settled on a count.
            m_sdBBSampleDescriptor.Count = 0;
            m_sdBBSampleDescriptor.Quality = 0;
            // An adapter held from a previous call is released before enumeration starts again, so
            // each call owns just the adapter it picks.
            DisposeItem(ref m_adapterCurrent);
            m_FpsCounter.QueueLen = 100;
            // A fresh list on every call means the errors reported for this attempt never mix with
            // those of an earlier one.
            m_InitException = new List<Exception>();
            // Direct2D stays on only when the caller asks for it and the instance-level
            // m_D2DAllowed switch permits it.
            m_bD2DEnabled = initSettings.D2DEnabled && m_D2DAllowed;

            var debugDevice = false;
            var singleThreadOnly = false;
            // When SM.LimitParallelism is false, singleThreadOnly becomes true, and the
            // SingleThreaded creation flag further down is then left out. When it is true,
            // singleThreadOnly stays false and the device gets that flag.
            if (!SM.LimitParallelism) singleThreadOnly = true;  // Must do this recognizing the option before initialization.

            if (debugDevice)
            {
                Configuration.EnableReleaseOnFinalizer = false;
                Configuration.EnableObjectTracking = false;
                Configuration.EnableTrackingReleaseOnFinalizer = false;
            }

            // Existing DirectX objects are released before new ones are built, so a repeated
            // Initialize starts from an empty set apart from the shader fields that are checked
            // individually later.
            DisposeObjects();

            // Rasterizer defaults are solid fill with back-face culling. Depth clipping is turned
            // off, so geometry outside the near and far planes is not clipped by depth.
            m_blendStateDescription = new BlendStateDescription();
            m_rsDesc = new RasterizerStateDescription();
            m_rsDesc.IsDepthClipEnabled = false;
            m_rsDesc.FillMode = FillMode.Solid;
            m_rsDesc.CullMode = CullMode.Back;

            Adapter adapter = null;
            // Starts at 60/1 Hz. The rational is reset to 0/1 further down when VSync is off.
            int refreshRateNumerator = 60;
            int refreshRateDenominator = 1;
            // The BGRA back-buffer format goes together with the BgraSupport creation flag set
            // below, which Direct2D interop on the same device requires.
            m_formatBB = Format.B8G8R8A8_UNorm;


            DriverType driverType;
            DeviceCreationFlags creationFlags;
            int MultisampleQuality;
            SharpDX.D3DCompiler.ShaderFlags shaderFlags;

            #region Initialize DirectX

            // DirectX runtime DLL setup happens only once per instance. After it succeeds, the
            // flag skips it on later calls.
            if (!m_bDirectXDLLsInitialized)
            {
                string strDllOutput;
                m_bDirectXDLLsInitialized = DirectXInit.InitDirectX(out strDllOutput, DirectXInit.DxVersion.DX11);
            }

            #endregion

            #region Initialize variables

            // Copies the caller's settings into fields. The antialias factor is only a request
            // here; it is clamped and later overwritten with the count the device actually
            // accepts.
            m_uiAntiAliasFactor = initSettings.antiAliasFactor;
            m_bVSync = initSettings.waitForVSync;
            m_bForceRecreateDeviceOnResize = initSettings.forceDeviceCreateOnResize;
            m_bIsWPFControl = initSettings.wpfControl;
            m_bHardwareDevice = initSettings.deviceType == DeviceType.Hardware;
            m_fontsQuality = initSettings.fontQuality;

            #endregion

            #region Initialize parent

            // Only a WPF ContentControl is accepted as parent. Any other object, or null, fails
            // the call with a recorded exception.
            m_parentControl = parentControl as ContentControl;
            if (m_parentControl != null)
            {
                // The back buffer is sized in device pixels: ActualWidth 400 at a DPI factor of
                // 1.25 gives 500. A control not yet laid out, with size 0, still gets a width and
                // height of 1.
                m_iBackBufferW = Math.Max((int)(m_parentControl.ActualWidth * m_sizeDpiFactor.Width), 1);
                m_iBackBufferH = Math.Max((int)(m_parentControl.ActualHeight * m_sizeDpiFactor.Height), 1);
                // If the control is not yet hosted in a Window, the handle stays zero. In WPF mode
                // it is replaced by the HwndSource handle anyway.
                var w = Window.GetWindow(m_parentControl);
                if( w != null )
                {
                    m_parentHandle = new WindowInteropHelper(w).Handle;
                }
                else
                {
                    m_parentHandle = IntPtr.Zero;
                }
            }
            else
            {
                m_InitException.Add(new Exception("Parent control not available. "));
                DisposeObjects();
                return false;
            }
            #endregion

            #region IDXGIFactory

            //******************* IDXGIFactory and set window association.
            DisposeItem(ref m_factory);
            // A DXGI 1.1 factory is needed for adapter enumeration and for creating the swap
            // chain. It is recreated on every call because the previous one was disposed just
            // above.
            m_factory = new Factory1();

            // Adapter selection only happens for hardware devices. The WARP path keeps adapter
            // null and lets the device pick its own driver.
            if (m_bHardwareDevice)
            {
                List<Adapter> aAdapters = null;
                try
                {
                    var nAdapters = m_factory.GetAdapterCount();
                    // With zero adapters this block is skipped and adapter stays null, which leads
                    // to the "No adapter found" rejection below instead of an early return.
                    if (nAdapters > 0)
                    {
                        aAdapters = new List<Adapter>(nAdapters);

                        for (var n = 0; n < nAdapters; n++)
                        {
                            var adp = m_factory.GetAdapter(n);
                            // Blacklisted adapters are disposed at once so that only candidates
                            // remain in the list. If all of them are blacklisted, the count check
                            // below fails the call.
                            if( !CheckGpuBlacklisted(adp.Description.VendorId, adp.Description.DeviceId, adp.Description.Description))
                                aAdapters.Add(adp);
                            else
                                adp?.Dispose();
                        }

                        if (aAdapters.Count <= 0)
                        {
                            m_InitException.Add(new EngineException(EngineMessageType.RenderDeviceCreateFailed, "Can't create rendering device, as there is no adapters available.", DateTime.Now, null));
                            DisposeObjects();
                            return false;
                        }

                        // source keeps the first non-blacklisted adapter in enumeration order from
                        // before the sort. It is the one used for the SystemSetting preference.
                        var source = aAdapters[0];
                        // After sorting with SortAdapterByIncreasingDedicatedVideoMemory, the
                        // low-power search walks from the start and the high-performance choice
                        // takes the last entry.
                        aAdapters.Sort(SortAdapterByIncreasingDedicatedVideoMemory);
                        // For low-power preference, the first entry in sorted order with nonzero
                        // dedicated memory is taken. Adapters reporting 0 bytes are skipped, and
                        // if every adapter reports 0, adapter stays null.
                        if (m_gpuPrefence == ElvaRo.WPF.Charting.GPUPreference.PreferLowPowerGraphics)
                        {
                            for (var i = 0; i < aAdapters.Count; i++)
                            {
                                if (0L < aAdapters[i].Description.DedicatedVideoMemory.toULong())
                                {
                                    if (adapter == null)
                                    {
                                        adapter = aAdapters[i];
                                        break;
                                    }
                                }
                            }
                        }
                        // The fallback also applies when low-power found nothing. Any other
                        // preference value leaves adapter null and ends in the "No valid display
                        // adapters" failure.
                        if (adapter == null)
                        {
                            if (m_gpuPrefence == ElvaRo.WPF.Charting.GPUPreference.SystemSetting)
                                adapter = source;
                            else if (m_gpuPrefence == ElvaRo.WPF.Charting.GPUPreference.PreferHighPerformanceGraphics)
                                adapter = aAdapters[aAdapters.Count - 1];
                        }

                        if (adapter == null)
                        {
                            m_InitException.Add(new Exception("No valid display adapters available."));
                            DisposeObjects();
                            return false;
                        }

                        // Every adapter except the chosen one is disposed, including source when
                        // it was not picked. Clearing the list then leaves the chosen adapter as
                        // the only live reference.
                        source = null;
                        for (var i = 0; i < aAdapters.Count; i++)
                        {
                            if (aAdapters[i] != adapter)
                                aAdapters[i]?.Dispose();
                        }

                        aAdapters.Clear();
                        // The dedicated memory of the chosen adapter is recorded in bytes.
                        m_lMemoryDedicated = (long)adapter.Description.DedicatedVideoMemory;
                    }
                }
                catch (Exception)
                {
                    // On any enumeration failure the memory is marked -1, the collected adapters
                    // and the factory are released, and the exception is rethrown to the caller
                    // instead of being recorded.
                    m_lMemoryDedicated = -1;
                    aAdapters.DisposeAllAndClear();
                    DisposeItem(ref m_factory);
                    throw;
                }

                var reject = false;
                var sDXhwErrString = "Creation of hardware DX1 device without valid display adapter is prevented after v8.2.1.1 version.";
                // This hardware path refuses to continue without a real adapter. A missing
                // adapter, or one with 0 bytes of dedicated memory, is recorded as a device-create
                // failure.
                if (adapter == null)
                {
                    m_InitException.Add(new EngineException(EngineMessageType.RenderDeviceCreateFailed, $"No adapter found. {sDXhwErrString}", DateTime.Now, null));
                    reject = true;
                }
                else
                {
                    if (adapter.Description.DedicatedVideoMemory == 0)
                    {
                        m_InitException.Add(new EngineException(EngineMessageType.RenderDeviceCreateFailed, $"Invalid adapter. Adapter '{adapter.Description.Description}' has no memory and is thus deemed as software device. {sDXhwErrString}", DateTime.Now, null));
                        reject = true;
                    }
                }

                // Rejection resets memory to 0 and releases the adapter and all other objects
                // before returning false.
                if (reject)
                {
                    m_lMemoryDedicated = 0;
                    adapter?.Dispose();
                    DisposeObjects();
                    return false;
                }
            }

            // The chosen adapter becomes the current one. It is null on the WARP path.
            m_adapterCurrent = adapter;
            // Reusing the antialiased texture as a render target is allowed only when an adapter
            // exists and its vendor id is none of the three listed. WARP, with a null adapter,
            // therefore gets false.
            m_bReusingAATextureAsRenderTargetSupported =
                m_adapterCurrent != null &&
                !(0x8086 == m_adapterCurrent.Description.VendorId || 0x8087 == m_adapterCurrent.Description.VendorId || 0x10DE == m_adapterCurrent.Description.VendorId);

            // The adapter name and vendor id are captured only while m_strAdapter is empty, so the
            // first name found stays after re-initialization. WARP ends up with "Unknown adapter".
            if (string.IsNullOrEmpty(m_strAdapter))
            {
                if (adapter != null)
                {
                    m_strAdapter = adapter.Description.Description;
                    m_iVendorId = (int)adapter.Description.VendorId;
                }

                if (string.IsNullOrEmpty(m_strAdapter))
                    m_strAdapter = "Unknown adapter";
            }
            #endregion

            #region Multisample
            // Multisample
            var uiAntialiasFactor = (int)m_uiAntiAliasFactor;
            // Requests above 32 are capped at 32 before the power-of-two rounding.
            if (uiAntialiasFactor > 32)
                uiAntialiasFactor = 32;
            // If the number is not power of 2
            if ((uiAntialiasFactor & (uiAntialiasFactor - 1)) != 0)
                uiAntialiasFactor = (int)Math.Pow(
                    2,
                    (int)Math.Log(uiAntialiasFactor, 2));

            // A request of 0 passes the power-of-two test unchanged and is raised here to 1, which
            // means no multisampling.
            if (!(uiAntialiasFactor > 0))
                uiAntialiasFactor = 1;
            #endregion Multisample

            #region HwndSourceWPF
            // HwndSourceWPF
            if (m_bIsWPFControl)
            {
                try
                {
                    // Any earlier HwndSource is released, and a new zero-style window is created
                    // with the back-buffer size. Its handle becomes the swap chain's output
                    // target.
                    DisposeItem(ref m_hWindowWPF);
                    m_hWindowWPFHandle = IntPtr.Zero;
                    m_hWindowWPF = new HwndSource(0, 0, 0, 0, 0, m_iBackBufferW, m_iBackBufferH, "Renderer", IntPtr.Zero);
                }
                catch (Exception e)
                {
                    // A failure to create the HwndSource is both recorded and emitted as a
                    // recoverable engine message before the call returns false.
                    m_InitException.Add(e);
                    EmitEngineMessage(MessageSeverity.RecoverableError, EngineMessageType.RenderDeviceCreateFailed, "Failed to create HWND Source. ",
                        $"Failed to create HWND Source for the Rendering Device DX11, Creation of the HWND Source threw exception '{e.ToString()}'. Further tries on the same renderer type might succeed. See GetLastEngineInitResults for more information.",
                        this, this, DateTime.Now);
                    DisposeObjects();
                    return false;
                }
                // The parent handle and the swap-chain output handle both point to the new hidden
                // window from here on.
                m_parentHandle = m_hWindowWPF.Handle;
                m_hWindowWPFHandle = m_parentHandle;

                // The D3DImage drops its previous back buffer by having a null surface set inside
                // a Lock/Unlock pair, so WPF does not keep showing a surface that belonged to the
                // old device.
                if (m_d3dImageWPF != null && !m_bHeadless)
                {
                    m_d3dImageWPF.Lock();
                    m_d3dImageWPF.SetBackBuffer(System.Windows.Interop.D3DResourceType.IDirect3DSurface9, IntPtr.Zero);
                    m_d3dImageWPF.Unlock();
                }
            }
            #endregion HwndSourceWPF

            // A 0/1 refresh rate leaves presentation timing to DXGI rather than asking for a fixed
            // mode rate.
            if (!m_bVSync)
            {
                refreshRateNumerator = 0;
                refreshRateDenominator = 1;
            }

            #region Device and SwapChain

            // Software mode uses the WARP rasterizer in place of a GPU.
            driverType = m_bHardwareDevice ? DriverType.Hardware : DriverType.Warp;
            // BgraSupport is always requested, because the BGRA back buffer and Direct2D both
            // depend on it.
            creationFlags = DeviceCreationFlags.BgraSupport;
            if (debugDevice)
                creationFlags |= DeviceCreationFlags.Debug;
            // With singleThreadOnly false, the device is created SingleThreaded and skips
            // Direct3D's internal locking, so it must be used from one thread only.
            if (!singleThreadOnly)
                creationFlags |= DeviceCreationFlags.SingleThreaded;
            MultisampleQuality = 0;

            // Dispose existing buffers
            DisposeItem(ref m_Buffers);

            try
            {
                SharpDX.Direct3D11.Device deviceNew = null;
                try
                {
                    // A hardware device is bound to the selected adapter. Otherwise the driver
                    // type is passed alone. Either way the device takes the highest level from
                    // m_aSupportedFeatureLevels that it supports.
                    if (adapter != null && driverType == DriverType.Hardware)
                        deviceNew = new SharpDX.Direct3D11.Device(adapter, creationFlags, m_aSupportedFeatureLevels);
                    else
                        deviceNew = new SharpDX.Direct3D11.Device(driverType, creationFlags, m_aSupportedFeatureLevels);
                }
                catch
                {
                    // A partly built device and the factory are released here, and the rethrow
                    // sends the exception on to the outer catch, which records it and returns
                    // false.
                    DisposeItem(ref deviceNew);
                    DisposeItem(ref m_factory);
                    throw;
                }

                #region Multisampling quality

                // Probes sample counts downward until the device reports quality levels for
                // m_formatBB: a request of 8 with no support tries 4, then 2, then 1. If even 1
                // yields 0, the halving reaches 0, which is reset to 1, and the quality bump ends
                // the loop.
                while (MultisampleQuality <= 0 &&
                    uiAntialiasFactor > 0 &&
                    MultisampleQuality < 1)
                {
                    MultisampleQuality = deviceNew.CheckMultisampleQualityLevels(m_formatBB, uiAntialiasFactor);
                    if (!(MultisampleQuality > 0))
                    {
                        uiAntialiasFactor /= 2;
                        if (uiAntialiasFactor < 1)
                        {
                            uiAntialiasFactor = 1;
                            MultisampleQuality++; // to avoid looping endlessly
                        }
                    }
                }
                // The field is overwritten with the count that was accepted, so later code sees
                // the actual sample count, not the requested one.
                m_uiAntiAliasFactor = (uint)uiAntialiasFactor;
                // Quality is always reset to 0 after probing, so the descriptor uses the accepted
                // count with the lowest quality level.
                MultisampleQuality = 0;
                m_sdBBSampleDescriptor.Count = uiAntialiasFactor;
                m_sdBBSampleDescriptor.Quality = MultisampleQuality;
                #endregion

                // Old context, swap chain and device are disposed only after the new device
                // exists, so a failed creation above leaves them alone until DisposeObjects runs.
                DisposeItem(ref m_context);
                DisposeItem(ref m_swapChain);
                DisposeItem(ref m_device);

                m_device = deviceNew;
                // Headless mode builds no swap chain. Rendering then goes only to the back buffer
                // created further down.
                if (!m_bHeadless)
                {
                    var version = Environment.OSVersion.Version;
                    // Treats Windows 10 and later, and 6.x with minor 2 or higher, as able to use
                    // the flip model. Under WPF on such a system the swap chain buffers are
                    // single-sampled, and multisampling is left to the separate render target.
                    var canMSAABackbuffer = m_bIsWPFControl && (version.Major >= 10 || (version.Major >= 6 && version.Minor >= 2));
                    // Two windowed buffers on the hidden WPF window. On older systems, or outside
                    // WPF, the swap chain itself carries the multisample descriptor and uses the
                    // Discard effect.
                    var swapChainDesc = new SwapChainDescription()
                    {
                        BufferCount = 2,
                        ModeDescription = new ModeDescription(m_iBackBufferW, m_iBackBufferH, new Rational(refreshRateNumerator, refreshRateDenominator), m_formatBB),
                        IsWindowed = true,
                        OutputHandle = m_hWindowWPFHandle,
                        // Needed because 10.0 Outputmerger implicit flip model doesn't support MSAA swapchain buffers
                        SampleDescription = canMSAABackbuffer ? new SampleDescription(1,0) : m_sdBBSampleDescriptor,
                        SwapEffect = canMSAABackbuffer ? SwapEffect.FlipSequential : SwapEffect.Discard,
                        Usage = Usage.RenderTargetOutput,
                        Flags = SwapChainFlags.AllowModeSwitch
                    };

                    m_swapChain = new SwapChain(m_factory, m_device, swapChainDesc);

                }

                // The immediate context is the single context used for all drawing set up in this
                // method.
                if (m_device != null)
                    m_context = m_device.ImmediateContext;
            }
            catch (Exception e)
            {
                // On failure the chosen adapter is released, and the exception is sorted into an
                // engine message type before everything is disposed.
                DisposeItem(ref adapter);

                // SharpDX failures are recorded as memory allocation errors whether or not the
                // result code is out-of-memory. Only the message text differs. Any other exception
                // type becomes RenderDeviceCreateFailed.
                SharpDXException de = e as SharpDXException;
                if (de != null)
                {
                    // For some reason some headless servers have no enough memory to target the app against the card 
                    // -  E_OUTOFMEMORY 0x8007000E
                    if (de.ResultCode == new SharpDX.Result(0x8007000E))
                    {
                        m_InitException.Add(new EngineException(EngineMessageType.MemoryAllocationError, "Device creation failed: " + e.Message, DateTime.Now, e));
                    }
                    else
                    {
                        m_InitException.Add(new EngineException(EngineMessageType.MemoryAllocationError, $"Device creation failed on SharpDX Exception '{e.ToString()}'", DateTime.Now, e));
                    }
                }
                else
                {
                    m_InitException.Add(new EngineException(EngineMessageType.RenderDeviceCreateFailed, "Device creation failed: " + e.Message, DateTime.Now, e));
                }
                DisposeObjects();
                return false;
            }

            // Covers the case where no exception was thrown but no device was assigned either.
            if (m_device == null)
            {
                m_InitException.Add(new Exception("Device creation failed."));
                DisposeObjects();
                return false;
            }

            #endregion

            // Check feature level support
            m_featureLevel = m_device.FeatureLevel;

            #region D3D - MakeWindowAssociation , set render target and depthstencil states

            try
            {
                // With a window, DXGI is told to ignore Alt+Enter, so the hidden HwndSource never
                // switches to full screen.
                if (!m_bHeadless)
                {
                    m_factory.MakeWindowAssociation(m_hWindowWPFHandle, WindowAssociationFlags.IgnoreAltEnter);
                }
                else
                {
                    // It seems that for application to exit cleanly, we need to make sure the DXGIFactory is destroyed before exiting to not
                    // cause memory leak inside the DXGI.dll.
                    if (m_factory != null)
                        DisposeItem(ref m_factory);
                    // In headless mode the factory is swapped for a fresh one, which is disposed
                    // later with the other objects.
                    m_factory = new Factory1();
                }

                // use to detect multithread support. Never used when false.
                m_device.CheckThreadingSupport(out var doesNotSupportConcurrentResourceCreation, out var supportsCommandLists);
                // The back buffer must follow device and swap-chain creation. Its debug name is
                // then prefixed so it can be told apart in graphics debugging tools.
                SetRenderTarget(CreateBackBuffer(m_iBackBufferW, m_iBackBufferH));
                UpdateTextureDebugName(m_backBuffer, $"Initialize() - {m_backBuffer.DebugName}");

                #region D2D

                // Direct2D is initialized at most once per instance, tracked by m_d2dInitOk. Lack
                // of Direct2D 1.1 is fatal only for hardware devices. WARP continues without it.
                if (!m_d2dInitOk)
                {
                    // D2D version check - note that it is not rejected by D2D V1.0 - but the textvisuals are not visible - thus include in initoutput data but not rejected
                    InitD2D();
                    if (m_bHardwareDevice && !m_bHasD2D1)
                    {
                        m_InitException.Add(new EngineException(EngineMessageType.RenderDeviceCreateFailed,
                            "System requirements not fulfilled for hardware DX11 device - D2D V1.1 is required for hardware mode. Please install appropriate windows update", DateTime.Now, null));
                        DisposeObjects();
                        return false;
                    }
                }

                #endregion D2D

                // The depth stencil view is created after the render target is set, since it has
                // to match the back-buffer size just established.
                CreateDepthStencilView();
            }
            catch (NotImplementedException)
            {
                // Odd exception occurring sometimes in servers.
                DisposeObjects();
                return false;
            }
            catch (Exception e)
            {
                // Shader compilation errors and out-of-memory results get their own entries.
                // Anything else is wrapped so the original exception stays available as the inner
                // exception.
                var de = e as SharpDXException;
                var ce = e as CompilationException;

                if (ce != null)
                    m_InitException.Add(new EngineException(EngineMessageType.ShaderLoadingFailed, "Some of the basic shaders failed to compile at engine initialization.", DateTime.Now, null));
                else if (de != null && de.ResultCode == new SharpDX.Result(0x8007000E))
                    m_InitException.Add(e);
                else
                    m_InitException.Add(new Exception("Failure at Factory, Backbuffer or D2D initialization. See Inner exception for more details.", e));

                DisposeObjects();
                return false;
            }
            #endregion D3D - MakeWindowAssociation , set render target and depthstencil states

            // The buffer handler is created only after the device and render target are ready, and
            // it receives the engine itself as its owner.
            m_Buffers = new BufferHandler(this);

            #region WPF
            // The WPF Image that shows the rendered output is created once and kept across
            // re-initializations, marked by its Tag.
            if (m_bIsWPFControl && m_imageNew == null)
            {
                m_imageNew = new System.Windows.Controls.Image();
                m_imageNew.Tag = "LCWPF";
            }
            #endregion

            // Clearing this flag tells the material-shader code below that its shaders have to be
            // set up again for the current device.
            m_bMaterialShadersInitialized = false;

            #region Shaders
            // Shaders
            {
                // Every shader comes from one shader resource file, selected by entry-point name
                // and compiled for shader model 4.0 profiles.
                string _input = ElvaRo.Shaders11.ShaderEffectBasic.ShaderFileName;
                shaderFlags = SharpDX.D3DCompiler.ShaderFlags.None;
                // The contour step, directional light, point light and circle sector counts become
                // preprocessor macros. Only the shaders compiled with sm see those values, while
                // the shorter calls use the default overload.
                var kks = new int[] { m_iContourStepCount, m_iDirLightCount, m_iPointLightCount, m_iCircleSectorsCount };
                var sm = ElvaRo.Shaders11.ShaderEffectBasic.CreateShaderMacros(kks);

                // Vertex shader bytecode is kept in fields because the input layouts further down
                // are validated against these exact signatures.
                m_crVertexShader_VS = GetShaderFromResource(_input, "VS", "vs_4_0");
                m_crVertexShaderValue_VS = GetShaderFromResource(_input, "VS_Value", "vs_4_0", shaderFlags, false, sm, EffectFlags.None);
                m_crVertexShader_VSInstanced = GetShaderFromResource(_input, "VSInstanced", "vs_4_0");
                m_crVertexShader_VSInstanced3D = GetShaderFromResource(_input, "VSInstanced3D", "vs_4_0");
                m_crVertexShader_VSInstanced3DFor2DShapes = GetShaderFromResource(_input, "VSInstanced3DFor2DShapes", "vs_4_0");
                m_crVertexShader_VSTexture = GetShaderFromResource(_input, "VSTexture", "vs_4_0");
                m_crVertexShader_VSTextureInstanced = GetShaderFromResource(_input, "VSTextureInstanced", "vs_4_0");
                m_crVertexShader_VSPosColor3DPasstrough = GetShaderFromResource(_input, "VSPosColor3DPasstrough", "vs_4_0");

                m_crPixelShader_PS = GetShaderFromResource(_input, "PS", "ps_4_0");
                m_crPixelShaderValue_PS = GetShaderFromResource(_input, "PS_Value", "ps_4_0", shaderFlags, false, sm, EffectFlags.None);
                m_crPixelShader_PSTexture = GetShaderFromResource(_input, "PSTexture", "ps_4_0");
                m_crPixelShader_PSTexturePaletted = GetShaderFromResource(_input, "PSTexturePaletted", "ps_4_0");
                m_crPixelShader3DClipAndColor = GetShaderFromResource(_input, "PSClipAndColor", "ps_4_0");

                m_crVertexShader3D_VS = GetShaderFromResource(_input, "VSBasicSolidColorWithNormals", "vs_4_0", shaderFlags, false, sm, EffectFlags.None);
                m_crPixelShader3D_PS = GetShaderFromResource(_input, "PSBasic", "ps_4_0", shaderFlags, false, sm, EffectFlags.None);
                m_crVertexShader3DPosColor_VS = GetShaderFromResource(_input, "VSBasicSolidColor3D", "vs_4_0", shaderFlags, false, sm, EffectFlags.None);
                m_crVertexShader3DHairline_VS = GetShaderFromResource(_input, "VSBasicHairline3D", "vs_4_0", shaderFlags, false, sm, EffectFlags.None);
                m_crVertexShader_VSGSLine = GetShaderFromResource(_input, "VSGSLine", "vs_4_0");

                m_crVertexShaderFloatArray = GetShaderFromResource(_input, "VSFloatArray", "vs_4_0", shaderFlags, false, sm, EffectFlags.None);
                m_crPixelShaderFloatArray = GetShaderFromResource(_input, "PSFloatArray", "ps_4_0");
                m_crVertexShaderOFXY = GetShaderFromResource(_input, "VSOFXY", "vs_4_0", shaderFlags, false, sm, EffectFlags.None);
                m_crVertexShaderPatternedLine = GetShaderFromResource(_input, "VSPatternedLine", "vs_4_0", shaderFlags, false, sm, EffectFlags.None);
                m_crPixelShaderPatternedLine = GetShaderFromResource(_input, "PSPatternedLine", "ps_4_0", shaderFlags, false, sm, EffectFlags.None);

                m_crPixelShaderBlendOutput = GetShaderFromResource(_input, "PSBlendOutput", "ps_4_0", shaderFlags, false, sm, EffectFlags.None);
                m_crPixelShaderBlendOutputAA = GetShaderFromResource(_input, "PSBlendOutputAA", "ps_4_0", shaderFlags, false, sm, EffectFlags.None);
                m_crVertexShaderMultiSector = GetShaderFromResource(_input, "VSMultiSector", "vs_4_0", shaderFlags, false, sm, EffectFlags.None);

                CreateMaterialShaders();

                // Each shader object is created only when missing or disposed, and gets a debug
                // name matching its entry point, so a repeated Initialize builds only what was
                // lost.
                if (m_vertexShaderPassThrough2D == null || m_vertexShaderPassThrough2D.IsDisposed)
                {
                    m_vertexShaderPassThrough2D = new VertexShader(m_device, m_crVertexShader_VS);
                    m_vertexShaderPassThrough2D.DebugName = "VS";
                }
                if (m_vertexShaderGSLine == null || m_vertexShaderGSLine.IsDisposed)
                {
                    m_vertexShaderGSLine = new VertexShader(m_device, m_crVertexShader_VSGSLine);
                    m_vertexShaderGSLine.DebugName = "VSGSLine";
                }
                if (m_vertexShaderPassThrough2DValue == null || m_vertexShaderPassThrough2DValue.IsDisposed)
                {
                    m_vertexShaderPassThrough2DValue = new VertexShader(m_device, m_crVertexShaderValue_VS);
                    m_vertexShaderPassThrough2DValue.DebugName = "VS_Value";
                }
                if (m_vertexShaderPassThrough2DInstanced == null || m_vertexShaderPassThrough2DInstanced.IsDisposed)
                {
                    m_vertexShaderPassThrough2DInstanced = new VertexShader(m_device, m_crVertexShader_VSInstanced);
                    m_vertexShaderPassThrough2DInstanced.DebugName = "VS2DInstanced";
                }
                if (m_vertexShader3DInstancedPosNormalInsColorPosSize == null || m_vertexShader3DInstancedPosNormalInsColorPosSize.IsDisposed)
                {
                    m_vertexShader3DInstancedPosNormalInsColorPosSize = new VertexShader(m_device, m_crVertexShader_VSInstanced3D);
                    m_vertexShader3DInstancedPosNormalInsColorPosSize.DebugName = "VS3DInstanced";
                }
                if (m_pixelShaderPassThrough2D == null || m_pixelShaderPassThrough2D.IsDisposed)
                {
                    m_pixelShaderPassThrough2D = new PixelShader(m_device, m_crPixelShader_PS);
                    m_pixelShaderPassThrough2D.DebugName = "PS";
                }
                if (m_vertexShaderTexture2D == null || m_vertexShaderTexture2D.IsDisposed)
                {
                    m_vertexShaderTexture2D = new VertexShader(m_device, m_crVertexShader_VSTexture);
                    m_vertexShaderTexture2D.DebugName = "VSTexture";
                }
                if (m_vertexShaderTexture2DInstanced == null || m_vertexShaderTexture2DInstanced.IsDisposed)
                {
                    m_vertexShaderTexture2DInstanced = new VertexShader(m_device, m_crVertexShader_VSTextureInstanced);
                    m_vertexShaderTexture2DInstanced.DebugName = "VSTextureInstanced";
                }

                if (m_vertexShaderVSPosColor3DPasstrough == null || m_vertexShaderVSPosColor3DPasstrough.IsDisposed)
                {
                    m_vertexShaderVSPosColor3DPasstrough = new VertexShader(m_device, m_crVertexShader_VSPosColor3DPasstrough);
                    m_vertexShaderVSPosColor3DPasstrough.DebugName = "VSPosColor3DPasstrough";
                }

                if (m_pixelShaderTexture2D == null || m_pixelShaderTexture2D.IsDisposed)
                {
                    m_pixelShaderTexture2D = new PixelShader(m_device, m_crPixelShader_PSTexture);
                    m_pixelShaderTexture2D.DebugName = "PSTexture";
                }
                if (m_pixelShaderTexture2DPaletted == null || m_pixelShaderTexture2DPaletted.IsDisposed)
                {
                    m_pixelShaderTexture2DPaletted = new PixelShader(m_device, m_crPixelShader_PSTexturePaletted);
                    m_pixelShaderTexture2DPaletted.DebugName = "PSTexturePaletted";
                }
                if (m_pixelShaderPassThrough2DValue == null || m_pixelShaderPassThrough2DValue.IsDisposed)
                {
                    m_pixelShaderPassThrough2DValue = new PixelShader(m_device, m_crPixelShaderValue_PS);
                    m_pixelShaderPassThrough2DValue.DebugName = "PS_Value";
                }
                if (m_pixelShaderPassThrough3D == null || m_pixelShaderPassThrough3D.IsDisposed)
                {
                    m_pixelShaderPassThrough3D = new PixelShader(m_device, m_crPixelShader3D_PS);
                    m_pixelShaderPassThrough3D.DebugName = "PSBasicPassThrough3D";
                }
                if (m_pixelShaderClipAndColor3D == null || m_pixelShaderClipAndColor3D.IsDisposed)
                {
                    m_pixelShaderClipAndColor3D = new PixelShader(m_device, m_crPixelShader3DClipAndColor);
                    m_pixelShaderClipAndColor3D.DebugName = "PSClipAndColor";
                }
                if (m_vertexShaderBasicSolidColorWithNormals == null || m_vertexShaderBasicSolidColorWithNormals.IsDisposed)
                {
                    m_vertexShaderBasicSolidColorWithNormals = new VertexShader(m_device, m_crVertexShader3D_VS);
                    m_vertexShaderBasicSolidColorWithNormals.DebugName = "VSBasicSolidColorWithNormals";
                }
                if (m_vertexShaderPassThrough3DPosColor == null || m_vertexShaderPassThrough3DPosColor.IsDisposed)
                {
                    m_vertexShaderPassThrough3DPosColor = new VertexShader(m_device, m_crVertexShader3DPosColor_VS);
                    m_vertexShaderPassThrough3DPosColor.DebugName = "VSBasicSolidColor3D";
                }
                if (m_vertexShaderPassThrough3DHairline == null || m_vertexShaderPassThrough3DHairline.IsDisposed)
                {
                    m_vertexShaderPassThrough3DHairline = new VertexShader(m_device, m_crVertexShader3DHairline_VS);
                    m_vertexShaderPassThrough3DHairline.DebugName = "VSBasicHairline3D";
                }
                if (m_vertexShader3DFor2DShapesInstanced == null || m_vertexShader3DFor2DShapesInstanced.IsDisposed)
                {
                    m_vertexShader3DFor2DShapesInstanced = new VertexShader(m_device, m_crVertexShader_VSInstanced3DFor2DShapes);
                    m_vertexShader3DFor2DShapesInstanced.DebugName = "VSInstanced3DFor2DShapes";
                }
                if (m_vertexShaderVSFloatArray == null || m_vertexShaderVSFloatArray.IsDisposed)
                {
                    m_vertexShaderVSFloatArray = new VertexShader(m_device, m_crVertexShaderFloatArray);
                    m_vertexShaderVSFloatArray.DebugName = "VSFloatArray";
                }
                if (m_vertexShaderMultiSector == null || m_vertexShaderMultiSector.IsDisposed)
                {
                    m_vertexShaderMultiSector = new VertexShader(m_device, m_crVertexShaderMultiSector);
                    m_vertexShaderMultiSector.DebugName = "VSMultiSector";
                }
                if (m_pixelShaderPSFloatArray == null || m_pixelShaderPSFloatArray.IsDisposed)
                {
                    m_pixelShaderPSFloatArray = new PixelShader(m_device, m_crPixelShaderFloatArray);
                    m_pixelShaderPSFloatArray.DebugName = "PSFloatArray";
                }
                if (m_pixelShaderBlendOutput == null || m_pixelShaderBlendOutput.IsDisposed)
                {
                    m_pixelShaderBlendOutput = new PixelShader(m_device, m_crPixelShaderBlendOutput);
                    m_pixelShaderBlendOutput.DebugName = "PSBlendOutput";
                }
                if( m_pixelShaderBlendOutputAA == null || m_pixelShaderBlendOutputAA.IsDisposed )
                {
                    m_pixelShaderBlendOutputAA = new PixelShader(m_device, m_crPixelShaderBlendOutputAA);
                    m_pixelShaderBlendOutputAA.DebugName = "PSBlendOutputAA";
                }
                if (m_pixelShaderPatternedLine == null || m_pixelShaderPatternedLine.IsDisposed)
                {
                    m_pixelShaderPatternedLine = new PixelShader(m_device, m_crPixelShaderPatternedLine);
                    m_pixelShaderPatternedLine.DebugName = "PSPatternedLine";
                }
                if (m_vertexShaderOFXY == null || m_vertexShaderOFXY.IsDisposed)
                {
                    m_vertexShaderOFXY = new VertexShader(m_device, m_crVertexShaderOFXY);
                    m_vertexShaderOFXY.DebugName = "VSOFXY";
                }
                if (m_vertexShaderPatternedLine == null || m_vertexShaderPatternedLine.IsDisposed)
                {
                    m_vertexShaderPatternedLine = new VertexShader(m_device, m_crVertexShaderPatternedLine);
                    m_vertexShaderPatternedLine.DebugName = "VSPatternedLine";
                }

                // Geometry shader bytecode is compiled lazily, only when its field is still null,
                // and then kept for later recreation of the shader object.
                if (m_geometryShaderParticle == null || m_geometryShaderParticle.IsDisposed)
                {
                    if (m_crGeometryShaderParticle == null)
                    {
                        m_crGeometryShaderParticle = GetShaderFromResource(_input, "GSParticle", "gs_4_0", shaderFlags, false, sm, EffectFlags.None);
                    }
                    m_geometryShaderParticle = new GeometryShader(m_device, m_crGeometryShaderParticle);
                    m_geometryShaderParticle.DebugName = "GSParticle";
                }
                if (m_geometryShaderValue == null || m_geometryShaderValue.IsDisposed)
                {
                    if (m_crGeometryShaderValue == null)
                    {
                        m_crGeometryShaderValue = GetShaderFromResource(_input, "GSParticleValue", "gs_4_0", shaderFlags, false, sm, EffectFlags.None);
                    }
                    m_geometryShaderValue = new GeometryShader(m_device, m_crGeometryShaderValue);
                    m_geometryShaderValue.DebugName = "GSParticleValue";
                }
                if (m_geometryShaderLineList == null || m_geometryShaderLineList.IsDisposed)
                {
                    if (m_crGeometryShaderLineList == null)
                    {
                        // The line-list geometry shaders are compiled with optimization level 3,
                        // where the others use no flags.
                        m_crGeometryShaderLineList = GetShaderFromResource(_input, "GSLineList", "gs_4_0", SharpDX.D3DCompiler.ShaderFlags.OptimizationLevel3, false, sm, EffectFlags.None);
                    }
                    m_geometryShaderLineList = new GeometryShader(m_device, m_crGeometryShaderLineList);
                    m_geometryShaderLineList.DebugName = "GSLineList";
                }
                if (m_geometryShaderLineListRounded == null || m_geometryShaderLineListRounded.IsDisposed)
                {
                    if (m_crGeometryShaderLineListRounded == null)
                    {
                        m_crGeometryShaderLineListRounded = GetShaderFromResource(_input, "GSLineListRounded", "gs_4_0", SharpDX.D3DCompiler.ShaderFlags.OptimizationLevel3, false, sm, EffectFlags.None);
                    }
                    m_geometryShaderLineListRounded = new GeometryShader(m_device, m_crGeometryShaderLineListRounded);
                    m_geometryShaderLineListRounded.DebugName = "GSLineListRounded";
                }
                if (m_geometryShaderLineListBeginRounded == null || m_geometryShaderLineListBeginRounded.IsDisposed)
                {
                    if (m_crGeometryShaderLineListBeginRounded == null)
                    {
                        m_crGeometryShaderLineListBeginRounded = GetShaderFromResource(_input, "GSLineListBeginRounded", "gs_4_0", SharpDX.D3DCompiler.ShaderFlags.OptimizationLevel3, false, sm, EffectFlags.None);
                    }
                    m_geometryShaderLineListBeginRounded = new GeometryShader(m_device, m_crGeometryShaderLineListBeginRounded);
                    m_geometryShaderLineListBeginRounded.DebugName = "GSLineListBeginRounded";
                }
                if (m_geometryShaderLineListValue == null || m_geometryShaderLineListValue.IsDisposed)
                {
                    if (m_crGeometryShaderLineListValue == null)
                    {
                        m_crGeometryShaderLineListValue = GetShaderFromResource(_input, "GSLineListValue", "gs_4_0", SharpDX.D3DCompiler.ShaderFlags.OptimizationLevel3, false, sm, EffectFlags.None);
                    }
                    m_geometryShaderLineListValue = new GeometryShader(m_device, m_crGeometryShaderLineListValue);
                    m_geometryShaderLineListValue.DebugName = "GSLineListValue";
                }
                if (m_geometryShaderLineListRoundedValue == null || m_geometryShaderLineListRoundedValue.IsDisposed)
                {
                    if (m_crGeometryShaderLineListRoundedValue == null)
                    {
                        m_crGeometryShaderLineListRoundedValue = GetShaderFromResource(_input, "GSLineListRoundedValue", "gs_4_0", SharpDX.D3DCompiler.ShaderFlags.OptimizationLevel3, false, sm, EffectFlags.None);
                    }
                    m_geometryShaderLineListRoundedValue = new GeometryShader(m_device, m_crGeometryShaderLineListRoundedValue);
                    m_geometryShaderLineListRoundedValue.DebugName = "GSLineListRoundedValue";
                }
                if (m_geometryShader3DPointToRect2D == null || m_geometryShader3DPointToRect2D.IsDisposed)
                {
                    if (m_crGeometryShader3DPointToRect2D == null)
                    {
                        m_crGeometryShader3DPointToRect2D = GetShaderFromResource(_input, "GS3DPointToRect2D", "gs_4_0", shaderFlags, false, sm, EffectFlags.None);
                    }
                    m_geometryShader3DPointToRect2D = new GeometryShader(m_device, m_crGeometryShader3DPointToRect2D);
                    m_geometryShader3DPointToRect2D.DebugName = "GS3DPointToRect2D";
                }
                if (m_geometryShaderLineListFloatArray == null || m_geometryShaderLineListFloatArray.IsDisposed)
                {
                    // Unlike the other geometry shaders, this bytecode is also recompiled when it
                    // was disposed, not only when it is null.
                    if (m_crGeometryShaderLineListFloatArray == null || m_crGeometryShaderLineListFloatArray.IsDisposed)
                    {
                        m_crGeometryShaderLineListFloatArray = GetShaderFromResource(_input, "GSLineListFloatArray", "gs_4_0", shaderFlags, false, sm, EffectFlags.None);
                    }
                    m_geometryShaderLineListFloatArray = new GeometryShader(m_device, m_crGeometryShaderLineListFloatArray);
                    m_geometryShaderLineListFloatArray.DebugName = "GSLineListFloatArray";
                }
                if (m_geometryShaderLineListClamped == null || m_geometryShaderLineListClamped.IsDisposed)
                {
                    // This bytecode is not stored. It is compiled every time the shader object
                    // needs creating and disposed right after use.
                    var gsbytecode = GetShaderFromResource(_input, "GSLineListFloatClamped", "gs_4_0", shaderFlags, false, sm, EffectFlags.None);
                    m_geometryShaderLineListClamped = new GeometryShader(m_device, gsbytecode);
                    m_geometryShaderLineListClamped.DebugName = "GSLineListFloatClamped";
                    gsbytecode.Dispose();
                }

                #region Create Input Layout
                // 2D textured vertex: float2 position at bytes 0–7, BGRA color at 8–11, float2
                // texcoord at 12–19, giving a 20-byte stride in slot 0.
                UpdateInputLayout(ref m_inputLayoutVSTexture, m_crVertexShader_VSTexture,
                    new InputElement[]{
                                new InputElement("POSITION", 0, global::SharpDX.DXGI.Format.R32G32_Float, 0, 0),
                                new InputElement("COLOR", 0, global::SharpDX.DXGI.Format.B8G8R8A8_UNorm, 8, 0),
                                new InputElement("TEXCOORD", 0, global::SharpDX.DXGI.Format.R32G32_Float, 12, 0)
                     },
                    "m_inputLayoutVSTexture");


                // Same vertex as the plain texture layout, plus a per-instance float2 TEXCOORD1
                // read from slot 1, which advances once per instance.
                UpdateInputLayout(ref m_inputLayoutVSTextureInstanced, m_crVertexShader_VSTextureInstanced,
                    new InputElement[]{
                                new InputElement("POSITION", 0, global::SharpDX.DXGI.Format.R32G32_Float, 0, 0),
                                new InputElement("COLOR", 0, global::SharpDX.DXGI.Format.B8G8R8A8_UNorm, 8, 0),
                                new InputElement("TEXCOORD", 0, global::SharpDX.DXGI.Format.R32G32_Float, 12, 0),
                                new InputElement("TEXCOORD", 1, global::SharpDX.DXGI.Format.R32G32_Float, 0, 1, InputClassification.PerInstanceData, 1),
                    },
                    "m_inputLayoutVSTextureInstanced");


                UpdateInputLayout(ref m_inputLayoutVSPosColor, m_crVertexShader_VS,
                    new InputElement[]{
                        new InputElement("POSITION", 0, global::SharpDX.DXGI.Format.R32G32_Float, 0, 0),
                        new InputElement("COLOR", 0, global::SharpDX.DXGI.Format.B8G8R8A8_UNorm, 8, 0)
                    },
                    "m_inputLayoutVSPosColor");

                // 2D value vertex: float2 position followed by a single float value at byte 8,
                // bound to the PSIZE semantic, for a 12-byte stride.
                UpdateInputLayout(ref m_inputLayoutVSPosValue, m_crVertexShaderValue_VS,
                    new InputElement[]{
                        new InputElement("POSITION",0, global::SharpDX.DXGI.Format.R32G32_Float, 0, 0),
                        new InputElement("PSIZE",0, global::SharpDX.DXGI.Format.R32_Float, 8, 0)
                    },
                    "m_inputLayoutVSPosValue");

                // Per-vertex position and color in slot 0. Instance position and instance color
                // come from separate buffers in slots 1 and 2, each starting at offset 0.
                UpdateInputLayout(ref m_inputLayoutVSPosColorInstanced, m_crVertexShader_VSInstanced,
                    new InputElement[]{
                                new InputElement("POSITION",0, global::SharpDX.DXGI.Format.R32G32_Float, 0, 0),
                                new InputElement("COLOR",0,global::SharpDX.DXGI.Format.B8G8R8A8_UNorm, 8, 0),
                                new InputElement("INSTANCEPOS", 0, global::SharpDX.DXGI.Format.R32G32_Float, 0, 1, InputClassification.PerInstanceData, 1),
                                new InputElement("INSTANCECOL", 0, global::SharpDX.DXGI.Format.B8G8R8A8_UNorm, 0, 2, InputClassification.PerInstanceData, 1)
                    },
                    "m_inputLayoutVSPosColorInstanced");

                // 3D vertex of position (0), normal (12) and color (24), for a 28-byte stride.
                // Instance position, color and float3 size come from slots 1, 2 and 3.
                UpdateInputLayout(ref m_inputLayoutVSPosNormalColorTexInstanced3D, m_crVertexShader_VSInstanced3D,
                    new InputElement[]{
                                new InputElement("POSITION", 0, global::SharpDX.DXGI.Format.R32G32B32_Float, 0, 0),
                                new InputElement("NORMAL", 0, global::SharpDX.DXGI.Format.R32G32B32_Float, 0+12, 0),
                                new InputElement("COLOR",0,global::SharpDX.DXGI.Format.B8G8R8A8_UNorm, 0+12+12, 0),
                                new InputElement("INSTANCEPOS", 0, global::SharpDX.DXGI.Format.R32G32B32_Float, 0, 1, InputClassification.PerInstanceData, 1),
                                new InputElement("INSTANCECOLOR", 0, global::SharpDX.DXGI.Format.B8G8R8A8_UNorm, 0, 2, InputClassification.PerInstanceData, 1),
                                new InputElement("INSTANCESIZE", 0, global::SharpDX.DXGI.Format.R32G32B32_Float, 0, 3, InputClassification.PerInstanceData, 1),
                    },
                    "m_inputLayoutVSPosNormalColorTexInstanced3D");

                // 3D position plus color at byte 12, for a 16-byte stride.
                UpdateInputLayout(ref m_inputLayoutVSPos3DColor, m_crVertexShader3DPosColor_VS,
                    new InputElement[]{
                        new InputElement("POSITION", 0, global::SharpDX.DXGI.Format.R32G32B32_Float, 0, 0),
                        new InputElement("COLOR",0,global::SharpDX.DXGI.Format.B8G8R8A8_UNorm, 0+12, 0),
                    },
                    "m_inputLayoutVSPos3DColor");
                UpdateInputLayout(ref m_inputLayoutVSPos3DWithNormalColor, m_crVertexShader3D_VS,
                    new InputElement[]{
                                new InputElement("POSITION", 0, global::SharpDX.DXGI.Format.R32G32B32_Float, 0, 0),
                                new InputElement("NORMAL", 0, global::SharpDX.DXGI.Format.R32G32B32_Float, 0+12, 0),
                                new InputElement("COLOR",0,global::SharpDX.DXGI.Format.B8G8R8A8_UNorm, 0+12+12, 0)
                    },
                    "m_inputLayoutVSPos3DWithNormalColor");

                // Bytecode compiled only to give this layout a matching signature. It is disposed
                // straight after, and no shader object is made from it here.
                var crVertexShader3D_VS_ = GetShaderFromResource(_input, "VSBasicNmVcContourMapValue", "vs_4_0");
                UpdateInputLayout(ref m_inputLayoutVSPos3DWithNormalValue, crVertexShader3D_VS_,
                    new InputElement[]{
                                new InputElement("POSITION", 0, global::SharpDX.DXGI.Format.R32G32B32_Float, 0, 0),
                                new InputElement("NORMAL", 0, global::SharpDX.DXGI.Format.R32G32B32_Float, 0+12, 0),
                                new InputElement("PSIZE",0,global::SharpDX.DXGI.Format.R32_Float, 0+12+12, 0),
                    },
                    "m_inputLayoutVSPos3DWithNormalValue");
                crVertexShader3D_VS_.Dispose(); crVertexShader3D_VS_ = null;

                // Position at 0 and a scalar value at 12 (PSIZE), for a 16-byte stride. The
                // temporary bytecode is released once the layout exists.
                var ilf = GetShaderFromResource(_input, "VSBasicContourMapValue", "vs_4_0");
                UpdateInputLayout(ref m_inputLayoutVSPos3DWithValue, ilf,
                    new InputElement[]{
                                new InputElement("POSITION", 0, global::SharpDX.DXGI.Format.R32G32B32_Float, 0, 0),
                                new InputElement("PSIZE",0,global::SharpDX.DXGI.Format.R32_Float, 0+12, 0),
                    },
                    "m_inputLayoutVSPos3DWithValue");
                ilf.Dispose();

                ilf = null;

                // Hairline vertices carry only a float3 position, so the stride is 12 bytes.
                UpdateInputLayout(ref m_inputLayoutVSHairline, m_crVertexShader3DHairline_VS,
                    new InputElement[]{
                        new InputElement("POSITION", 0, global::SharpDX.DXGI.Format.R32G32B32_Float, 0, 0),
                    },
                    "m_inputLayoutVSHairline");

                // Textured 3D vertex: position 0, normal 12, color 24, texcoord 28, for a 36-byte
                // stride.
                UpdateInputLayout(ref m_inputLayoutVSPos3DColorTexture, m_crVertexShader3D_VS_MaterialTex,
                    new InputElement[]{
                                new InputElement("POSITION", 0, global::SharpDX.DXGI.Format.R32G32B32_Float, 0, 0),
                                new InputElement("NORMAL", 0, global::SharpDX.DXGI.Format.R32G32B32_Float, 0+12, 0),
                                new InputElement("COLOR", 0, global::SharpDX.DXGI.Format.B8G8R8A8_UNorm, 0+12+12, 0),
                                new InputElement("TEXCOORD", 0, global::SharpDX.DXGI.Format.R32G32_Float, 0+12+12+4, 0),
                               
                    }, "m_inputLayoutVSPos3DColorTexture");

                // Same 36-byte vertex as the textured 3D layout. Here the per-instance size in
                // slot 3 is a float2, unlike the float3 size of the 3D instanced layout.
                UpdateInputLayout(ref m_inputLayoutVSPosColorInstanced3DFor2DShapes, m_crVertexShader_VSInstanced3DFor2DShapes,
                    new InputElement[]{   // offset  4 bytes per float
                                new InputElement("POSITION", 0, global::SharpDX.DXGI.Format.R32G32B32_Float, 0, 0),     //  0  3 floats          
                                new InputElement("NORMAL", 0, global::SharpDX.DXGI.Format.R32G32B32_Float, 3*4, 0),   // 12  3 x 4 = 12
                                new InputElement("COLOR", 0, global::SharpDX.DXGI.Format.B8G8R8A8_UNorm, 3*4+3*4, 0),   // 24 
                                new InputElement("TEXCOORD", 0, global::SharpDX.DXGI.Format.R32G32_Float, 3*4+3*4+4, 0),
                                new InputElement("INSTANCEPOS", 0, global::SharpDX.DXGI.Format.R32G32B32_Float, 0, 1, InputClassification.PerInstanceData, 1),
                                new InputElement("INSTANCECOLOR", 0, global::SharpDX.DXGI.Format.B8G8R8A8_UNorm, 0, 2, InputClassification.PerInstanceData, 1),
                                new InputElement("INSTANCESIZE", 0, global::SharpDX.DXGI.Format.R32G32_Float, 0, 3, InputClassification.PerInstanceData, 1),
                    },
                    "m_inputLayoutVSPosColorInstanced3D");

                // Volume vertices carry position and normal only, for a 24-byte stride.
                UpdateInputLayout(ref m_inputLayoutVSVolume, m_crVertexShader3D_VS_Volume,
                    new InputElement[]{
                                new InputElement("POSITION", 0, global::SharpDX.DXGI.Format.R32G32B32_Float, 0, 0)     ,  
                                new InputElement("NORMAL", 0, global::SharpDX.DXGI.Format.R32G32B32_Float, 12, 0)   
                    },
                    "m_inputLayoutVSVolume");

                // A single float per vertex. The float-array shaders read one value per entry.
                UpdateInputLayout(ref m_inputLayoutFloat, m_crVertexShaderFloatArray,
                    new InputElement[]{
                        new InputElement("POSITION",0,global::SharpDX.DXGI.Format.R32_Float,0,0)
                    },
                    "m_inputLayoutFloat");


                // A float2 per vertex, used by the VSOFXY shader.
                UpdateInputLayout(ref m_inputLayoutFloatPoint, m_crVertexShaderOFXY,
                    new InputElement[]{
                        new InputElement("POSITION",0,global::SharpDX.DXGI.Format.R32G32_Float,0,0)
                    },
                    "m_inputLayoutFloatPoint");

                // Patterned-line vertex: position 0, color 8, texcoord 12, and a 32-bit unsigned
                // pattern value at 20 under the second COLOR semantic, for a 24-byte stride.
                UpdateInputLayout(ref m_inputLayoutPatternedLine, m_crVertexShaderPatternedLine,
                    new InputElement[]{
                                new InputElement("POSITION", 0, global::SharpDX.DXGI.Format.R32G32_Float, 0, 0),
                                new InputElement("COLOR",0,global::SharpDX.DXGI.Format.B8G8R8A8_UNorm, 8, 0),
                                new InputElement("TEXCOORD",0,global::SharpDX.DXGI.Format.R32G32_Float,12,0),
                                new InputElement("COLOR",1,global::SharpDX.DXGI.Format.R32_UInt,20,0)
                     },
                    "m_inputLayoutPatternedLine");

                #endregion

                // Render states are built after all shaders and layouts exist, as the last
                // device-dependent step before the constant buffers.
                UpdateRenderStates();

                // Clip-plane data starts with an empty mask, so no 3D clip plane is active until
                // one is set.
                m_bufferClipPlanes = new ClipPlanes_buffer();
                m_i3DClipPlaneMask = 0;
                m_bufferPerObject3D = new ConstantBufferPer3DObject_buffer();
                // The per-object 3D constant buffer is allocated and filled with its starting
                // values here, after the device is known to be valid.
                Initialize3DBufferPerObject();

                // This is the single success exit. Every earlier failure has already returned
                // false or rethrown.
                return true;
            }
            #endregion
        }

        #endregion
    }
}

/*
 * Brings up a Direct3D 11 rendering backend through SharpDX for a WPF-hosted engine, running each
 * stage in order and returning false at the first one that fails. It picks an adapter or falls
 * back to WARP, settles the anti-aliasing sample count the device supports, creates the device
 * and, unless headless, a swap chain bound to a window handle. It then compiles the vertex, pixel
 * and geometry shaders from one shared source and builds the input layouts that bind vertex
 * formats to them. Every failure adds an entry to the rbicu error list and goes through the local
 * Fail helper, which calls rbgbj before returning false.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using ElvaRo;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.Charting;
using SharpDX;
using SharpDX.D3DCompiler;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using Device = SharpDX.Direct3D11.Device;

internal partial class tavum : RenderingEngineBase, tavwt
{
    /// <summary>
    /// The attribute lets the catch blocks in this method receive corrupted-state exceptions such
    /// as access violations, which .NET Framework otherwise lets bypass them. Device and swap chain
    /// creation can raise these.
    /// </summary>
    [HandleProcessCorruptedStateExceptions]
    public override bool rbhmc(object host, tavwu settings)
    {
        // The base class runs first, so every field assigned below overrides whatever it set.
        base.rbhmc(host, settings);
        m_rendererDeviceType = ((settings.rbgvj == tavvg.rbgqj) ? tavwh.rbfee : tavwh.rbfef);
        rbfpr = settings.rbgvp;
        // rbfwj goes up by one on each call, whether or not that call succeeds.
        rbfwj++;
        m_uiFrameCount = 0u;
        rbfps = 0L;
        // The sample description returns to zero here and gets its real count only after the
        // device reports which multisample counts it supports.
        rbfpa.Count = 0;
        rbfpa.Quality = 0;
        // The adapter kept from an earlier call is passed to rbhzt before anything new is created.
        // The same ref-based helper comes before each later field replacement.
        RenderingEngineBase.rbhzt(ref rbfwi);
        rbfur.rbhrd = 100;
        // Each call starts a new error list, so rbicu holds only the errors of the latest attempt.
        rbicu = new List<Exception>();
        rbfwz = (settings.rbgvq && rbfwx);
        // The device gets the SingleThreaded creation flag exactly when tavrp.rbegl is true.
        bool multiThreaded = !tavrp.rbegl;
        Configuration.EnableReleaseOnFinalizer = false;
        Configuration.EnableObjectTracking = false;
        Configuration.EnableTrackingReleaseOnFinalizer = false;
        // rbgbj runs before any resource is created, and Fail calls it again on every failure
        // path, so both the start and the failure paths go through the same routine.
        rbgbj();
        rbfpx = default(BlendStateDescription);
        rbfop = default(RasterizerStateDescription);
        // The rasterizer fills solid triangles, culls back faces and turns off depth clipping.
        // Only the description is stored here.
        rbfop.IsDepthClipEnabled = false;
        rbfop.FillMode = FillMode.Solid;
        rbfop.CullMode = CullMode.Back;
        // DirectX initialisation is attempted only while rbemx is false. Its message output is
        // discarded; only the success flag is kept.
        if (!rbemx)
        {
            rbemx = DirectXInit.InitDirectX(out string initMessage, DirectXInit.DxVersion.DX11);
        }
        m_uiAntiAliasFactor = settings.rbgvg;
        m_bVSync = settings.rbgvh;
        rbicr = settings.rbgvi;
        m_bIsWPFControl = settings.rbgvl;
        // True means a hardware adapter is chosen and a hardware device is created. False skips
        // adapter enumeration and uses the WARP driver.
        rbfpq = settings.rbgvj == tavvg.rbgqj;
        m_fontsQuality = settings.rbgvo;
        rbfpt = host as ContentControl;
        // The host must be a ContentControl. Any other host records an error and fails before any
        // DXGI or Direct3D object is created.
        if (rbfpt != null)
        {
            // The back buffer size is the control's layout size times the DPI factor, truncated
            // and clamped to at least 1. For example, a width of 300 at a factor of 1.25 gives
            // 375, and a width of 0 gives 1.
            m_iBackBufferW = Math.Max((int)(rbfpt.ActualWidth * m_sizeDpiFactor.Width), 1);
            m_iBackBufferH = Math.Max((int)(rbfpt.ActualHeight * m_sizeDpiFactor.Height), 1);
            // The handle of the enclosing window becomes the parent handle, or zero when the
            // control is not yet attached to a window.
            Window window = Window.GetWindow(rbfpt);
            if (window != null)
            {
                m_parentHandle = new WindowInteropHelper(window).Handle;
            }
            else
            {
                m_parentHandle = IntPtr.Zero;
            }
        }
        else
        {
            rbicu.Add(new Exception(tawgm.rbqwg(7655)));
            return Fail();
        }
        Adapter adapter = null;
        // The default refresh rate is 60/1. It becomes 0/1 below when VSync is off.
        int refreshNumerator = 60;
        int refreshDenominator = 1;
        rbfpb = Format.B8G8R8A8_UNorm;
        RenderingEngineBase.rbhzt(ref rbfpp);
        // A new DXGI factory replaces the previous one. Adapter enumeration, the swap chain and
        // window association all use this factory.
        rbfpp = new Factory1();
        if (rbfpq)
        {
            List<Adapter> list = null;
            try
            {
                // When no adapters are reported, list stays null and adapter stays null, so the
                // check after this block records the failure.
                int adapterCount = rbfpp.GetAdapterCount();
                if (0 < adapterCount)
                {
                    list = new List<Adapter>(adapterCount);
                    for (int i = 0; i < adapterCount; i++)
                    {
                        Adapter candidate = rbfpp.GetAdapter(i);
                        // Adapters for which rbidf returns true are disposed at once and never
                        // considered.
                        if (!rbidf(candidate.Description.VendorId, candidate.Description.DeviceId, candidate.Description.Description))
                        {
                            list.Add(candidate);
                        }
                        else
                        {
                            candidate?.Dispose();
                        }
                    }
                    // If every adapter was filtered out, initialisation stops here.
                    if (list.Count <= 0)
                    {
                        rbicu.Add(new tawbo(EngineMessageType.RenderDeviceCreateFailed, tawgm.rbqwg(7558), DateTime.Now, null));
                        return Fail();
                    }
                    // The first usable adapter is saved before the list is sorted, so Default
                    // keeps the enumeration order while the other preferences use the order given
                    // by the comparer rbfzp.
                    Adapter firstAdapter = list[0];
                    list.Sort(rbfzp);
                    if (rbfpr == GPUPreference.PreferLowPowerGraphics)
                    {
                        // In low-power mode the first adapter in sorted order whose dedicated
                        // video memory gives a positive tavul.rbfnm value wins. If none qualifies,
                        // adapter stays null.
                        for (int j = 0; j < list.Count; j++)
                        {
                            if (0 < tavul.rbfnm(list[j].Description.DedicatedVideoMemory) && adapter == null)
                            {
                                adapter = list[j];
                                break;
                            }
                        }
                    }
                    if (adapter == null)
                    {
                        // Default takes the first enumerated adapter and
                        // PreferHighPerformanceGraphics takes the last one after sorting. Any
                        // other preference that reaches this point leaves adapter null and fails
                        // below.
                        switch (rbfpr)
                        {
                            case GPUPreference.Default:
                                adapter = firstAdapter;
                                break;
                            case GPUPreference.PreferHighPerformanceGraphics:
                                adapter = list[list.Count - 1];
                                break;
                        }
                    }
                    if (adapter == null)
                    {
                        rbicu.Add(new Exception(tawgm.rbqwg(7488)));
                        return Fail();
                    }
                    // Every adapter except the chosen one is disposed here, so only the selected
                    // adapter survives enumeration.
                    for (int k = 0; k < list.Count; k++)
                    {
                        if (list[k] != adapter && list[k] != null)
                        {
                            list[k].Dispose();
                        }
                    }
                    list.Clear();
                    // The chosen adapter's dedicated video memory is stored in rbfps. It becomes
                    // -1 if enumeration throws and 0 if the adapter is rejected below.
                    rbfps = (long)adapter.Description.DedicatedVideoMemory;
                }
            }
            catch (Exception)
            {
                rbfps = -1L;
                tawak.rbhso(list);
                RenderingEngineBase.rbhzt(ref rbfpp);
                throw;
            }
            bool noUsableAdapter = false;
            string text = tawgm.rbqwg(7533);
            // This branch is reached when enumeration found no adapters.
            if (adapter == null)
            {
                rbicu.Add(new tawbo(EngineMessageType.RenderDeviceCreateFailed, string.Format(tawgm.rbqwg(7368), text), DateTime.Now, null));
                noUsableAdapter = true;
            }
            else if (adapter.Description.DedicatedVideoMemory == PointerSize.Zero)
            {
                rbicu.Add(new tawbo(EngineMessageType.RenderDeviceCreateFailed, string.Format(tawgm.rbqwg(7398), adapter.Description.Description, text), DateTime.Now, null));
                noUsableAdapter = true;
            }
            if (noUsableAdapter)
            {
                rbfps = 0L;
                adapter?.Dispose();
                return Fail();
            }
        }
        rbfwi = adapter;
        // Reuse of the anti-aliasing texture as a render target is allowed only when there is an
        // adapter and its vendor ID is none of the three listed values. Under WARP, rbfwi is null
        // and the flag is false.
        m_bReusingAATextureAsRenderTargetSupported = (rbfwi != null && 32902 != rbfwi.Description.VendorId && 32903 != rbfwi.Description.VendorId && 4318 != rbfwi.Description.VendorId);
        // The device description and vendor ID are filled in only on the first successful lookup.
        // A fallback string is used when the adapter is absent or its description is empty.
        if (string.IsNullOrEmpty(rbfpv))
        {
            if (adapter != null)
            {
                rbfpv = adapter.Description.Description;
                m_iVendorId = adapter.Description.VendorId;
            }
            if (string.IsNullOrEmpty(rbfpv))
            {
                rbfpv = tawgm.rbqwg(7267);
            }
        }
        // The requested factor is capped at 32 and rounded down to a power of two. For example, 6
        // has log2 about 2.58, which truncates to 2 and gives 4. A factor of 0 passes the
        // power-of-two test and becomes 1 at the last step.
        int aaFactor = (int)m_uiAntiAliasFactor;
        if (32 < aaFactor)
        {
            aaFactor = 32;
        }
        if ((aaFactor & (aaFactor - 1)) != 0)
        {
            aaFactor = (int)Math.Pow(2.0, (double)(int)Math.Log(aaFactor, 2.0));
        }
        if (aaFactor <= 0)
        {
            aaFactor = 1;
        }
        // A WPF control gets its own HwndSource sized to the back buffer. Its handle replaces the
        // parent handle and becomes rbfpn, the output window for the swap chain.
        if (m_bIsWPFControl)
        {
            try
            {
                RenderingEngineBase.rbhzt(ref rbeqd);
                rbfpn = IntPtr.Zero;
                rbeqd = new HwndSource(0, 0, 0, 0, 0, m_iBackBufferW, m_iBackBufferH, tawgm.rbqwg(7069), IntPtr.Zero);
            }
            catch (Exception ex)
            {
                rbicu.Add(ex);
                rbidh(MessageSeverity.RecoverableError, EngineMessageType.RenderDeviceCreateFailed, tawgm.rbqwg(4286), string.Format(tawgm.rbqwg(4189), ex.ToString()), this, this, DateTime.Now);
                return Fail();
            }
            m_parentHandle = rbeqd.Handle;
            rbfpn = m_parentHandle;
            // The image surface rbicw is locked, its back buffer is detached by setting
            // IntPtr.Zero, and it is unlocked again, so it does not keep showing the surface from
            // a previous device.
            if (rbicw != null && !m_bHeadless)
            {
                rbicw.Lock();
                rbicw.SetBackBuffer(D3DResourceType.IDirect3DSurface9, IntPtr.Zero);
                rbicw.Unlock();
            }
        }
        if (!m_bVSync)
        {
            // A 0/1 refresh rate in the mode description replaces the 60/1 default when VSync is
            // off.
            refreshNumerator = 0;
            refreshDenominator = 1;
        }
        DriverType driverType = rbfpq ? DriverType.Hardware : DriverType.Warp;
        // BGRA support is always requested, since the back buffer format chosen above is B8G8R8A8.
        DeviceCreationFlags creationFlags = DeviceCreationFlags.BgraSupport;
        if (!multiThreaded)
        {
            creationFlags |= DeviceCreationFlags.SingleThreaded;
        }
        int aaRetries = 0;
        // rbfus is cleared here and built again only after the device, shaders setup and checks
        // below succeed.
        RenderingEngineBase.rbhzt(ref rbfus);
        try
        {
            Device device = null;
            try
            {
                // A hardware device is created on the chosen adapter. Without an adapter, or for
                // WARP, the device is created from the driver type alone. Both use the feature
                // levels in rbftt.
                device = ((adapter != null && driverType == DriverType.Hardware) ? new Device(adapter, creationFlags, rbftt) : new Device(driverType, creationFlags, rbftt));
            }
            catch
            {
                // If device creation throws, the device and the factory are released, and the
                // exception is rethrown to the outer catch, which classifies it and calls Fail.
                RenderingEngineBase.rbhzt(ref device);
                RenderingEngineBase.rbhzt(ref rbfpp);
                throw;
            }
            int qualityLevels = 0;
            // The sample count is halved until the device reports at least one quality level for
            // the back buffer format. For example, 8 unsupported, 4 unsupported, 2 supported gives
            // 2. If even 1 reports none, aaRetries reaches 1 and the loop stops at 1.
            while (0 >= qualityLevels && 0 < aaFactor && aaRetries < 1)
            {
                qualityLevels = device.CheckMultisampleQualityLevels(rbfpb, aaFactor);
                if (0 >= qualityLevels)
                {
                    aaFactor /= 2;
                    if (1 > aaFactor)
                    {
                        aaFactor = 1;
                        aaRetries++;
                    }
                }
            }
            // The settled count is written back to the setting and into rbfpa with quality index
            // 0.
            m_uiAntiAliasFactor = (uint)aaFactor;
            qualityLevels = 0;
            rbfpa.Count = aaFactor;
            rbfpa.Quality = qualityLevels;
            // The immediate context, swap chain and device from a previous call are passed to
            // rbhzt before the new device is stored.
            RenderingEngineBase.rbhzt(ref rbfnz);
            RenderingEngineBase.rbhzt(ref rbfoh);
            RenderingEngineBase.rbhzt(ref rbfoz);
            rbfoz = device;
            // A headless engine creates no swap chain; rendering then has no window output.
            if (!m_bHeadless)
            {
                Version version = Environment.OSVersion.Version;
                // The flip model is used only for WPF controls on OS version 6.2 or later, or
                // major version 10 and above. For example, 6.1 gives Discard and 6.2 gives
                // FlipSequential.
                bool useFlipModel = m_bIsWPFControl && (10 <= version.Major || (6 <= version.Major && 2 <= version.Minor));
                // Flip-model swap chains cannot be multisampled, so they always use one sample.
                // The negotiated rbfpa applies only to the Discard path.
                SwapChainDescription swapChainDescription = new SwapChainDescription
                {
                    BufferCount = 2,
                    ModeDescription = new ModeDescription(m_iBackBufferW, m_iBackBufferH, new Rational(refreshNumerator, refreshDenominator), rbfpb),
                    IsWindowed = true,
                    OutputHandle = rbfpn,
                    SampleDescription = (useFlipModel ? new SampleDescription(1, 0) : rbfpa),
                    SwapEffect = (useFlipModel ? SwapEffect.FlipSequential : SwapEffect.Discard),
                    Usage = Usage.RenderTargetOutput,
                    Flags = SwapChainFlags.AllowModeSwitch
                };
                rbfoh = new SwapChain(rbfpp, rbfoz, swapChainDescription);
            }
            if (rbfoz != null)
            {
                rbfnz = rbfoz.ImmediateContext;
            }
        }
        catch (Exception ex)
        {
            // This is the HRESULT for out of memory. SharpDX errors with this code get a message
            // built from the text ending in ex.Message, other SharpDX errors get the full
            // exception text, and non-SharpDX errors are recorded as device-creation failures.
            const int OutOfMemoryCode = unchecked((int)0x8007000E);
            RenderingEngineBase.rbhzt(ref adapter);
            SharpDXException dxException = ex as SharpDXException;
            if (dxException != null)
            {
                if (dxException.ResultCode.Code == OutOfMemoryCode)
                {
                    rbicu.Add(new tawbo(EngineMessageType.MemoryAllocationError, tawgm.rbqwg(28599) + ex.Message, DateTime.Now, ex));
                }
                else
                {
                    rbicu.Add(new tawbo(EngineMessageType.MemoryAllocationError, string.Format(tawgm.rbqwg(28584), ex.ToString()), DateTime.Now, ex));
                }
            }
            else
            {
                rbicu.Add(new tawbo(EngineMessageType.RenderDeviceCreateFailed, tawgm.rbqwg(28599) + ex.Message, DateTime.Now, ex));
            }
            return Fail();
        }
        // This check catches the case where no exception was thrown but no device was stored.
        if (rbfoz == null)
        {
            rbicu.Add(new Exception(tawgm.rbqwg(28538)));
            return Fail();
        }
        rbfpu = rbfoz.FeatureLevel;
        try
        {
            if (!m_bHeadless)
            {
                // Windowed engines tell DXGI to ignore Alt+Enter on the output window. Headless
                // engines instead get a new factory, which replaces the one used for enumeration.
                rbfpp.MakeWindowAssociation(rbfpn, WindowAssociationFlags.IgnoreAltEnter);
            }
            else
            {
                if (rbfpp != null)
                {
                    RenderingEngineBase.rbhzt(ref rbfpp);
                }
                rbfpp = new Factory1();
            }
            // Threading support is queried and both results are discarded.
            rbfoz.CheckThreadingSupport(out var _, out var _);
            // The value returned by rbgam for the current back-buffer size is passed straight to
            // rbgaf.
            var value = rbgam(m_iBackBufferW, m_iBackBufferH);
            rbgaf(value);
            // When rbfww is false, rbgce runs. A hardware engine then also needs rbfxa to be true
            // afterwards, or initialisation fails.
            if (!rbfww)
            {
                rbgce();
                if (rbfpq && !rbfxa)
                {
                    rbicu.Add(new tawbo(EngineMessageType.RenderDeviceCreateFailed, tawgm.rbqwg(28434), DateTime.Now, null));
                    return Fail();
                }
            }
            rbgbg();
        }
        catch (NotImplementedException)
        {
            return Fail();
        }
        catch (Exception ex)
        {
            SharpDXException dxException = ex as SharpDXException;
            // Shader compilation errors become a shader-loading message. Out-of-memory SharpDX
            // errors are stored as they are, and anything else is wrapped with a generic message.
            if (ex is CompilationException)
            {
                rbicu.Add(new tawbo(EngineMessageType.ShaderLoadingFailed, tawgm.rbqwg(28343), DateTime.Now, null));
            }
            else if (dxException != null && dxException.ResultCode.Code == unchecked((int)0x8007000E))
            {
                rbicu.Add(ex);
            }
            else
            {
                rbicu.Add(new Exception(tawgm.rbqwg(28221), ex));
            }
            return Fail();
        }
        // rbfus is created only once the device and the steps above have succeeded.
        rbfus = new tavub(this);
        // The WPF Image is created once and then kept across later calls.
        if (m_bIsWPFControl && rbemq == null)
        {
            rbemq = new Image();
            rbemq.Tag = tawgm.rbqwg(28034);
        }
        rbfub = false;
        string source = tavtu.rbfeq;
        ShaderFlags shaderFlags = ShaderFlags.None;
        // These macros are built from four values and passed only to the compilations that take
        // the full argument list. The other compilations use the default arguments of rbfzr.
        ShaderMacro[] macros = tavtu.rbfep(new int[] { rbftu, rbftv, rbftw, rbftx });
        // All vertex and pixel shader bytecode is compiled from one source string on every call.
        // The second name argument selects one of two shader profiles.
        rbfra = rbfzr(source, tawgm.rbqwg(28071), tawgm.rbqwg(27985));
        rbfrc = rbfzr(source, tawgm.rbqwg(27992), tawgm.rbqwg(27985), shaderFlags, false, macros, EffectFlags.None);
        rbfrd = rbfzr(source, tawgm.rbqwg(28024), tawgm.rbqwg(27985));
        rbfre = rbfzr(source, tawgm.rbqwg(27923), tawgm.rbqwg(27985));
        rbfrf = rbfzr(source, tawgm.rbqwg(27918), tawgm.rbqwg(27985));
        rbfrm = rbfzr(source, tawgm.rbqwg(27950), tawgm.rbqwg(27985));
        rbfrn = rbfzr(source, tawgm.rbqwg(27866), tawgm.rbqwg(27985));
        rbfro = rbfzr(source, tawgm.rbqwg(27903), tawgm.rbqwg(27985));
        rbfrp = rbfzr(source, tawgm.rbqwg(27793), tawgm.rbqwg(27806));
        rbfse = rbfzr(source, tawgm.rbqwg(27781), tawgm.rbqwg(27806), shaderFlags, false, macros, EffectFlags.None);
        rbfsc = rbfzr(source, tawgm.rbqwg(27790), tawgm.rbqwg(27806));
        rbfsd = rbfzr(source, tawgm.rbqwg(27824), tawgm.rbqwg(27806));
        rbfrt = rbfzr(source, tawgm.rbqwg(27822), tawgm.rbqwg(27806));
        rbfrg = rbfzr(source, tawgm.rbqwg(27719), tawgm.rbqwg(27985), shaderFlags, false, macros, EffectFlags.None);
        rbfrq = rbfzr(source, tawgm.rbqwg(27748), tawgm.rbqwg(27806), shaderFlags, false, macros, EffectFlags.None);
        rbfrh = rbfzr(source, tawgm.rbqwg(27668), tawgm.rbqwg(27985), shaderFlags, false, macros, EffectFlags.None);
        rbfri = rbfzr(source, tawgm.rbqwg(27557), tawgm.rbqwg(27985), shaderFlags, false, macros, EffectFlags.None);
        rbfrb = rbfzr(source, tawgm.rbqwg(27473), tawgm.rbqwg(27985));
        rbfrv = rbfzr(source, tawgm.rbqwg(27469), tawgm.rbqwg(27985), shaderFlags, false, macros, EffectFlags.None);
        rbfru = rbfzr(source, tawgm.rbqwg(27493), tawgm.rbqwg(27806));
        rbfrx = rbfzr(source, tawgm.rbqwg(27409), tawgm.rbqwg(27985), shaderFlags, false, macros, EffectFlags.None);
        rbfry = rbfzr(source, tawgm.rbqwg(27453), tawgm.rbqwg(27985), shaderFlags, false, macros, EffectFlags.None);
        rbfrz = rbfzr(source, tawgm.rbqwg(27356), tawgm.rbqwg(27806), shaderFlags, false, macros, EffectFlags.None);
        rbfsa = rbfzr(source, tawgm.rbqwg(27343), tawgm.rbqwg(27806), shaderFlags, false, macros, EffectFlags.None);
        rbfsb = rbfzr(source, tawgm.rbqwg(27389), tawgm.rbqwg(27806), shaderFlags, false, macros, EffectFlags.None);
        rbfrw = rbfzr(source, tawgm.rbqwg(27373), tawgm.rbqwg(27985), shaderFlags, false, macros, EffectFlags.None);
        rbgac();
        // A shader object is created only when the field is null or already disposed, so a
        // repeated call keeps live shader objects. Each one takes its bytecode from the
        // compilation results above.
        if (rbfcq == null || rbfcq.IsDisposed)
        {
            rbfcq = new VertexShader(rbfoz, (byte[])rbfra, null);
            rbfcq.DebugName = tawgm.rbqwg(28071);
        }
        if (rbfcm == null || rbfcm.IsDisposed)
        {
            rbfcm = new VertexShader(rbfoz, (byte[])rbfrb, null);
            rbfcm.DebugName = tawgm.rbqwg(27473);
        }
        if (rbfcr == null || rbfcr.IsDisposed)
        {
            rbfcr = new VertexShader(rbfoz, (byte[])rbfrc, null);
            rbfcr.DebugName = tawgm.rbqwg(27992);
        }
        if (rbfcs == null || rbfcs.IsDisposed)
        {
            rbfcs = new VertexShader(rbfoz, (byte[])rbfrd, null);
            rbfcs.DebugName = tawgm.rbqwg(27283);
        }
        if (rbfqc == null || rbfqc.IsDisposed)
        {
            rbfqc = new VertexShader(rbfoz, (byte[])rbfre, null);
            rbfqc.DebugName = tawgm.rbqwg(27265);
        }
        if (rbfdd == null || rbfdd.IsDisposed)
        {
            rbfdd = new PixelShader(rbfoz, (byte[])rbfrp, null);
            rbfdd.DebugName = tawgm.rbqwg(27793);
        }
        if (rbfcw == null || rbfcw.IsDisposed)
        {
            rbfcw = new VertexShader(rbfoz, (byte[])rbfrm, null);
            rbfcw.DebugName = tawgm.rbqwg(27950);
        }
        if (rbfcx == null || rbfcx.IsDisposed)
        {
            rbfcx = new VertexShader(rbfoz, (byte[])rbfrn, null);
            rbfcx.DebugName = tawgm.rbqwg(27866);
        }
        if (rbfda == null || rbfda.IsDisposed)
        {
            rbfda = new VertexShader(rbfoz, (byte[])rbfro, null);
            rbfda.DebugName = tawgm.rbqwg(27903);
        }
        if (rbfdg == null || rbfdg.IsDisposed)
        {
            rbfdg = new PixelShader(rbfoz, (byte[])rbfsc, null);
            rbfdg.DebugName = tawgm.rbqwg(27790);
        }
        if (rbfql == null || rbfql.IsDisposed)
        {
            rbfql = new PixelShader(rbfoz, (byte[])rbfsd, null);
            rbfql.DebugName = tawgm.rbqwg(27824);
        }
        if (rbfde == null || rbfde.IsDisposed)
        {
            rbfde = new PixelShader(rbfoz, (byte[])rbfse, null);
            rbfde.DebugName = tawgm.rbqwg(27781);
        }
        if (rbfdf == null || rbfdf.IsDisposed)
        {
            rbfdf = new PixelShader(rbfoz, (byte[])rbfrq, null);
            rbfdf.DebugName = tawgm.rbqwg(27325);
        }
        if (rbfdj == null || rbfdj.IsDisposed)
        {
            rbfdj = new PixelShader(rbfoz, (byte[])rbfrt, null);
            rbfdj.DebugName = tawgm.rbqwg(27822);
        }
        if (rbfcl == null || rbfcl.IsDisposed)
        {
            rbfcl = new VertexShader(rbfoz, (byte[])rbfrg, null);
            rbfcl.DebugName = tawgm.rbqwg(27719);
        }
        if (rbfcv == null || rbfcv.IsDisposed)
        {
            rbfcv = new VertexShader(rbfoz, (byte[])rbfrh, null);
            rbfcv.DebugName = tawgm.rbqwg(27668);
        }
        if (rbfct == null || rbfct.IsDisposed)
        {
            rbfct = new VertexShader(rbfoz, (byte[])rbfri, null);
            rbfct.DebugName = tawgm.rbqwg(27557);
        }
        if (rbfqd == null || rbfqd.IsDisposed)
        {
            rbfqd = new VertexShader(rbfoz, (byte[])rbfrf, null);
            rbfqd.DebugName = tawgm.rbqwg(27918);
        }
        if (rbfqe == null || rbfqe.IsDisposed)
        {
            rbfqe = new VertexShader(rbfoz, (byte[])rbfrv, null);
            rbfqe.DebugName = tawgm.rbqwg(27469);
        }
        if (rbfqf == null || rbfqf.IsDisposed)
        {
            rbfqf = new VertexShader(rbfoz, (byte[])rbfrw, null);
            rbfqf.DebugName = tawgm.rbqwg(27373);
        }
        if (rbfqm == null || rbfqm.IsDisposed)
        {
            rbfqm = new PixelShader(rbfoz, (byte[])rbfru, null);
            rbfqm.DebugName = tawgm.rbqwg(27493);
        }
        if (rbfqn == null || rbfqn.IsDisposed)
        {
            rbfqn = new PixelShader(rbfoz, (byte[])rbfsa, null);
            rbfqn.DebugName = tawgm.rbqwg(27343);
        }
        if (rbfqo == null || rbfqo.IsDisposed)
        {
            rbfqo = new PixelShader(rbfoz, (byte[])rbfsb, null);
            rbfqo.DebugName = tawgm.rbqwg(27389);
        }
        if (rbfqp == null || rbfqp.IsDisposed)
        {
            rbfqp = new PixelShader(rbfoz, (byte[])rbfrz, null);
            rbfqp.DebugName = tawgm.rbqwg(27356);
        }
        if (rbfqg == null || rbfqg.IsDisposed)
        {
            rbfqg = new VertexShader(rbfoz, (byte[])rbfrx, null);
            rbfqg.DebugName = tawgm.rbqwg(27409);
        }
        if (rbfqh == null || rbfqh.IsDisposed)
        {
            rbfqh = new VertexShader(rbfoz, (byte[])rbfry, null);
            rbfqh.DebugName = tawgm.rbqwg(27453);
        }
        // Geometry shader bytecode is compiled only when its field is empty, so once compiled it
        // is reused on later calls. Several of these use OptimizationLevel3 instead of the default
        // flags.
        if (rbfqq == null || rbfqq.IsDisposed)
        {
            if (rbfsf == null)
            {
                rbfsf = rbfzr(source, tawgm.rbqwg(27261), tawgm.rbqwg(27154), shaderFlags, false, macros, EffectFlags.None);
            }
            rbfqq = new GeometryShader(rbfoz, (byte[])rbfsf, null);
            rbfqq.DebugName = tawgm.rbqwg(27261);
        }
        if (rbfqr == null || rbfqr.IsDisposed)
        {
            if (rbfsg == null)
            {
                rbfsg = rbfzr(source, tawgm.rbqwg(27147), tawgm.rbqwg(27154), shaderFlags, false, macros, EffectFlags.None);
            }
            rbfqr = new GeometryShader(rbfoz, (byte[])rbfsg, null);
            rbfqr.DebugName = tawgm.rbqwg(27147);
        }
        if (rbfqs == null || rbfqs.IsDisposed)
        {
            if (rbfsh == null)
            {
                rbfsh = rbfzr(source, tawgm.rbqwg(27101), tawgm.rbqwg(27154), ShaderFlags.OptimizationLevel3, false, macros, EffectFlags.None);
            }
            rbfqs = new GeometryShader(rbfoz, (byte[])rbfsh, null);
            rbfqs.DebugName = tawgm.rbqwg(27101);
        }
        if (rbfqt == null || rbfqt.IsDisposed)
        {
            if (rbfsi == null)
            {
                rbfsi = rbfzr(source, tawgm.rbqwg(27122), tawgm.rbqwg(27154), ShaderFlags.OptimizationLevel3, false, macros, EffectFlags.None);
            }
            rbfqt = new GeometryShader(rbfoz, (byte[])rbfsi, null);
            rbfqt.DebugName = tawgm.rbqwg(27122);
        }
        if (rbfqu == null || rbfqu.IsDisposed)
        {
            if (rbfsj == null)
            {
                rbfsj = rbfzr(source, tawgm.rbqwg(26474), tawgm.rbqwg(27154), ShaderFlags.OptimizationLevel3, false, macros, EffectFlags.None);
            }
            rbfqu = new GeometryShader(rbfoz, (byte[])rbfsj, null);
            rbfqu.DebugName = tawgm.rbqwg(26474);
        }
        if (rbfqv == null || rbfqv.IsDisposed)
        {
            if (rbfsk == null)
            {
                rbfsk = rbfzr(source, tawgm.rbqwg(26429), tawgm.rbqwg(27154), ShaderFlags.OptimizationLevel3, false, macros, EffectFlags.None);
            }
            rbfqv = new GeometryShader(rbfoz, (byte[])rbfsk, null);
            rbfqv.DebugName = tawgm.rbqwg(26429);
        }
        if (rbfqw == null || rbfqw.IsDisposed)
        {
            if (rbfsl == null)
            {
                rbfsl = rbfzr(source, tawgm.rbqwg(26329), tawgm.rbqwg(27154), ShaderFlags.OptimizationLevel3, false, macros, EffectFlags.None);
            }
            rbfqw = new GeometryShader(rbfoz, (byte[])rbfsl, null);
            rbfqw.DebugName = tawgm.rbqwg(26329);
        }
        if (rbfqx == null || rbfqx.IsDisposed)
        {
            if (rbfsm == null)
            {
                rbfsm = rbfzr(source, tawgm.rbqwg(26362), tawgm.rbqwg(27154), shaderFlags, false, macros, EffectFlags.None);
            }
            rbfqx = new GeometryShader(rbfoz, (byte[])rbfsm, null);
            rbfqx.DebugName = tawgm.rbqwg(26362);
        }
        if (rbfqy == null || rbfqy.IsDisposed)
        {
            if (rbfsn == null || rbfsn.IsDisposed)
            {
                rbfsn = rbfzr(source, tawgm.rbqwg(26265), tawgm.rbqwg(27154), shaderFlags, false, macros, EffectFlags.None);
            }
            rbfqy = new GeometryShader(rbfoz, (byte[])rbfsn, null);
            rbfqy.DebugName = tawgm.rbqwg(26265);
        }
        // This bytecode is used only to create the shader and is disposed straight after, unlike
        // the other results, which stay in fields.
        if (rbfqz == null || rbfqz.IsDisposed)
        {
            CompilationResult bytecode = rbfzr(source, tawgm.rbqwg(26303), tawgm.rbqwg(27154), shaderFlags, false, macros, EffectFlags.None);
            rbfqz = new GeometryShader(rbfoz, (byte[])bytecode, null);
            rbfqz.DebugName = tawgm.rbqwg(26303);
            bytecode.Dispose();
        }
        // Each layout is checked against the bytecode of the shader it feeds. Here, two floats at
        // offset 0, a packed colour at 8 and two floats at 12 give a 20-byte vertex.
        rbfzo(ref rbfsp, rbfrm, new InputElement[3]
        {
            new InputElement(tawgm.rbqwg(26192), 0, Format.R32G32_Float, 0, 0),
            new InputElement(tawgm.rbqwg(26203), 0, Format.B8G8R8A8_UNorm, 8, 0),
            new InputElement(tawgm.rbqwg(26019), 0, Format.R32G32_Float, 12, 0)
        }, tawgm.rbqwg(25938));
        // This layout extends the one above with a second element of the same name at index 1,
        // read per instance from buffer slot 1 and advanced once per instance.
        rbfzo(ref rbfsq, rbfrn, new InputElement[4]
        {
            new InputElement(tawgm.rbqwg(26192), 0, Format.R32G32_Float, 0, 0),
            new InputElement(tawgm.rbqwg(26203), 0, Format.B8G8R8A8_UNorm, 8, 0),
            new InputElement(tawgm.rbqwg(26019), 0, Format.R32G32_Float, 12, 0),
            new InputElement(tawgm.rbqwg(26019), 1, Format.R32G32_Float, 0, 1, InputClassification.PerInstanceData, 1)
        }, tawgm.rbqwg(25982));
        rbfzo(ref rbfss, rbfra, new InputElement[2]
        {
            new InputElement(tawgm.rbqwg(26192), 0, Format.R32G32_Float, 0, 0),
            new InputElement(tawgm.rbqwg(26203), 0, Format.B8G8R8A8_UNorm, 8, 0)
        }, tawgm.rbqwg(25315));
        rbfzo(ref rbfsr, rbfrc, new InputElement[2]
        {
            new InputElement(tawgm.rbqwg(26192), 0, Format.R32G32_Float, 0, 0),
            new InputElement(tawgm.rbqwg(25243), 0, Format.R32_Float, 8, 0)
        }, tawgm.rbqwg(25217));
        // Per-vertex data comes from slot 0. Slots 1 and 2 each supply one value per instance, so
        // one vertex buffer is shared by many instances.
        rbfzo(ref rbfst, rbfrd, new InputElement[4]
        {
            new InputElement(tawgm.rbqwg(26192), 0, Format.R32G32_Float, 0, 0),
            new InputElement(tawgm.rbqwg(26203), 0, Format.B8G8R8A8_UNorm, 8, 0),
            new InputElement(tawgm.rbqwg(25273), 0, Format.R32G32_Float, 0, 1, InputClassification.PerInstanceData, 1),
            new InputElement(tawgm.rbqwg(25261), 0, Format.B8G8R8A8_UNorm, 0, 2, InputClassification.PerInstanceData, 1)
        }, tawgm.rbqwg(25169));
        // The three-float layout has 12 bytes at offset 0, 12 bytes at 12 and a colour at 24, for
        // a 28-byte vertex. Slots 1 to 3 supply per-instance data.
        rbfzo(ref rbfsu, rbfre, new InputElement[6]
        {
            new InputElement(tawgm.rbqwg(26192), 0, Format.R32G32B32_Float, 0, 0),
            new InputElement(tawgm.rbqwg(25202), 0, Format.R32G32B32_Float, 12, 0),
            new InputElement(tawgm.rbqwg(26203), 0, Format.B8G8R8A8_UNorm, 24, 0),
            new InputElement(tawgm.rbqwg(25273), 0, Format.R32G32B32_Float, 0, 1, InputClassification.PerInstanceData, 1),
            new InputElement(tawgm.rbqwg(25209), 0, Format.B8G8R8A8_UNorm, 0, 2, InputClassification.PerInstanceData, 1),
            new InputElement(tawgm.rbqwg(25199), 0, Format.R32G32B32_Float, 0, 3, InputClassification.PerInstanceData, 1)
        }, tawgm.rbqwg(25116));
        rbfzo(ref rbfsz, rbfrh, new InputElement[2]
        {
            new InputElement(tawgm.rbqwg(26192), 0, Format.R32G32B32_Float, 0, 0),
            new InputElement(tawgm.rbqwg(26203), 0, Format.B8G8R8A8_UNorm, 12, 0)
        }, tawgm.rbqwg(25120));
        rbfzo(ref rbfsw, rbfrg, new InputElement[3]
        {
            new InputElement(tawgm.rbqwg(26192), 0, Format.R32G32B32_Float, 0, 0),
            new InputElement(tawgm.rbqwg(25202), 0, Format.R32G32B32_Float, 12, 0),
            new InputElement(tawgm.rbqwg(26203), 0, Format.B8G8R8A8_UNorm, 24, 0)
        }, tawgm.rbqwg(25050));
        // This bytecode exists only to validate the layout, so the using block disposes it at
        // once.
        using (CompilationResult layoutBytecode = rbfzr(source, tawgm.rbqwg(25062), tawgm.rbqwg(27985)))
        {
            rbfzo(ref rbfsx, layoutBytecode, new InputElement[3]
            {
                new InputElement(tawgm.rbqwg(26192), 0, Format.R32G32B32_Float, 0, 0),
                new InputElement(tawgm.rbqwg(25202), 0, Format.R32G32B32_Float, 12, 0),
                new InputElement(tawgm.rbqwg(25243), 0, Format.R32_Float, 24, 0)
            }, tawgm.rbqwg(24985));
        }
        // This temporary bytecode is likewise used only for its layout and is disposed after the
        // layout is built.
        CompilationResult array3 = rbfzr(source, tawgm.rbqwg(24997), tawgm.rbqwg(27985));
        rbfzo(ref rbfsy, array3, new InputElement[2]
        {
            new InputElement(tawgm.rbqwg(26192), 0, Format.R32G32B32_Float, 0, 0),
            new InputElement(tawgm.rbqwg(25243), 0, Format.R32_Float, 12, 0)
        }, tawgm.rbqwg(24924));
        array3.Dispose();
        rbfzo(ref rbftb, rbfri, new InputElement[1]
        {
            new InputElement(tawgm.rbqwg(26192), 0, Format.R32G32B32_Float, 0, 0)
        }, tawgm.rbqwg(24946));
        // This layout takes its bytecode from rbfrk, which is not compiled in this method.
        rbfzo(ref rbfta, rbfrk, new InputElement[4]
        {
            new InputElement(tawgm.rbqwg(26192), 0, Format.R32G32B32_Float, 0, 0),
            new InputElement(tawgm.rbqwg(25202), 0, Format.R32G32B32_Float, 12, 0),
            new InputElement(tawgm.rbqwg(26203), 0, Format.B8G8R8A8_UNorm, 24, 0),
            new InputElement(tawgm.rbqwg(26019), 0, Format.R32G32_Float, 28, 0)
        }, tawgm.rbqwg(24938));
        rbfzo(ref rbfsv, rbfrf, new InputElement[7]
        {
            new InputElement(tawgm.rbqwg(26192), 0, Format.R32G32B32_Float, 0, 0),
            new InputElement(tawgm.rbqwg(25202), 0, Format.R32G32B32_Float, 12, 0),
            new InputElement(tawgm.rbqwg(26203), 0, Format.B8G8R8A8_UNorm, 24, 0),
            new InputElement(tawgm.rbqwg(26019), 0, Format.R32G32_Float, 28, 0),
            new InputElement(tawgm.rbqwg(25273), 0, Format.R32G32B32_Float, 0, 1, InputClassification.PerInstanceData, 1),
            new InputElement(tawgm.rbqwg(25209), 0, Format.B8G8R8A8_UNorm, 0, 2, InputClassification.PerInstanceData, 1),
            new InputElement(tawgm.rbqwg(25199), 0, Format.R32G32_Float, 0, 3, InputClassification.PerInstanceData, 1)
        }, tawgm.rbqwg(24843));
        rbfzo(ref rbftc, rbfrl, new InputElement[2]
        {
            new InputElement(tawgm.rbqwg(26192), 0, Format.R32G32B32_Float, 0, 0),
            new InputElement(tawgm.rbqwg(25202), 0, Format.R32G32B32_Float, 12, 0)
        }, tawgm.rbqwg(24790));
        rbfzo(ref rbftd, rbfrv, new InputElement[1]
        {
            new InputElement(tawgm.rbqwg(26192), 0, Format.R32_Float, 0, 0)
        }, tawgm.rbqwg(24780));
        rbfzo(ref rbfte, rbfrx, new InputElement[1]
        {
            new InputElement(tawgm.rbqwg(26192), 0, Format.R32G32_Float, 0, 0)
        }, tawgm.rbqwg(24831));
        // Two elements share a name at indices 0 and 1. The second is a 32-bit unsigned integer at
        // offset 20, for a 24-byte vertex.
        rbfzo(ref rbftf, rbfry, new InputElement[4]
        {
            new InputElement(tawgm.rbqwg(26192), 0, Format.R32G32_Float, 0, 0),
            new InputElement(tawgm.rbqwg(26203), 0, Format.B8G8R8A8_UNorm, 8, 0),
            new InputElement(tawgm.rbqwg(26019), 0, Format.R32G32_Float, 12, 0),
            new InputElement(tawgm.rbqwg(26203), 1, Format.R32_UInt, 20, 0)
        }, tawgm.rbqwg(24727));
        rbesz();
        // The last steps reset rbfoy and rbfox to default structs and rbfuh to zero, calling rbesz
        // before them and rbfzq after.
        rbfoy = default(tavrz);
        rbfuh = 0u;
        rbfox = default(tavry);
        rbfzq();
        return true;

        // Every failure path calls rbgbj and then returns false. The entries in rbicu stay for the
        // caller to read.
        bool Fail()
        {
            rbgbj();
            return false;
        }
    }
}

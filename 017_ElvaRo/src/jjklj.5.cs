/*
 * Sets up the Direct3D 11 pipeline for the jjklj renderer in one method, mttdc, which runs in a
 * fixed order. It resets per-call state, reads the WPF host control and parameters, then picks and
 * filters a DXGI adapter and normalizes the anti-alias factor. Next it optionally creates an
 * HwndSource window and creates the device and, unless headless, its swap chain. Last it compiles
 * shaders and builds input layouts. Errors are collected in the mttua list, and every early false
 * return is preceded by mtrro(). The factory mtrft, device mtrfd, context mtred and swap chain
 * mtrel are fields shared with the rest of the partial class, and layouts need the compiled
 * bytecode fields, so they are built after compilation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SharpDX;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.DXGI;

internal partial class jjklj : ElvaRo.RenderingEngine.RenderingEngineBase, jjknq
{
  /// <summary>
  /// Returns true only after every stage succeeds, and false with an mttua entry on handled
  /// failures. The attribute lets the catch blocks below also catch corrupted-state exceptions such
  /// as access violations raised inside native driver code, on .NET Framework. Exceptions from
  /// adapter enumeration are rethrown to the caller rather than turned into a false return.
  /// </summary>
  [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
  public override bool mttdc(object hostControl, jjknr parameters)
  {
    base.mttdc(hostControl, parameters);
    // Uses the same test on parameters.mtslz that is stored later in mtrfu and that decides
    // between a hardware and a WARP device.
    m_rendererDeviceType = parameters.mtslz == jjkmd.mtsgv ? jjkne.mtneh : jjkne.mtnel;
    this.mtrfv = parameters.mtsmf;
    // mtrmn counts calls to this method. The frame counter, the dedicated-memory figure mtrfw and
    // the multisample description mtrfe are reset so a repeated initialization starts from zero.
    this.mtrmn++;
    m_uiFrameCount = 0;
    mtrfw = 0;
    this.mtrfe.Count = 0;
    this.mtrfe.Quality = 0;
    // Any adapter held from an earlier initialization is passed to mttqz before a new one is
    // chosen.
    mttqz<SharpDX.DXGI.Adapter>(ref mtrmm);
    this.mtrkv.mttie = 100;
    // mttua is replaced on every call, so it holds only the errors of this attempt.
    mttua = new List<Exception>();
    mtrnd = parameters.mtsmg && mtrnb;
    // The debug layer stays off because this local is never set true. The logging flag depends on
    // jjkim.mtpwj and decides whether SingleThreaded is added to the device flags.
    bool enableDebugLayer = false;
    bool enableAPILogging = !jjkim.mtpwj;

    // These are process-wide SharpDX settings: objects are neither released by finalizers nor
    // tracked, so COM objects created here are released only through explicit calls.
    SharpDX.Configuration.EnableReleaseOnFinalizer = false;
    SharpDX.Configuration.EnableObjectTracking = false;
    SharpDX.Configuration.EnableTrackingReleaseOnFinalizer = false;
    mtrro();
    this.mtrgb = new SharpDX.Direct3D11.BlendStateDescription();
    this.mtret = new SharpDX.Direct3D11.RasterizerStateDescription();
    this.mtret.IsDepthClipEnabled = false;
    this.mtret.FillMode = SharpDX.Direct3D11.FillMode.Solid;
    this.mtret.CullMode = SharpDX.Direct3D11.CullMode.Back;
    // mtqda records a successful InitDirectX call, so the native initialization runs once per
    // instance after it succeeds and is tried again on a later call if it failed.
    if (!mtqda)
    {
      string initMessage;
      mtqda = ElvaRo.DirectXInit.InitDirectX(out initMessage,
        ElvaRo.DirectXInit.DxVersion.DX11);
    }
    m_uiAntiAliasFactor = parameters.mtslw;
    m_bVSync = parameters.mtslx;
    mtttx = parameters.mtsly;
    m_bIsWPFControl = parameters.mtsmb;
    this.mtrfu = parameters.mtslz == jjkmd.mtsgv;
    m_fontsQuality = parameters.mtsme;
    // The host must be a WPF ContentControl. Anything else, including null, records an error and
    // fails before the DXGI factory or device is created.
    this.mtrfx = hostControl as System.Windows.Controls.ContentControl;
    if (this.mtrfx != null)
    {
      // The back-buffer size is the control's layout size scaled by the DPI factor, truncated and
      // clamped to at least 1. ActualWidth 800 at factor 1.25 gives 1000, and a control not yet
      // laid out (width 0) gives 1.
      m_iBackBufferW = System.Math.Max((int)(this.mtrfx.ActualWidth * m_sizeDpiFactor.Width), 1);
      m_iBackBufferH = System.Math.Max((int)(this.mtrfx.ActualHeight * m_sizeDpiFactor.Height), 1);
      // A control not yet placed in a window leaves the parent handle zero. In WPF mode the handle
      // is replaced by the HwndSource handle further down anyway.
      System.Windows.Window parentWindow = System.Windows.Window.GetWindow(this.mtrfx);
      if (parentWindow != null)
      {
        m_parentHandle = new System.Windows.Interop.WindowInteropHelper(parentWindow).Handle;
      }
      else
      {
        m_parentHandle = System.IntPtr.Zero;
      }
    }
    else
    {
      mttua.Add(new Exception(jjkxj.mudtt(3694)));
      mtrro();
      return false;
    }
    Adapter useAdapter = null;
    int antiAliasFactor;
    // 60/1 is the refresh rational used for the swap chain with VSync. It becomes 0/1 when VSync
    // is off.
    int refreshRate = 60, numerator = 1;
    this.mtrff = SharpDX.DXGI.Format.B8G8R8A8_UNorm;
    // The old factory goes through mttqz and a new Factory1 is created. The same factory
    // enumerates adapters here and later creates the swap chain.
    mttqz<SharpDX.DXGI.Factory>(ref mtrft);
    this.mtrft = new SharpDX.DXGI.Factory1();
    // Adapter selection happens only for hardware rendering. With WARP, useAdapter stays null and
    // the device is created from the driver type alone.
    if (this.mtrfu)
    {
      List<Adapter> adapters = null;
      try
      {
        int count = this.mtrft.GetAdapterCount();
        if (0 < count)
        {
          adapters = new List<Adapter>(count);
          for (int i = 0; i < count; i++)
          {
            Adapter adapter = this.mtrft.GetAdapter(i);
            // Adapters for which mttul returns true are excluded and disposed at once, so the list
            // holds only candidates this method owns and must dispose.
            if (!mttul(adapter.Description.VendorId, adapter.Description.DeviceId,
              adapter.Description.Description))
              adapters.Add(adapter);
            else 
              if (adapter != null) adapter.Dispose();
          }
          if (adapters.Count <= 0)
          {
            mttua.Add(new jjksl(ElvaRo.WPF.ChartingMVVM.EngineMessageType.RenderDeviceCreateFailed, jjkxj.mudtt(3661),
              System.DateTime.Now, null));
            mtrro();
            return false;
          }
          // The default choice is the first adapter in DXGI enumeration order, captured before the
          // sort by mtrpu reorders the list.
          Adapter defaultAdapter = adapters[0];
          adapters.Sort(mtrpu);
          // A low-power preference takes the first adapter in sorted order whose dedicated memory,
          // passed through jjkli.mtrdq, is positive.
          if (this.mtrfv == ElvaRo.WPF.ChartingMVVM.GPUPreference.PreferLowPowerGraphics)
          {
            for (int i = 0; i < adapters.Count; i++)
            {
              if ((0 < jjkli.mtrdq(adapters[i].Description.DedicatedVideoMemory)) && useAdapter == null)
              {
                useAdapter = adapters[i];
                break;
              }
            }
          }
          // Fallback: the enum's default preference uses the enumeration-first adapter, and high
          // performance uses the last adapter after sorting. Any other preference without a
          // low-power match leaves it null and fails below.
          if (useAdapter == null)
          {
            if (this.mtrfv == default(ElvaRo.WPF.ChartingMVVM.GPUPreference))
            { useAdapter = defaultAdapter; }
            else if (this.mtrfv == ElvaRo.WPF.ChartingMVVM.GPUPreference.PreferHighPerformanceGraphics)
            { useAdapter = adapters[adapters.Count - 1]; }
          }
          if (useAdapter == null)
          {
            mttua.Add(new Exception(jjkxj.mudtt(3727)));
            mtrro();
            return false;
          }
          // Every candidate except the chosen one is disposed, so only useAdapter remains alive.
          // mtrfw then records its dedicated video memory.
          defaultAdapter = null;
          for (int i = 0; i < adapters.Count; i++)
          {
            if (!object.ReferenceEquals(adapters[i], useAdapter) &&
              (adapters[i] != null))
            {
              adapters[i].Dispose();
            }
          }
          adapters.Clear();
          mtrfw = useAdapter.Description.DedicatedVideoMemory;
        }
      }
      catch (Exception)
      {
        mtrfw = -1;
        jjkrh.mttjq<Adapter>(adapters);
        mttqz<SharpDX.DXGI.Factory>(ref mtrft);
        throw;
      }
      // useAdapter is null here only when hardware was requested but GetAdapterCount returned 0.
      // An adapter with zero dedicated video memory is also rejected, disposed and reported with
      // its description text.
      bool discardAdapterUse = false;
      string report3DText = jjkxj.mudtt(3812);
      if (useAdapter == null)
      {
        mttua.Add(new jjksl(ElvaRo.WPF.ChartingMVVM.EngineMessageType.RenderDeviceCreateFailed,
          string.Format(jjkxj.mudtt(12551), report3DText),
          System.DateTime.Now, null));
        discardAdapterUse = true;
      }
      else if (useAdapter.Description.DedicatedVideoMemory == SharpDX.PointerSize.Zero)
      {
        mttua.Add(new jjksl(ElvaRo.WPF.ChartingMVVM.EngineMessageType.RenderDeviceCreateFailed,
          string.Format(jjkxj.mudtt(12653),
          useAdapter.Description.Description, report3DText),
          System.DateTime.Now, null));
        discardAdapterUse = true;
      }
      if (discardAdapterUse)
      {
        mtrfw = 0;
        if (useAdapter == null)
        {
          mtrro();
          return false;
        }
        useAdapter.Dispose();
        mtrro();
        return false;
      }
    }
    this.mtrmm = useAdapter;
    // AA texture reuse is enabled only when an adapter was chosen and its VendorId is none of the
    // three listed IDs. With WARP, mtrmm is null, so it is false.
    this.m_bReusingAATextureAsRenderTargetSupported = (this.mtrmm != null) && ((0x8086 != this.mtrmm.Description.VendorId)
      && ((0x8087 != this.mtrmm.Description.VendorId)
      && ((0x10de != this.mtrmm.Description.VendorId))));
    // mtrfz keeps the first non-empty adapter description across re-initializations. m_iVendorId
    // is updated only together with it, and a fixed text replaces an empty description.
    if (System.String.IsNullOrEmpty(this.mtrfz))
    {
      if (useAdapter != null)
      {
        this.mtrfz = useAdapter.Description.Description;
        m_iVendorId = useAdapter.Description.VendorId;
      }
      if (System.String.IsNullOrEmpty(this.mtrfz))
      {
        this.mtrfz = jjkxj.mudtt(12725);
      }
    }
    // The factor is clamped to 32, rounded down to a power of two, then forced to at least 1. 40
    // gives 32. 12 gives 8 (12 & 11 = 8, so it is not a power of two; log2 12 = 3.58, truncated to
    // 3, and 2^3 = 8). 0 passes the power-of-two test (0 & -1 = 0) and becomes 1.
    antiAliasFactor = (int)m_uiAntiAliasFactor;
    if (32 < antiAliasFactor) antiAliasFactor = 32;
    if ((antiAliasFactor & (antiAliasFactor - 1)) != 0)
    {
      antiAliasFactor = (int)System.Math.Pow(2, (int)System.Math.Log(antiAliasFactor, 2));
    }
    if (antiAliasFactor <= 0) antiAliasFactor = 1;
    // In WPF mode a separate Win32 window is created at back-buffer size, with no style flags and
    // no parent. Its handle becomes both the swap chain output window mtrfr and m_parentHandle.
    if (m_bIsWPFControl)
    {
      try
      {
        mttqz<System.Windows.Interop.HwndSource>(ref mtqgg);
        this.mtrfr = System.IntPtr.Zero;
        this.mtqgg = new System.Windows.Interop.HwndSource(
          0, 0, 0, 0, 0, m_iBackBufferW, m_iBackBufferH, jjkxj.mudtt(12677),
          System.IntPtr.Zero);
      }
      catch (Exception ex)
      {
        mttua.Add(ex);
        mttun(ElvaRo.WPF.ChartingMVVM.MessageSeverity.RecoverableError,
          ElvaRo.WPF.ChartingMVVM.EngineMessageType.RenderDeviceCreateFailed, jjkxj.mudtt(12702),
          string.Format(jjkxj.mudtt(12797), ex.ToString()),
          this, this, System.DateTime.Now);
        mtrro();
        return false;
      }
      m_parentHandle = mtqgg.Handle;
      this.mtrfr = m_parentHandle;
      // Skipped when mttuc is null or in headless mode. Otherwise mttuc's back buffer is set to a
      // null surface inside a Lock/Unlock pair.
      if (!(this.mttuc == null) && (!m_bHeadless))
      {
        this.mttuc.Lock();
        this.mttuc.SetBackBuffer(
          System.Windows.Interop.D3DResourceType.IDirect3DSurface9,
          System.IntPtr.Zero);
        this.mttuc.Unlock();
      }
    }
    if (!this.m_bVSync)
    {
      refreshRate = 0;
      numerator = 1;
    }
    // Hardware is used when mtrfu is set, otherwise the WARP software rasterizer. BgraSupport is
    // always requested, and SingleThreaded is added when API logging is off.
    SharpDX.Direct3D.DriverType driverType =
      this.mtrfu ? SharpDX.Direct3D.DriverType.Hardware :
      SharpDX.Direct3D.DriverType.Warp;
    const SharpDX.Direct3D11.DeviceCreationFlags DEFAULT_FLAGS
      = SharpDX.Direct3D11.DeviceCreationFlags.BgraSupport; ;
    SharpDX.Direct3D11.DeviceCreationFlags deviceFlags =
      DEFAULT_FLAGS;
    if (enableDebugLayer)
    {
      deviceFlags |= SharpDX.Direct3D11.DeviceCreationFlags.Debug;
    }
    if (!enableAPILogging)
    {
      deviceFlags |= SharpDX.Direct3D11.DeviceCreationFlags.SingleThreaded;
    }
    // This counter only serves as the stop condition of the multisample search below.
    int contentLoading_autoLODMip = 0;
    mttqz<jjkky>(ref mtrkw);
    try
    {
      SharpDX.Direct3D11.Device newDevice = null;
      try
      {
        // A chosen adapter is used only for hardware devices. Otherwise the device is built from
        // the driver type. mtrjx supplies the feature levels to try.
        if (useAdapter != null && driverType == SharpDX.Direct3D.DriverType.Hardware)
        {
          newDevice = new SharpDX.Direct3D11.Device(useAdapter, deviceFlags, mtrjx);
        }
        else
        {
          newDevice = new SharpDX.Direct3D11.Device(driverType, deviceFlags, mtrjx);
        }
      }
      catch
      {
        // On failure the partly created device and the factory are released before rethrowing. The
        // outer catch then turns the exception into an mttua entry and a false return.
        mttqz<SharpDX.Direct3D11.Device>(ref newDevice);
        mttqz<SharpDX.DXGI.Factory>(ref mtrft);
        throw;
      }

      {
        int qualityLevels = 0;
        // Halves the sample count until the device reports quality levels for the back-buffer
        // format. If 8 is unsupported and 4 supported, it ends at 4. If even 1 reports none,
        // halving to 0 resets it to 1, bumps the counter and ends the loop at 1.
        while (qualityLevels <= 0 && 0 < antiAliasFactor && contentLoading_autoLODMip < 1)
        {
          qualityLevels = newDevice.CheckMultisampleQualityLevels(
            this.mtrff, antiAliasFactor);
          if (qualityLevels <= 0)
          {
            antiAliasFactor = antiAliasFactor / 2;
            if (antiAliasFactor < 1)
            {
              antiAliasFactor = 1;
              contentLoading_autoLODMip++;
            }
          }
        }
        // The negotiated count is written back to m_uiAntiAliasFactor. Quality is stored as 0, so
        // only Count carries the search result into mtrfe.
        this.m_uiAntiAliasFactor = (uint)antiAliasFactor;

        qualityLevels = 0;
        this.mtrfe.Count = antiAliasFactor;
        this.mtrfe.Quality = qualityLevels;
      }
      // The old context, swap chain and device pass through mttqz before the new device is stored,
      // so a re-initialization replaces all three.
      mttqz<SharpDX.Direct3D11.DeviceContext>(ref mtred);
      mttqz<SharpDX.DXGI.SwapChain>(ref mtrel);
      mttqz<SharpDX.Direct3D11.Device>(ref mtrfd);
      this.mtrfd = newDevice;
      if (!this.m_bHeadless)
      {
        // Flip-model presentation is chosen for WPF hosts when the OS major is 10 or more, or the
        // major is at least 6 with a minor of at least 2. Version 6.1 keeps Discard with the
        // multisampled mtrfe, while 6.3 selects FlipSequential. Flip-model swap chains cannot be
        // multisampled, so that case forces one sample at quality 0.
        System.Version osVersion = System.Environment.OSVersion.Version;
        bool nooldstyle = this.m_bIsWPFControl &&
          (10 <= osVersion.Major
          || (6 <= osVersion.Major && !(2 > osVersion.Minor)));

        SharpDX.DXGI.SwapChainDescription swapChainDesc
          = new SharpDX.DXGI.SwapChainDescription()
        {
          BufferCount = 2, // extra to continue drawings while old swapped on draw
          ModeDescription =
                new SharpDX.DXGI.ModeDescription(m_iBackBufferW, m_iBackBufferH,
                  new SharpDX.DXGI.Rational(refreshRate, numerator),
                  this.mtrff),
          IsWindowed = true,
          OutputHandle = this.mtrfr,
          SampleDescription = nooldstyle ? new SampleDescription(1, 0) : this.mtrfe,
          SwapEffect = nooldstyle ? SharpDX.DXGI.SwapEffect.FlipSequential : SharpDX.DXGI.SwapEffect.Discard,
          Usage = SharpDX.DXGI.Usage.RenderTargetOutput,
          Flags = SharpDX.DXGI.SwapChainFlags.AllowModeSwitch
        };
        // The swap chain comes from the same factory that enumerated the adapter and targets mtrfr
        // at back-buffer size. Headless mode creates none and leaves mtrel released.
        this.mtrel = new SharpDX.DXGI.SwapChain(this.mtrft, this.mtrfd, swapChainDesc);
      }
      if (!(this.mtrfd == null))
      {
        this.mtred = this.mtrfd.ImmediateContext;
      }
    }
    catch (Exception ex)
    {
      mttqz<SharpDX.DXGI.Adapter>(ref useAdapter);
      SharpDX.SharpDXException sexc = ex as SharpDX.SharpDXException;
      if (sexc != null)
      {
        if (sexc.ResultCode == SharpDX.Result.OutOfMemory)
        {
          mttua.Add(new jjksl(ElvaRo.WPF.ChartingMVVM.EngineMessageType.MemoryAllocationError,
            jjkxj.mudtt(12423) + ex.Message,
            System.DateTime.Now, ex));
        }
        else
        {
          mttua.Add(new jjksl(ElvaRo.WPF.ChartingMVVM.EngineMessageType.MemoryAllocationError,
            string.Format(jjkxj.mudtt(12512), ex.ToString()),
            System.DateTime.Now, ex));
        }
      }
      else mttua.Add(new jjksl(ElvaRo.WPF.ChartingMVVM.EngineMessageType.RenderDeviceCreateFailed,
        jjkxj.mudtt(12423) + ex.Message,
        System.DateTime.Now, ex));
      mtrro();
      return false;
    }
    // mtrfy caches the feature level actually obtained from the list in mtrjx. A null device at
    // this point fails.
    if (!(this.mtrfd == null))
    {
      this.mtrfy = this.mtrfd.FeatureLevel;
    }
    else
    {
      mttua.Add(new Exception(jjkxj.mudtt(12498)));
      mtrro();
      return false;
    }
    try
    {
      // With a window, Alt+Enter full-screen switching is disabled for mtrfr. Headless mode
      // instead replaces the factory with a fresh Factory1.
      if (!m_bHeadless)
      {
        this.mtrft.MakeWindowAssociation(
          this.mtrfr, SharpDX.DXGI.WindowAssociationFlags.IgnoreAltEnter);
      }
      else
      {
        if (!(this.mtrft == null)) mttqz<SharpDX.DXGI.Factory>(ref this.mtrft);
        this.mtrft = new SharpDX.DXGI.Factory1();
      }
      bool concurrentResourcesSupported, commandListsSupported;
      this.mtrfd.CheckThreadingSupport(
        out concurrentResourcesSupported, out commandListsSupported);
      // mtrqr is evaluated with the back-buffer size and its result passed to mtrqk. Then, unless
      // mtrna is set, mtrsj runs, and a hardware device without mtrne set fails.
      mtrqk(mtrqr(m_iBackBufferW, m_iBackBufferH));
      if (!this.mtrna)
      {
        mtrsj();
        if (this.mtrfu && !this.mtrne)
        {
          mttua.Add(new jjksl(ElvaRo.WPF.ChartingMVVM.EngineMessageType.RenderDeviceCreateFailed,
            jjkxj.mudtt(13114), System.DateTime.Now, null));
          mtrro();
          return false;
        }
      }
      mtrrl();
    }
    catch (System.NotImplementedException)
    {
      mtrro();
      return false;
    }
    catch (System.Exception ex)
    {
      SharpDX.SharpDXException sexc = ex as SharpDX.SharpDXException;
      if (ex is SharpDX.CompilationException)
      {
        mttua.Add(new jjksl(ElvaRo.WPF.ChartingMVVM.EngineMessageType.ShaderLoadingFailed,
          jjkxj.mudtt(13194), System.DateTime.Now, null));
      }
      else if (sexc != null && sexc.ResultCode == SharpDX.Result.OutOfMemory)
      {
        mttua.Add(ex);
      }
      else mttua.Add(new System.Exception(
        jjkxj.mudtt(12905), ex));
      mtrro();
      return false;
    }
    // mtrkw was released before device creation and is rebuilt only now, once the device and
    // context exist. The WPF Image mtqct is created once and kept across re-initializations.
    this.mtrkw = new jjkky(this);
    if (m_bIsWPFControl && (mtqct == null))
    {
      mtqct = new System.Windows.Controls.Image();
      mtqct.Tag = jjkxj.mudtt(12981);
    }
    this.mtrkf = false;
    { // all kinds of compiled shaders
      // Bytecode is compiled through mtrpw from shaderPath on every call, and the second string
      // argument groups the results. Those compiled with jjkxj.mudtt(13798) become vertex shaders,
      // those with jjkxj.mudtt(14328) pixel shaders, and those with jjkxj.mudtt(14749) geometry
      // shaders. Calls given shaderMacros pass mtrjy, mtrjz, mtrka and mtrkb through jjkkr.mtqut.
      string shaderPath = jjkkr.mtquu;
      const SharpDX.D3DCompiler.ShaderFlags SHADER_COMPILE_FLAGS
        = SharpDX.D3DCompiler.ShaderFlags.None;
      SharpDX.Direct3D.ShaderMacro[] shaderMacros =
        jjkkr.mtqut(new int[] { this.mtrjy, this.mtrjz, this.mtrka, this.mtrkb });
      this.mtrhe = mtrpw(shaderPath, jjkxj.mudtt(13795),
        jjkxj.mudtt(13798));
      this.mtrhg = mtrpw(shaderPath, jjkxj.mudtt(13815),
        jjkxj.mudtt(13798), SHADER_COMPILE_FLAGS, false, shaderMacros, SharpDX.D3DCompiler.EffectFlags.None);
      this.mtrhh = mtrpw(shaderPath, jjkxj.mudtt(14195),
        jjkxj.mudtt(13798));
      this.mtrhi = mtrpw(shaderPath, jjkxj.mudtt(14159),
        jjkxj.mudtt(13798));
      this.mtrhj = mtrpw(shaderPath, jjkxj.mudtt(14163),
        jjkxj.mudtt(13798));
      this.mtrhq = mtrpw(shaderPath, jjkxj.mudtt(14257),
        jjkxj.mudtt(13798));
      this.mtrhr = mtrpw(shaderPath, jjkxj.mudtt(14219),
        jjkxj.mudtt(13798));
      this.mtrhs = mtrpw(shaderPath, jjkxj.mudtt(14238),
        jjkxj.mudtt(13798));
      this.mtrht = mtrpw(shaderPath, jjkxj.mudtt(14309),
        jjkxj.mudtt(14328));
      this.mtrii = mtrpw(shaderPath, jjkxj.mudtt(14335),
        jjkxj.mudtt(14328), SHADER_COMPILE_FLAGS, false, shaderMacros, SharpDX.D3DCompiler.EffectFlags.None);
      this.mtrig = mtrpw(shaderPath, jjkxj.mudtt(14280),
        jjkxj.mudtt(14328));
      this.mtrih = mtrpw(shaderPath, jjkxj.mudtt(14274),
        jjkxj.mudtt(14328));
      this.mtrhx = mtrpw(shaderPath, jjkxj.mudtt(14292),
        jjkxj.mudtt(14328));

      this.mtrhk = mtrpw(shaderPath, jjkxj.mudtt(13859),
        jjkxj.mudtt(13798), SHADER_COMPILE_FLAGS, false, shaderMacros, SharpDX.D3DCompiler.EffectFlags.None);
      this.mtrhu = mtrpw(shaderPath, jjkxj.mudtt(13824),
        jjkxj.mudtt(14328), SHADER_COMPILE_FLAGS, false, shaderMacros, SharpDX.D3DCompiler.EffectFlags.None);
      this.mtrhl = mtrpw(shaderPath, jjkxj.mudtt(13848),
        jjkxj.mudtt(13798), SHADER_COMPILE_FLAGS, false, shaderMacros, SharpDX.D3DCompiler.EffectFlags.None);
      this.mtrhm = mtrpw(shaderPath, jjkxj.mudtt(13932),
        jjkxj.mudtt(13798), SHADER_COMPILE_FLAGS, false, shaderMacros, SharpDX.D3DCompiler.EffectFlags.None);
      this.mtrhf = mtrpw(shaderPath, jjkxj.mudtt(13950),
        jjkxj.mudtt(13798));
      this.mtrhz = mtrpw(shaderPath, jjkxj.mudtt(13943),
        jjkxj.mudtt(13798), SHADER_COMPILE_FLAGS, false, shaderMacros, SharpDX.D3DCompiler.EffectFlags.None);
      this.mtrhy = mtrpw(shaderPath, jjkxj.mudtt(13892),
        jjkxj.mudtt(14328));
      this.mtrib = mtrpw(shaderPath, jjkxj.mudtt(13905),
        jjkxj.mudtt(13798), SHADER_COMPILE_FLAGS, false, shaderMacros, SharpDX.D3DCompiler.EffectFlags.None);
      this.mtric = mtrpw(shaderPath, jjkxj.mudtt(13992),
        jjkxj.mudtt(13798), SHADER_COMPILE_FLAGS, false, shaderMacros, SharpDX.D3DCompiler.EffectFlags.None);
      this.mtrid = mtrpw(shaderPath, jjkxj.mudtt(14008),
        jjkxj.mudtt(14328), SHADER_COMPILE_FLAGS, false, shaderMacros, SharpDX.D3DCompiler.EffectFlags.None);
      this.mtrie = mtrpw(shaderPath, jjkxj.mudtt(13957),
        jjkxj.mudtt(14328), SHADER_COMPILE_FLAGS, false, shaderMacros, SharpDX.D3DCompiler.EffectFlags.None);
      this.mtrif = mtrpw(shaderPath, jjkxj.mudtt(13971),
        jjkxj.mudtt(14328), SHADER_COMPILE_FLAGS, false, shaderMacros, SharpDX.D3DCompiler.EffectFlags.None);
      this.mtria = mtrpw(shaderPath, jjkxj.mudtt(14051),
        jjkxj.mudtt(13798), SHADER_COMPILE_FLAGS, false, shaderMacros, SharpDX.D3DCompiler.EffectFlags.None);

      // mtrqh runs after compilation and before the shader objects are built. Each shader object
      // below is created only when missing or disposed, so live ones are kept even though their
      // bytecode was recompiled above.
      mtrqh();
      if (this.mtqsu == null || this.mtqsu.IsDisposed)
      {
        // Casting the compilation result to byte[] yields the raw bytecode, and the DebugName
        // labels the object in graphics debugging tools.
        this.mtqsu = new SharpDX.Direct3D11.VertexShader(mtrfd, (byte[])this.mtrhe, null);
        this.mtqsu.DebugName = jjkxj.mudtt(13795);
      }
      if (this.mtqsq == null || this.mtqsq.IsDisposed)
      {
        this.mtqsq = new SharpDX.Direct3D11.VertexShader(mtrfd, (byte[])this.mtrhf, null);
        this.mtqsq.DebugName = jjkxj.mudtt(13950);
      }
      if (this.mtqsv == null || this.mtqsv.IsDisposed)
      {
        this.mtqsv = new SharpDX.Direct3D11.VertexShader(mtrfd, (byte[])this.mtrhg, null);
        this.mtqsv.DebugName = jjkxj.mudtt(13815);
      }
      if (this.mtqsw == null || this.mtqsw.IsDisposed)
      {
        this.mtqsw = new SharpDX.Direct3D11.VertexShader(mtrfd, (byte[])this.mtrhh, null);
        this.mtqsw.DebugName = jjkxj.mudtt(14065);
      }
      if (this.mtrgg == null || this.mtrgg.IsDisposed)
      {
        this.mtrgg = new SharpDX.Direct3D11.VertexShader(mtrfd, (byte[])this.mtrhi, null);
        this.mtrgg.DebugName = jjkxj.mudtt(14031);
      }
      if (this.mtqth == null || this.mtqth.IsDisposed)
      {
        this.mtqth = new SharpDX.Direct3D11.PixelShader(mtrfd, (byte[])this.mtrht, null);
        this.mtqth.DebugName = jjkxj.mudtt(14309);
      }
      if (this.mtqta == null || this.mtqta.IsDisposed)
      {
        this.mtqta = new SharpDX.Direct3D11.VertexShader(mtrfd, (byte[])this.mtrhq, null);
        this.mtqta.DebugName = jjkxj.mudtt(14257);
      }
      if (this.mtqtb == null || this.mtqtb.IsDisposed)
      {
        this.mtqtb = new SharpDX.Direct3D11.VertexShader(mtrfd, (byte[])this.mtrhr, null);
        this.mtqtb.DebugName = jjkxj.mudtt(14219);
      }
      if (this.mtqte == null || this.mtqte.IsDisposed)
      {
        this.mtqte = new SharpDX.Direct3D11.VertexShader(mtrfd, (byte[])this.mtrhs, null);
        this.mtqte.DebugName = jjkxj.mudtt(14238);
      }
      if (this.mtqtk == null || this.mtqtk.IsDisposed)
      {
        this.mtqtk = new SharpDX.Direct3D11.PixelShader(mtrfd, (byte[])this.mtrig, null);
        this.mtqtk.DebugName = jjkxj.mudtt(14280);
      }
      if (this.mtrgp == null || this.mtrgp.IsDisposed)
      {
        this.mtrgp = new SharpDX.Direct3D11.PixelShader(mtrfd, (byte[])this.mtrih, null);
        this.mtrgp.DebugName = jjkxj.mudtt(14274);
      }
      if (this.mtqti == null || this.mtqti.IsDisposed)
      {
        this.mtqti = new SharpDX.Direct3D11.PixelShader(mtrfd, (byte[])this.mtrii, null);
        this.mtqti.DebugName = jjkxj.mudtt(14335);
      }
      if (this.mtqtj == null || this.mtqtj.IsDisposed)
      {
        this.mtqtj = new SharpDX.Direct3D11.PixelShader(mtrfd, (byte[])this.mtrhu, null);
        this.mtqtj.DebugName = jjkxj.mudtt(14635);
      }
      if (this.mtqtn == null || this.mtqtn.IsDisposed)
      {
        this.mtqtn = new SharpDX.Direct3D11.PixelShader(mtrfd, (byte[])this.mtrhx, null);
        this.mtqtn.DebugName = jjkxj.mudtt(14292);
      }
      if (this.mtqsp == null || this.mtqsp.IsDisposed)
      {
        this.mtqsp = new SharpDX.Direct3D11.VertexShader(mtrfd, (byte[])this.mtrhk, null);
        this.mtqsp.DebugName = jjkxj.mudtt(13859);
      }
      if (this.mtqsz == null || this.mtqsz.IsDisposed)
      {
        this.mtqsz = new SharpDX.Direct3D11.VertexShader(mtrfd, (byte[])this.mtrhl, null);
        this.mtqsz.DebugName = jjkxj.mudtt(13848);
      }
      if (this.mtqsx == null || this.mtqsx.IsDisposed)
      {
        this.mtqsx = new SharpDX.Direct3D11.VertexShader(mtrfd, (byte[])this.mtrhm, null);
        this.mtqsx.DebugName = jjkxj.mudtt(13932);
      }
      if (this.mtrgh == null || this.mtrgh.IsDisposed)
      {
        this.mtrgh = new SharpDX.Direct3D11.VertexShader(mtrfd, (byte[])this.mtrhj, null);
        this.mtrgh.DebugName = jjkxj.mudtt(14163);
      }
      if (this.mtrgi == null || this.mtrgi.IsDisposed)
      {
        this.mtrgi = new SharpDX.Direct3D11.VertexShader(mtrfd, (byte[])this.mtrhz, null);
        this.mtrgi.DebugName = jjkxj.mudtt(13943);
      }
      if (this.mtrgj == null || this.mtrgj.IsDisposed)
      {
        this.mtrgj = new SharpDX.Direct3D11.VertexShader(mtrfd, (byte[])this.mtria, null);
        this.mtrgj.DebugName = jjkxj.mudtt(14051);
      }
      if (this.mtrgq == null || this.mtrgq.IsDisposed)
      {
        this.mtrgq = new SharpDX.Direct3D11.PixelShader(mtrfd, (byte[])this.mtrhy, null);
        this.mtrgq.DebugName = jjkxj.mudtt(13892);
      }
      if (this.mtrgr == null || this.mtrgr.IsDisposed)
      {
        this.mtrgr = new SharpDX.Direct3D11.PixelShader(mtrfd, (byte[])this.mtrie, null);
        this.mtrgr.DebugName = jjkxj.mudtt(13957);
      }
      if (this.mtrgs == null || this.mtrgs.IsDisposed)
      {
        this.mtrgs = new SharpDX.Direct3D11.PixelShader(mtrfd, (byte[])this.mtrif, null);
        this.mtrgs.DebugName = jjkxj.mudtt(13971);
      }
      if (this.mtrgt == null || this.mtrgt.IsDisposed)
      {
        this.mtrgt = new SharpDX.Direct3D11.PixelShader(mtrfd, (byte[])this.mtrid, null);
        this.mtrgt.DebugName = jjkxj.mudtt(14008);
      }
      if (this.mtrgk == null || this.mtrgk.IsDisposed)
      {
        this.mtrgk = new SharpDX.Direct3D11.VertexShader(mtrfd, (byte[])this.mtrib, null);
        this.mtrgk.DebugName = jjkxj.mudtt(13905);
      }
      if (this.mtrgl == null || this.mtrgl.IsDisposed)
      {
        this.mtrgl = new SharpDX.Direct3D11.VertexShader(mtrfd, (byte[])this.mtric, null);
        this.mtrgl.DebugName = jjkxj.mudtt(13992);
      }


      // Geometry shader bytecode is compiled lazily, only while its field is null, and kept for
      // later re-creation. Several of these use OptimizationLevel3 instead of the default flags.
      if (this.mtrgu == null ||
        this.mtrgu.IsDisposed)
      {
        if (this.mtrij == null)
        {
          this.mtrij = mtrpw(shaderPath, jjkxj.mudtt(14615),
            jjkxj.mudtt(14749), SHADER_COMPILE_FLAGS, false, shaderMacros, SharpDX.D3DCompiler.EffectFlags.None);
        }
        this.mtrgu = new SharpDX.Direct3D11.GeometryShader(mtrfd,
          (byte[])this.mtrij, null);
        this.mtrgu.DebugName = jjkxj.mudtt(14615);
      }
      if (this.mtrgv == null ||
        this.mtrgv.IsDisposed)
      {
        if (this.mtrik == null)
        {
          this.mtrik = mtrpw(shaderPath, jjkxj.mudtt(14740),
            jjkxj.mudtt(14749), SHADER_COMPILE_FLAGS, false, shaderMacros, SharpDX.D3DCompiler.EffectFlags.None);
        }
        this.mtrgv = new SharpDX.Direct3D11.GeometryShader(mtrfd,
          (byte[])this.mtrik, null);
        this.mtrgv.DebugName = jjkxj.mudtt(14740);
      }
      if (this.mtrgw == null ||
        this.mtrgw.IsDisposed)
      {
        if (this.mtril == null)
        {
          this.mtril = mtrpw(shaderPath, jjkxj.mudtt(14820),
            jjkxj.mudtt(14749), SharpDX.D3DCompiler.ShaderFlags.OptimizationLevel3, false, shaderMacros, SharpDX.D3DCompiler.EffectFlags.None);
        }
        this.mtrgw = new SharpDX.Direct3D11.GeometryShader(mtrfd,
          (byte[])this.mtril, null);
        this.mtrgw.DebugName = jjkxj.mudtt(14820);
      }
      if (this.mtrgx == null ||
        this.mtrgx.IsDisposed)
      {
        if (this.mtrim == null)
        {
          this.mtrim = mtrpw(shaderPath, jjkxj.mudtt(14847),
            jjkxj.mudtt(14749), SharpDX.D3DCompiler.ShaderFlags.OptimizationLevel3, false, shaderMacros, SharpDX.D3DCompiler.EffectFlags.None);
        }
        this.mtrgx = new SharpDX.Direct3D11.GeometryShader(mtrfd,
          (byte[])this.mtrim, null);
        this.mtrgx.DebugName = jjkxj.mudtt(14847);
      }
      if (this.mtrgy == null ||
        this.mtrgy.IsDisposed)
      {
        if (this.mtrin == null)
        {
          this.mtrin = mtrpw(shaderPath, jjkxj.mudtt(14785),
            jjkxj.mudtt(14749), SharpDX.D3DCompiler.ShaderFlags.OptimizationLevel3, false, shaderMacros, SharpDX.D3DCompiler.EffectFlags.None);
        }
        this.mtrgy = new SharpDX.Direct3D11.GeometryShader(mtrfd,
          (byte[])this.mtrin, null);
        this.mtrgy.DebugName = jjkxj.mudtt(14785);
      }
      if (this.mtrgz == null ||
        this.mtrgz.IsDisposed)
      {
        if (this.mtrio == null)
        {
          this.mtrio = mtrpw(shaderPath, jjkxj.mudtt(14394),
            jjkxj.mudtt(14749), SharpDX.D3DCompiler.ShaderFlags.OptimizationLevel3, false, shaderMacros, SharpDX.D3DCompiler.EffectFlags.None);
        }
        this.mtrgz = new SharpDX.Direct3D11.GeometryShader(mtrfd,
          (byte[])this.mtrio, null);
        this.mtrgz.DebugName = jjkxj.mudtt(14394);
      }
      if (this.mtrha == null ||
        this.mtrha.IsDisposed)
      {
        if (this.mtrip == null)
        {
          this.mtrip = mtrpw(shaderPath, jjkxj.mudtt(14360),
            jjkxj.mudtt(14749), SharpDX.D3DCompiler.ShaderFlags.OptimizationLevel3, false, shaderMacros, SharpDX.D3DCompiler.EffectFlags.None);
        }
        this.mtrha = new SharpDX.Direct3D11.GeometryShader(mtrfd,
          (byte[])this.mtrip, null);
        this.mtrha.DebugName = jjkxj.mudtt(14360);
      }
      if (this.mtrhb == null ||
        this.mtrhb.IsDisposed)
      {
        if (this.mtriq == null)
        {
          this.mtriq = mtrpw(shaderPath, jjkxj.mudtt(14459),
            jjkxj.mudtt(14749), SHADER_COMPILE_FLAGS, false, shaderMacros, SharpDX.D3DCompiler.EffectFlags.None);
        }
        this.mtrhb = new SharpDX.Direct3D11.GeometryShader(mtrfd,
          (byte[])this.mtriq, null);
        this.mtrhb.DebugName = jjkxj.mudtt(14459);
      }
      if (this.mtrhc == null ||
        this.mtrhc.IsDisposed)
      {
        // This bytecode is recompiled when it has been disposed, not only when it is null.
        if (this.mtrir == null || this.mtrir.IsDisposed)
        {
          this.mtrir = mtrpw(shaderPath, jjkxj.mudtt(14535),
            jjkxj.mudtt(14749), SHADER_COMPILE_FLAGS, false, shaderMacros, SharpDX.D3DCompiler.EffectFlags.None);
        }
        this.mtrhc = new SharpDX.Direct3D11.GeometryShader(mtrfd,
          (byte[])this.mtrir, null);
        this.mtrhc.DebugName = jjkxj.mudtt(14535);
      }
      if (this.mtrhd == null ||
        this.mtrhd.IsDisposed)
      {
        // This bytecode is a local, disposed right after the shader object is made, so it is
        // compiled again whenever this shader must be re-created.
        SharpDX.D3DCompiler.CompilationResult shifuled
          = mtrpw(shaderPath, jjkxj.mudtt(15143),
            jjkxj.mudtt(14749), SHADER_COMPILE_FLAGS, false, shaderMacros, SharpDX.D3DCompiler.EffectFlags.None);
        this.mtrhd = new SharpDX.Direct3D11.GeometryShader(mtrfd, (byte[])
         shifuled, null);
        this.mtrhd.DebugName = jjkxj.mudtt(15143);
        shifuled.Dispose();
      }

      // Define the input layout
      mtrpt(ref this.mtrit, this.mtrhq,
        new[]  {    new SharpDX.Direct3D11.InputElement(jjkxj.mudtt(15649), 0,
      SharpDX.DXGI.Format.R32G32_Float, 0, 0),
          new SharpDX.Direct3D11.InputElement(jjkxj.mudtt(15676),
      0, SharpDX.DXGI.Format.B8G8R8A8_UNorm,
      sizeof(float) * 2, 0),
          new SharpDX.Direct3D11.InputElement(jjkxj.mudtt(15624), 0, SharpDX.DXGI.Format.R32G32_Float, SharpDX.Utilities.SizeOf<float>() * 3, 0),
      }, jjkxj.mudtt(15509));
      // Each layout is validated against the vertex shader bytecode passed with it. Slot 0 here
      // matches the layout above: float2 position at 0, a 4-byte color at 8 and float2 texcoord at
      // 12, a 20-byte stride. This one adds a per-instance float2 from slot 1 that advances once
      // per instance.
      mtrpt(ref this.mtriu, this.mtrhr,
        new[] {new SharpDX.Direct3D11.InputElement(jjkxj.mudtt(15649), 0,
    SharpDX.DXGI.Format.R32G32_Float, 0, 0),
        new SharpDX.Direct3D11.InputElement(jjkxj.mudtt(15676), 0, SharpDX.DXGI.Format.B8G8R8A8_UNorm,
    sizeof(float) * 2, 0),
        new SharpDX.Direct3D11.InputElement(jjkxj.mudtt(15624), 0,
    SharpDX.DXGI.Format.R32G32_Float, SharpDX.Utilities.SizeOf<float>() * 3, 0),
        new SharpDX.Direct3D11.InputElement(jjkxj.mudtt(15624), 1,
    SharpDX.DXGI.Format.R32G32_Float, 0, 1,
    SharpDX.Direct3D11.InputClassification.PerInstanceData, 1),
      }, jjkxj.mudtt(15556));

      // Position float2 plus color at byte 8 gives a 12-byte vertex.
      mtrpt(ref this.mtriw, this.mtrhe,
        new[] {new SharpDX.Direct3D11.InputElement(jjkxj.mudtt(15649), 0, SharpDX.DXGI.Format.R32G32_Float, 0, 0),
          new SharpDX.Direct3D11.InputElement(jjkxj.mudtt(15676), 0, SharpDX.DXGI.Format.B8G8R8A8_UNorm,
    sizeof(float) * 2, 0),
      }, jjkxj.mudtt(16314));
      // Position float2 followed by a single float at byte 8 gives a 12-byte vertex.
      mtrpt(ref this.mtriv, this.mtrhg,
        new[]  {new SharpDX.Direct3D11.InputElement(jjkxj.mudtt(15649), 0, SharpDX.DXGI.Format.R32G32_Float, 0, 0),
          new SharpDX.Direct3D11.InputElement(jjkxj.mudtt(16258), 0, SharpDX.DXGI.Format.R32_Float,
    sizeof(float) * 2, 0),
      }, jjkxj.mudtt(16280));

      // Per-vertex data comes from slot 0. Two per-instance streams come from slots 1 and 2, each
      // starting at offset 0 of its own buffer and stepping once per instance.
      mtrpt(ref this.mtrix, this.mtrhh,
        new[]  {new SharpDX.Direct3D11.InputElement(jjkxj.mudtt(15649), 0, SharpDX.DXGI.Format.R32G32_Float, 0, 0),
          new SharpDX.Direct3D11.InputElement(jjkxj.mudtt(15676), 0, SharpDX.DXGI.Format.B8G8R8A8_UNorm,
    sizeof(float) * 2, 0),
          new SharpDX.Direct3D11.InputElement(jjkxj.mudtt(16349), 0, SharpDX.DXGI.Format.R32G32_Float,
    0, 1, SharpDX.Direct3D11.InputClassification.PerInstanceData, 1),
          new SharpDX.Direct3D11.InputElement(jjkxj.mudtt(10224), 0, SharpDX.DXGI.Format.B8G8R8A8_UNorm,
    0, 2, SharpDX.Direct3D11.InputClassification.PerInstanceData, 1),
      }, jjkxj.mudtt(10462));
      // Three-component variant: float3 position at 0, float3 at 12 and color at 24 give a 28-byte
      // vertex, with instance data in slots 1, 2 and 3.
      mtrpt(ref this.mtriy, this.mtrhi,
        new[]  {new SharpDX.Direct3D11.InputElement(jjkxj.mudtt(15649), 0, SharpDX.DXGI.Format.R32G32B32_Float, 0, 0),
          new SharpDX.Direct3D11.InputElement(jjkxj.mudtt(11011), 0, SharpDX.DXGI.Format.R32G32B32_Float,
    sizeof(float) * 3, 0),
          new SharpDX.Direct3D11.InputElement(jjkxj.mudtt(15676), 0, SharpDX.DXGI.Format.B8G8R8A8_UNorm,
    sizeof(float) * 6, 0),
          new SharpDX.Direct3D11.InputElement(jjkxj.mudtt(16349), 0, SharpDX.DXGI.Format.R32G32B32_Float,
    0, 1, SharpDX.Direct3D11.InputClassification.PerInstanceData, 1),
          new SharpDX.Direct3D11.InputElement(jjkxj.mudtt(11029), 0, SharpDX.DXGI.Format.B8G8R8A8_UNorm,
    0, 2, SharpDX.Direct3D11.InputClassification.PerInstanceData, 1),
          new SharpDX.Direct3D11.InputElement(jjkxj.mudtt(11135), 0, SharpDX.DXGI.Format.R32G32B32_Float,
    0, 3, SharpDX.Direct3D11.InputClassification.PerInstanceData, 1),
      }, jjkxj.mudtt(11084));
      mtrpt(ref this.mtrjd, this.mtrhl,
        new[]  {new SharpDX.Direct3D11.InputElement(jjkxj.mudtt(15649), 0, SharpDX.DXGI.Format.R32G32B32_Float, 0, 0),
          new SharpDX.Direct3D11.InputElement(jjkxj.mudtt(15676),
      0, SharpDX.DXGI.Format.B8G8R8A8_UNorm,
      sizeof(float) * 3, 0),
      }, jjkxj.mudtt(11192));
      mtrpt(ref this.mtrja, this.mtrhk,
        new[]  {new SharpDX.Direct3D11.InputElement(jjkxj.mudtt(15649), 0, SharpDX.DXGI.Format.R32G32B32_Float, 0, 0),
          new SharpDX.Direct3D11.InputElement(jjkxj.mudtt(11011), 0, SharpDX.DXGI.Format.R32G32B32_Float,
      sizeof(float) * 3, 0),
          new SharpDX.Direct3D11.InputElement(jjkxj.mudtt(15676), 0, SharpDX.DXGI.Format.B8G8R8A8_UNorm,
      sizeof(float) * 6, 0),
      }, jjkxj.mudtt(10818));
      // This bytecode is compiled only to build the layout and is disposed when the using block
      // ends. Offsets 0, 12 and 24 with a trailing float give a 28-byte vertex.
      using (SharpDX.D3DCompiler.CompilationResult vsLightCubicBytecode =
        mtrpw(shaderPath, jjkxj.mudtt(10890),
          jjkxj.mudtt(13798)))
      {
        mtrpt(ref this.mtrjb, vsLightCubicBytecode,
          new[]  {new SharpDX.Direct3D11.InputElement(jjkxj.mudtt(15649), 0, SharpDX.DXGI.Format.R32G32B32_Float, 0, 0),
            new SharpDX.Direct3D11.InputElement(jjkxj.mudtt(11011), 0, SharpDX.DXGI.Format.R32G32B32_Float,
        sizeof(float) * 3, 0),
            new SharpDX.Direct3D11.InputElement(jjkxj.mudtt(16258), 0, SharpDX.DXGI.Format.R32_Float,
        sizeof(float) * 6, 0),
        }, jjkxj.mudtt(11563));
      }
      // Also temporary: float3 position plus one float at 12 gives a 16-byte vertex.
      using (SharpDX.D3DCompiler.CompilationResult vs3DColorBytecode =
        mtrpw(shaderPath, jjkxj.mudtt(11524),
          jjkxj.mudtt(13798)))
      {
        mtrpt(ref this.mtrjc, vs3DColorBytecode,
          new[]  {new SharpDX.Direct3D11.InputElement(jjkxj.mudtt(15649), 0, SharpDX.DXGI.Format.R32G32B32_Float, 0, 0),
            new SharpDX.Direct3D11.InputElement(jjkxj.mudtt(16258), 0, SharpDX.DXGI.Format.R32_Float,
        sizeof(float) * 3, 0),
        }, jjkxj.mudtt(11622));
      }
      mtrpt(ref this.mtrjf, this.mtrhm,
        new[]  {
          new SharpDX.Direct3D11.InputElement(jjkxj.mudtt(15649), 0, SharpDX.DXGI.Format.R32G32B32_Float, 0, 0),
      }, jjkxj.mudtt(11605));
      // The texcoord starts at 7 floats (28 bytes), right after the 4-byte color at 24, giving a
      // 36-byte vertex.
      mtrpt(ref this.mtrje, this.mtrho,
        new[]  {new SharpDX.Direct3D11.InputElement(jjkxj.mudtt(15649), 0, SharpDX.DXGI.Format.R32G32B32_Float, 0, 0),
          new SharpDX.Direct3D11.InputElement(jjkxj.mudtt(11011), 0, SharpDX.DXGI.Format.R32G32B32_Float,
    sizeof(float) * 3, 0),
          new SharpDX.Direct3D11.InputElement(jjkxj.mudtt(15676), 0, SharpDX.DXGI.Format.B8G8R8A8_UNorm,
    sizeof(float) * 6, 0),
          new SharpDX.Direct3D11.InputElement(jjkxj.mudtt(15624), 0,
    SharpDX.DXGI.Format.R32G32_Float, sizeof(float) * 7, 0),
      }, jjkxj.mudtt(11749));
      // Same 36-byte slot-0 vertex as the previous layout, plus per-instance data in slots 1 to 3.
      mtrpt(ref this.mtriz, this.mtrhj,
        new[]  {new SharpDX.Direct3D11.InputElement(jjkxj.mudtt(15649), 0, SharpDX.DXGI.Format.R32G32B32_Float, 0, 0),
          new SharpDX.Direct3D11.InputElement(jjkxj.mudtt(11011), 0, SharpDX.DXGI.Format.R32G32B32_Float,
    sizeof(float) * 3, 0),
          new SharpDX.Direct3D11.InputElement(jjkxj.mudtt(15676), 0, SharpDX.DXGI.Format.B8G8R8A8_UNorm,
    sizeof(float) * 6, 0),
          new SharpDX.Direct3D11.InputElement(jjkxj.mudtt(15624), 0, SharpDX.DXGI.Format.R32G32_Float,
    sizeof(float) * 7, 0),
          new SharpDX.Direct3D11.InputElement(jjkxj.mudtt(16349), 0, SharpDX.DXGI.Format.R32G32B32_Float,
    0, 1, SharpDX.Direct3D11.InputClassification.PerInstanceData, 1),
          new SharpDX.Direct3D11.InputElement(jjkxj.mudtt(11029), 0, SharpDX.DXGI.Format.B8G8R8A8_UNorm,
    0, 2, SharpDX.Direct3D11.InputClassification.PerInstanceData, 1),
          new SharpDX.Direct3D11.InputElement(jjkxj.mudtt(11135), 0, SharpDX.DXGI.Format.R32G32_Float,
    0, 3, SharpDX.Direct3D11.InputClassification.PerInstanceData, 1),
      }, jjkxj.mudtt(11380));
      mtrpt(ref this.mtrjg, this.mtrhp,
        new[]  {new InputElement(jjkxj.mudtt(15649), 0, SharpDX.DXGI.Format.R32G32B32_Float, 0, 0),
          new SharpDX.Direct3D11.InputElement(jjkxj.mudtt(11011), 0, SharpDX.DXGI.Format.R32G32B32_Float,
      sizeof(float) * 3, 0),
      }, jjkxj.mudtt(11437));
      mtrpt(ref this.mtrjh, this.mtrhz,
        new[]  {new InputElement(jjkxj.mudtt(15649), 0, SharpDX.DXGI.Format.R32_Float, 0, 0),
      }, jjkxj.mudtt(11445));
      mtrpt(ref this.mtrji, this.mtrib,
        new[] {new InputElement(jjkxj.mudtt(15649), 0, SharpDX.DXGI.Format.R32G32_Float, 0, 0),
      }, jjkxj.mudtt(11418));
      // Offsets are counted in shorts: color at 8, texcoord at 12, and a uint at 20 bound to the
      // color semantic with index 1, giving a 24-byte vertex.
      mtrpt(ref this.mtrjj, this.mtric,
        new[]  {new SharpDX.Direct3D11.InputElement(jjkxj.mudtt(15649), 0, SharpDX.DXGI.Format.R32G32_Float, 0, 0),
          new SharpDX.Direct3D11.InputElement(jjkxj.mudtt(15676), 0, SharpDX.DXGI.Format.B8G8R8A8_UNorm,
        sizeof(short) * 4, 0),
          new SharpDX.Direct3D11.InputElement(jjkxj.mudtt(15624), 0, SharpDX.DXGI.Format.R32G32_Float,
        sizeof(short) * 6, 0),
          new SharpDX.Direct3D11.InputElement(jjkxj.mudtt(15676), 1, SharpDX.DXGI.Format.R32_UInt, sizeof(short) * 10, 0),
      }, jjkxj.mudtt(11505));
    }
    // These final steps run only after every shader and layout exists. mtrkl restarts at 0, and
    // fresh jjkiw and jjkiv objects replace earlier ones before mtrpv and the true return.
    mtqjc();
    this.mtrfc = new jjkiw();
    this.mtrkl = 0;
    this.mtrfb = new jjkiv();
    mtrpv();
    return true;
  }
};

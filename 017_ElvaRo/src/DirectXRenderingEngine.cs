/*
 * Creates and drives a Direct3D 9 device that renders either into a WPF host or into a Windows
 * Forms control. InitializeDevice reads the init parameters and picks the adapter whose monitor
 * matches the parent window. It then turns device capabilities and the adapter's vendor id into
 * feature flags and creates the device, retrying with simpler settings if the first attempt
 * throws. For WPF it binds a surface that m_d3dImage presents. RenderBeginScene rebuilds the
 * device when the back buffer no longer matches and leaves m_d3dImage locked; RenderEndScene
 * relies on that lock, marks the image dirty and unlocks it.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using SharpDX;
using SharpDX.Direct3D9;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.ChartingMVVM;

internal partial class DirectXRenderingEngine : RenderingEngineBase
{
  /// <summary>
  /// Returns true only when a new device was created and stored in mtqfk. Failure paths dispose the
  /// objects this call created and return false, and most of them record an EngineException in
  /// m_engineMessages.
  /// </summary>
  private bool InitializeDevice(object context, RenderingEngineInitParameters parameters, bool isRestoring = false)
  {
    // Both casts are kept because each is used: mtqcr is compared with the back buffer size for
    // Windows Forms hosts, while mtqcs supplies the WPF parent window and the render size.
    // Whichever does not match the context is null.
    this.mtqcr = context as System.Windows.Forms.UserControl;
    this.mtqcs = context as System.Windows.Controls.ContentControl;

    this.m_binaryWriteFile = parameters.binaryWriteFile;
    this.m_bVSync = parameters.bVerticalSync;
    this.m_uiAntiAliasFactor = parameters.uiAntiAliasFactor;
    this.m_deviceTypeRE = parameters.rendererDeviceType;
    this.m_bDesignMode = parameters.bDesignMode;
    this.m_rendererDeviceType = (RendererDeviceType) this.m_deviceTypeRE;
    this.m_bIsWPFControl = parameters.bIsWPFControl;
    // The parent handle is taken from the WPF window only when the control is already attached to
    // one. Otherwise m_parentHandle keeps its earlier value, which is later used to choose the
    // adapter and to parent the HwndSource.
    if (null != this.mtqcs && null != Window.GetWindow(this.mtqcs))
    {
      WindowInteropHelper windowInteropHelper = new WindowInteropHelper(Window.GetWindow(this.mtqcs));
      this.m_parentHandle = windowInteropHelper.Handle;
    }
    // mtqfp, read and written under the mtqfq lock, works as a re-entry guard: a second call made
    // while an initialization is running returns false at once instead of building a second
    // device.
    lock (this.mtqfq)
    {
      if (this.mtqfp)
      {
        return false;
      }
      this.mtqfp = true;
    }
    // This return happens before the try whose finally clears the guard, so the guard must be
    // released here by hand.
    if (null == this.mtqcs)
    {
      lock (this.mtqfq)
      {
        this.mtqfp = false;
      }
      return false;
    }
    bool result = false;
    // mtqda keeps the DX9 setup from running again once it has succeeded; if it returned false, it
    // is tried again on the next call.
    if (!mtqda)
    {
      mtqda = ElvaRo.DirectXInit.InitDirectX(out this.mtqeh, ElvaRo.DirectXInit.DxVersion.DX9);
    }
    // Any device type other than DX9Hardware uses the reference rasterizer, which skips the vendor
    // checks and multithreaded creation further down.
    this.mtqcw = (this.m_deviceTypeRE != RenderingDeviceType.DX9Hardware) ? DeviceType.Reference : DeviceType.Hardware;
    bool isTerminalSession = System.Windows.Forms.SystemInformation.TerminalServerSession;
    Device device = null;
    Direct3D direct3D = null;
    try
    {
      // Resources from an earlier run are released before the new Direct3D object is created, so a
      // repeated initialization starts from an empty state.
      this.ReleaseResources();
      direct3D = this.CreateDirect3D(this.m_bIsWPFControl, this);
      this.mtqfb = true;
      PresentParameters presentParameters = new PresentParameters
      {
        Windowed = true
      };
      if (!this.mtqfb)
      {
        this.m_uiAntiAliasFactor = 0u;
      }
      // The requested antialiasing factor is lowered to one the adapter supports and written back
      // into parameters, so the caller sees the effective value. mtqdj receives an extra output of
      // that check, which RenderGetInformation later tests for being positive.
      this.m_uiAntiAliasFactor = (parameters.uiAntiAliasFactor = this.GetSupportedAntiAliasFactor(direct3D, this.m_uiAntiAliasFactor, out this.mtqdj));
      presentParameters.MultiSampleType = this.GetMultisampleType(this.m_uiAntiAliasFactor);
      presentParameters.MultiSampleQuality = 0;
      if (this.m_bVSync)
      {
        presentParameters.PresentationInterval = PresentInterval.One;
      }
      else
      {
        presentParameters.PresentationInterval = PresentInterval.Immediate;
      }
      presentParameters.PresentFlags = PresentFlags.None;
      // A zero back buffer size leaves the size to Direct3D; the actual size is read back from the
      // device viewport after creation.
      presentParameters.BackBufferHeight = 0;
      presentParameters.BackBufferWidth = 0;
      presentParameters.BackBufferFormat = Format.A8R8G8B8;
      presentParameters.EnableAutoDepthStencil = true;
      presentParameters.AutoDepthStencilFormat = Format.D24S8;
      presentParameters.PresentFlags |= PresentFlags.DiscardDepthStencil;
      presentParameters.SwapEffect = SwapEffect.Discard;
      this.mtqdc = false;
      this.mtqfa = false;
      this.mtqex = false;
      this.m_bReusingAATextureAsRenderTargetSupported = true;
      CreateFlags createFlags = CreateFlags.None;
      // The FPU state is captured before device creation so it can be compared afterwards, even
      // though FpuPreserve is requested.
      createFlags |= CreateFlags.FpuPreserve;
      this.mtqeb = true;
      int fpuState = FPUControl.GetFPUState();
      // With no adapters a warning is shown and recorded, but initialization continues;
      // GetDeviceCaps below decides whether it can go on.
      if (direct3D.AdapterCount <= 0)
      {
        this.DisplayMessageToEngine(MessageSeverity.Warning, EngineMessageType.IntializingEngineWithoutAdapters, DllStrings.GetString(4157), DllStrings.GetString(4168), this, this, DateTime.Now);
        this.m_engineMessages.Add(new EngineException(EngineMessageType.IntializingEngineWithoutAdapters, DllStrings.GetString(4168), DateTime.Now, null));
      }
      int adapterIndex = 0;
      try
      {
        // With several adapters, the one driving the parent window's monitor is chosen; if none
        // matches, or the lookup throws, adapter 0 is used. For example, with three adapters where
        // only index 1 reports that monitor, adapterIndex becomes 1.
        if (1 < direct3D.AdapterCount)
        {
          IntPtr monitor = RenderingEngineBase.FindMonitor(this.m_parentHandle, 2u);
          int i = 0;
          while (i < direct3D.AdapterCount)
          {
            if (monitor != direct3D.Adapters[i].Monitor)
            {
              i++;
              continue;
            }
            adapterIndex = i;
            break;
          }
        }
      }
      catch
      {
      }
      // For a hardware device, creation stops when the adapter check fails and the remote desktop
      // vendor id equals m_iVendorId. Both ids still hold values from before this call here,
      // because m_iVendorId is refreshed only further down.
      if (this.mtqcw == DeviceType.Hardware && !this.CheckAdapterAvailable(this.m_parentHandle, parameters.bIsWPFControl, direct3D) && this.m_iRemoteDeskTopVendorId == this.m_iVendorId)
      {
        this.m_engineMessages.Add(new EngineException(EngineMessageType.RenderDeviceCreateFailed, DllStrings.GetString(4346), DateTime.Now, null));
        direct3D.Dispose();
        return false;
      }
      Capabilities deviceCaps;
      try
      {
        deviceCaps = direct3D.GetDeviceCaps(adapterIndex, this.mtqcw);
      }
      catch (Exception)
      {
        this.m_engineMessages.Add(new EngineException(EngineMessageType.RenderDeviceCreateFailed, DllStrings.GetString(4920), DateTime.Now, null));
        direct3D.Dispose();
        return false;
      }
      // Capabilities become flags that the rest of the engine reads. mtqcv starts true only when
      // the DoNotStripElements cap is absent, and later steps may clear it.
      if ((deviceCaps.TextureCaps & TextureCaps.NonPow2Conditional) != 0)
      {
        this.mtqec = true;
      }
      if ((deviceCaps.PrimitiveMiscCaps & PrimitiveMiscCaps.SeparateAlphaBlend) != 0)
      {
        this.mtqcz = true;
      }
      this.mtqed = deviceCaps.MaxTextureWidth;
      this.mtqee = deviceCaps.MaxTextureHeight;
      this.mtqcv = (deviceCaps.FVFCaps & VertexFormatCaps.DoNotStripElements) == 0;
      // Vendor-specific adjustments apply only to hardware devices and are keyed on the selected
      // adapter's vendor id. The reference device instead gets a fixed description and vendor id
      // 0.
      if (this.mtqcw == DeviceType.Hardware)
      {
        if (0 < direct3D.AdapterCount)
        {
          AdapterInformation adapterInformation = direct3D.Adapters[adapterIndex];
          this.mtqcq = adapterInformation.Details.Description;
          this.m_iVendorId = adapterInformation.Details.VendorId;
          // An adapter rejected by IsUnsupportedAdapter ends initialization here without adding an
          // engine message.
          if (this.IsUnsupportedAdapter(adapterInformation.Details.VendorId, adapterInformation.Details.DeviceId, adapterInformation.Details.Description))
          {
            direct3D.Dispose();
            return false;
          }
        }
        // For this vendor id the back buffer format loses its alpha channel (X8R8G8B8 instead of
        // A8R8G8B8), and WPF hosts also get a warning.
        if (this.m_iVendorId == 6840)
        {
          presentParameters.BackBufferFormat = Format.X8R8G8B8;
          if (this.m_bIsWPFControl)
          {
            this.DisplayMessageToEngine(MessageSeverity.Warning, EngineMessageType.RequirementsNotMet, DllStrings.GetString(4880), DllStrings.GetString(4989), this, this, DateTime.Now);
          }
        }
        // For these two vendor ids, mtqcv, mtqfb, mtqcy and render-target reuse are cleared and
        // mtqew is set. mtqfb is set again only if the description contains a given string, the OS
        // is not at or below major 5 and minor 1, and the description's last four characters parse
        // to at least 2000. For example, an ending of 2500 sets it, while 1500 does not; a parse
        // failure is recorded as an engine message.
        if (this.m_iVendorId == 32902 || this.m_iVendorId == 32903)
        {
          this.mtqcv = false;
          this.m_bReusingAATextureAsRenderTargetSupported = false;
          this.mtqfb = false;
          this.mtqew = true;
          if (this.mtqcq.Length >= 4 && this.mtqcq.IndexOf(DllStrings.GetString(5025)) >= 0)
          {
            bool flag = true;
            Version version2 = Environment.OSVersion.Version;
            if (version2.Major <= 5 && version2.Minor <= 1)
            {
              flag = false;
            }
            if (flag)
            {
              string value = this.mtqcq.Substring(this.mtqcq.Length - 4, 4);
              try
              {
                if (int.Parse(value) >= 2000)
                {
                  this.mtqfb = true;
                }
              }
              catch (Exception ex)
              {
                this.m_engineMessages.Add(new EngineException(EngineMessageType.RenderDeviceCreateFailed, DllStrings.GetString(5028), DateTime.Now, ex));
              }
            }
          }
          this.mtqcy = false;
        }
        // Each branch of this chain adjusts some of mtqcy, mtqew, mtqcx and the render-target
        // reuse flag for one vendor id. For 5140, mtqcx is cleared when the description contains a
        // given string and set otherwise.
        if (this.m_iVendorId == 4098)
        {
          this.mtqcy = false;
          if (this.mtqcq.Contains(DllStrings.GetString(4997)))
          {
            this.mtqew = true;
          }
        }
        else if (this.m_iVendorId == 4318)
        {
          this.m_bReusingAATextureAsRenderTargetSupported = false;
          this.mtqcx = true;
        }
        else if (this.m_iVendorId == 5140)
        {
          if (this.mtqcq.Length >= 4 && this.mtqcq.IndexOf(DllStrings.GetString(5022)) >= 0)
          {
            this.mtqcx = false;
          }
          else
          {
            this.mtqcx = true;
          }
        }
        else if (this.m_iVendorId == 5549)
        {
          this.mtqcy = false;
        }
      }
      else
      {
        this.mtqcq = DllStrings.GetString(5015);
        this.m_iVendorId = 0;
      }
      // m_iRemoteDeskTopVendorId is assigned only for WPF hosts. In a terminal session it copies
      // the current vendor id, which makes the vendor comparison in RenderEndScene true; outside
      // one it is 0.
      if (this.m_bIsWPFControl)
      {
        if (isTerminalSession)
        {
          this.m_iRemoteDeskTopVendorId = this.m_iVendorId;
        }
        else
        {
          this.m_iRemoteDeskTopVendorId = 0;
        }
      }
      // mtqex requires both vertex and pixel shader major versions of 3 or higher.
      this.mtqex = (deviceCaps.VertexShaderVersion.Major >= 3) && deviceCaps.PixelShaderVersion.Major >= 3;
      if (this.mtqcw == DeviceType.Hardware)
      {
        createFlags |= CreateFlags.MultiThreaded;
      }
      this.mtqfc = deviceCaps.MaxPrimitiveCount;
      this.mtqgk = deviceCaps.MaxVertexIndex;
      // The index mode follows the maximum vertex index. For example, 65535 gives Mode_16_bit and
      // 1048575 gives Mode_32_bit; RenderGetInformation reports 32-bit index support from this
      // choice.
      if (this.mtqgk < 66000)
      {
        this.mtqgj = OffscreenAPM.Mode_16_bit;
      }
      else
      {
        this.mtqgj = OffscreenAPM.Mode_32_bit;
      }
      // Hardware vertex processing, plus a pure device when that cap is present, is requested only
      // for hardware devices that report hardware transform and lighting. mtqdc and mtqfa record
      // which was chosen, for RenderGetInformation.
      if (this.mtqcw == DeviceType.Hardware && (deviceCaps.DeviceCaps & DeviceCaps.HWTransformAndLight) != 0)
      {
        createFlags |= CreateFlags.HardwareVertexProcessing;
        this.mtqdc = true;
        if ((deviceCaps.DeviceCaps & DeviceCaps.PureDevice) != 0)
        {
          createFlags |= CreateFlags.PureDevice;
          this.mtqfa = true;
        }
      }
      else
      {
        createFlags |= CreateFlags.SoftwareVertexProcessing;
      }
      if (this.mtqcw == DeviceType.Reference)
      {
        this.mtqcv = false;
      }
      int width = 0;
      int height = 0;
      if (null != this.mtqcs)
      {
        // The window size is the DPI-scaled render size, never below 60 pixels per side. For
        // example, a 40 x 300 control at factor 1.25 gives 60 x 375.
        width = (int)Math.Max(this.mtqcs.RenderSize.Width * this.m_sizeDpiFactor.Width, 60.0);
        height = (int)Math.Max(this.mtqcs.RenderSize.Height * this.m_sizeDpiFactor.Height, 60.0);
      }
      // WPF hosts render through an HwndSource created for the device, and any previous one is
      // disposed first. With mtqfl set it has no parent; otherwise it is parented to
      // m_parentHandle, with a different style when that handle is nonzero. Windows Forms hosts
      // use the parent handle directly.
      if (this.m_bIsWPFControl)
      {
        if (null != this.mtqgg && !this.mtqgg.IsDisposed)
        {
          this.mtqgg.Dispose();
        }
        if (this.mtqfl)
        {
          this.mtqgg = new HwndSource(512, 0, 0, 0, 0, width, height, DllStrings.GetString(5115), IntPtr.Zero);
        }
        else
        {
          this.mtqgg = new HwndSource(512, (this.m_parentHandle != IntPtr.Zero) ? 1073741824 : 0, 0, 0, 0, width, height, DllStrings.GetString(5115), this.m_parentHandle);
        }
        this.mtqfi = this.mtqgg.Handle;
      }
      else
      {
        this.mtqfi = this.m_parentHandle;
      }
      try
      {
        // mtqfl selects a DeviceEx built from the Direct3D object cast to Direct3DEx. The same
        // flag later decides whether RenderBeginScene resets the device in place or recreates it.
        if (this.m_bIsWPFControl)
        {
          if (this.mtqfl)
          {
            device = new DeviceEx(direct3D as Direct3DEx,
                                  adapterIndex,
                                  this.mtqcw,
                                  this.mtqfi,
                                  createFlags,
                                  presentParameters);
          }
          else
          {
            device = new Device(direct3D,
                                adapterIndex,
                                this.mtqcw,
                                this.mtqfi,
                                createFlags,
                                presentParameters);
          }
        }
        else
        {
          device = new Device(direct3D,
                              adapterIndex,
                              this.mtqcw,
                              this.mtqfi,
                              createFlags,
                              presentParameters);
        }
      }
      catch (Exception)
      {
        // After a first creation failure the device is retried without multisampling and with only
        // hardware vertex processing, dropping FpuPreserve, MultiThreaded and PureDevice. A
        // SharpDXException on the retry is recorded and abandons initialization; other exception
        // types reach the outer catch.
        presentParameters.MultiSampleType = MultisampleType.None;
        this.mtqfb = false;
        this.m_uiAntiAliasFactor = 0u;
        try
        {
          if (this.m_bIsWPFControl)
          {
            if (this.mtqfl)
            {
              device = new DeviceEx(direct3D as Direct3DEx,
                                    adapterIndex,
                                    this.mtqcw,
                                    this.mtqfi,
                                    CreateFlags.HardwareVertexProcessing,
                                    presentParameters);
            }
            else
            {
              device = new Device(direct3D,
                                  adapterIndex,
                                  this.mtqcw,
                                  this.mtqfi,
                                  CreateFlags.HardwareVertexProcessing,
                                  presentParameters);
            }
          }
          else
          {
            device = new Device(direct3D,
                                adapterIndex,
                                this.mtqcw,
                                this.mtqfi,
                                CreateFlags.HardwareVertexProcessing,
                                presentParameters);
          }
        }
        catch (SharpDXException)
        {
          this.m_engineMessages.Add(new EngineException(EngineMessageType.RenderDeviceCreateFailed, DllStrings.GetString(5108), DateTime.Now, null));
          direct3D.Dispose();
          return false;
        }
      }
      // The new device's viewport gives the actual back buffer size. A Windows Forms host whose
      // client size differs gets a warning, but initialization continues.
      presentParameters.BackBufferWidth = device.Viewport.Width;
      presentParameters.BackBufferHeight = device.Viewport.Height;
      if (null != this.mtqcr && (presentParameters.BackBufferWidth != this.mtqcr.ClientSize.Width || presentParameters.BackBufferHeight != this.mtqcr.ClientSize.Height))
      {
        this.DisplayMessageToEngine(MessageSeverity.Warning, EngineMessageType.RenderDeviceSurfaceHasWrongSize, DllStrings.GetString(4649), DllStrings.GetString(4670), this, this, DateTime.Now);
      }
      this.m_iBackBufferW = presentParameters.BackBufferWidth;
      this.m_iBackBufferH = presentParameters.BackBufferHeight;
      // The previous device and Direct3D object are disposed only now, after the new ones exist.
      // They are then replaced, together with the present parameters that RenderBeginScene reuses
      // for resets.
      if (null != this.mtqfk)
      {
        this.mtqfk.Dispose();
      }
      if (null != this.mtqez)
      {
        this.mtqez.Dispose();
      }
      this.ClearDeviceState();
      this.mtqfk = device;
      this.mtqey = presentParameters;
      this.mtqez = direct3D;
      // From here on, mtqfb is true exactly when the final antialiasing factor is nonzero.
      this.mtqfb = (this.m_uiAntiAliasFactor != 0u);
      // If device creation lowered the FPU state anyway, mtqeb is cleared and single precision is
      // set explicitly.
      if (FPUControl.GetFPUState() < fpuState)
      {
        this.mtqeb = false;
        FPUControl.SetPrecise(FPUControl.FPUPrecise.SINGLE);
      }
      this.mtqfk.SetRenderState(RenderState.FillMode, FillMode.Solid);
      this.mtqfk.SetRenderState(RenderState.CullMode, Cull.Counterclockwise);
      this.InitializeRenderStates();
      this.CreateDefaultResources();
      // A test frame fills a small rectangle. If that throws a SharpDXException, mtqcv is cleared;
      // any other exception leaves it unchanged.
      if (this.mtqcv)
      {
        this.BeginScene(true);
        this.RenderClear(ColorRD.Black, 1.0f, 0);
        try
        {
          this.RenderFillRectangle(new RectangleRD(0.0f, 0.0f, 1f, 1f), ColorRD.Black);
        }
        catch (SharpDXException)
        {
          this.mtqcv = false;
        }
        catch (Exception)
        {
        }
        this.EndScene(true, false);
      }
      result = true;
      // For WPF, the device events are raised and the image's back buffer is detached. The render
      // target is then chosen in order: aux surface, save surface, otherwise a new surface in
      // mtqgd. The back buffer size is recomputed from ActualWidth and ActualHeight without the
      // 60-pixel floor, and RenderBeginScene compares this size against the present parameters.
      if (this.m_bIsWPFControl)
      {
        this.OnDeviceCreated(EventArgs.Empty);
        this.OnDeviceReset(EventArgs.Empty);
        if (null != this.m_d3dImage)
        {
          this.m_d3dImage.Lock();
          this.m_d3dImage.SetBackBuffer(D3DResourceType.IDirect3DSurface9, IntPtr.Zero);
          this.m_d3dImage.Unlock();
        }
        this.m_iBackBufferW = (int)(this.mtqcs.ActualWidth * this.m_sizeDpiFactor.Width);
        this.m_iBackBufferH = (int)(this.mtqcs.ActualHeight * this.m_sizeDpiFactor.Height);
        if (this.m_bUseAuxSurface)
        {
          this.CreateAuxSurface();
          this.mtqfk.SetRenderTarget(0, this.mtqfe);
          this.mtqfk.DepthStencilSurface = this.mtqff;
        }
        else if (this.m_bUseSaveSurface)
        {
          this.CreateSaveSurface();
          this.mtqfk.SetRenderTarget(0, this.mtqfg);
          this.mtqfk.DepthStencilSurface = this.mtqfh;
        }
        else
        {
          if (null != this.mtqgd)
          {
            this.mtqgd.Dispose();
          }
          int renderTargetIndex = this.CreateRenderTargetSurface();
          this.mtqfk.SetRenderTarget(0, this.mtqgd);
          this.m_deviceInfo.collectDeviceTexturedSurfaceInfo(renderTargetIndex);
        }
        // The Image in mtqct is created once and reused; RenderEndScene shows it in place of the
        // Canvas content on its software bitmap path.
        if (null == this.mtqct)
        {
          this.mtqct = new System.Windows.Controls.Image();
          this.mtqct.MinWidth = 10.0;
          this.mtqct.MinHeight = 10.0;
          this.mtqct.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
          this.mtqct.VerticalAlignment = System.Windows.VerticalAlignment.Top;
        }
      }
    }
    catch (Exception)
    {
      // Any other exception disposes the objects created in this call and releases engine
      // resources, so result stays false.
      if (null != direct3D)
      {
        direct3D.Dispose();
      }
      if (null != device)
      {
        device.Dispose();
      }
      this.ReleaseResources();
    }
    // The guard is cleared on the normal, early-return and exception paths so a later call can
    // initialize again.
    finally
    {
      lock (this.mtqfq)
      {
        this.mtqfp = false;
      }
    }
    return result;
  }

  /// <summary>
  /// Prepares each frame. A missing device is created first, and nothing more happens unless
  /// rendering resources exist. The device is rebuilt when mtqfj is set, the back buffer size
  /// differs from the stored present parameters, or front buffer availability changed; the two
  /// arguments become the new back buffer width and height. Past the resource check, the method
  /// leaves m_d3dImage locked for RenderEndScene to unlock.
  /// </summary>
  public override void RenderBeginScene(int renderAAMultiplierX, int renderAAMultiplierY)
  {
    if (null == this.mtqfk)
    {
      this.CreateRenderer(false);
    }
    if (!this.m_bRenderingResourcesCreated)
    {
      return;
    }
    if (this.mtqfj || this.mtqey.BackBufferWidth != this.m_iBackBufferW || this.mtqey.BackBufferHeight != this.m_iBackBufferH || this.m_bFrontBufferAvailableChanged)
    {
      this.m_iBackBufferW = renderAAMultiplierX;
      this.m_iBackBufferH = renderAAMultiplierY;
      this.mtqey.BackBufferWidth = this.m_iBackBufferW;
      this.mtqey.BackBufferHeight = this.m_iBackBufferH;
      this.ReleaseSurfaces(true);
      this.OnDeviceLost(EventArgs.Empty);
      // A DeviceEx is reset in place; any other device is released and created again. In both
      // cases the chosen surface is then reattached to m_d3dImage.
      if (this.mtqfl)
      {
        this.mtqfk.Reset(this.mtqey);
      }
      else
      {
        this.ReleaseResources();
        this.CreateRenderer(false);
      }
      this.OnDeviceReset(EventArgs.Empty);
      if (this.m_bUseAuxSurface)
      {
        this.CreateAuxSurface();
        this.mtqfk.SetRenderTarget(0, this.mtqfe);
        this.mtqfk.DepthStencilSurface = this.mtqff;
        this.m_d3dImage.Lock();
        this.m_d3dImage.SetBackBuffer(D3DResourceType.IDirect3DSurface9, this.mtqfe.NativePointer);
        this.m_d3dImage.Unlock();
      }
      else if (this.m_bUseSaveSurface)
      {
        this.CreateSaveSurface();
        this.mtqfk.SetRenderTarget(0, this.mtqfg);
        this.mtqfk.DepthStencilSurface = this.mtqfh;
        this.m_d3dImage.Lock();
        this.m_d3dImage.SetBackBuffer(D3DResourceType.IDirect3DSurface9, this.mtqfg.NativePointer);
        this.m_d3dImage.Unlock();
      }
      else
      {
        if (null != this.mtqgd && !this.mtqgd.IsDisposed)
        {
          this.mtqgd.Dispose();
        }
        this.mtqgd = this.mtqfk.GetRenderTarget(0);
        this.m_d3dImage.Lock();
        this.m_d3dImage.SetBackBuffer(D3DResourceType.IDirect3DSurface9, this.mtqgd.NativePointer);
        this.m_d3dImage.Unlock();
      }
      this.mtqfj = false;
      // The front buffer change flag is cleared only once the front buffer is available again, so
      // while it is unavailable every frame keeps rebuilding.
      if (this.m_bFrontBufferAvailableChanged && this.m_bFrontBufferAvailable)
      {
        this.m_bFrontBufferAvailableChanged = false;
      }
    }
    // mtqgh records the full back buffer area, which CleanPreviousRun later marks dirty.
    this.mtqgh = new Int32Rect(0, 0, this.m_iBackBufferW, this.m_iBackBufferH);
    this.m_d3dImage.Lock();
  }

  /// <summary>
  /// Before the base cleanup, m_d3dImage is pointed at the current render target and its last frame
  /// area is marked dirty. When mtqgd is missing or disposed, the image is detached instead.
  /// </summary>
  protected override void CleanPreviousRun()
  {
    if (null != this.m_d3dImage)
    {
      this.m_d3dImage.Lock();
      if (null != this.mtqgd && !this.mtqgd.IsDisposed)
      {
        this.m_d3dImage.SetBackBuffer(D3DResourceType.IDirect3DSurface9, this.mtqgd.NativePointer);
        this.m_d3dImage.AddDirtyRect(this.mtqgh);
      }
      else
      {
        this.m_d3dImage.SetBackBuffer(D3DResourceType.IDirect3DSurface9, IntPtr.Zero);
      }
      this.m_d3dImage.Unlock();
    }
    base.CleanPreviousRun();
  }

  /// <summary>
  /// Finishes a frame begun by RenderBeginScene. The three outputs and the return value are 0 on
  /// every path. Without a device or resources the image is detached and unlocked. Otherwise the
  /// whole image is marked dirty, and in a terminal session, or when the vendor id equals the
  /// remote desktop vendor id, the frame is also shown as a software bitmap.
  /// </summary>
  public override double RenderEndScene(out double additionalErrorInBiasMatrixZ, out double additionalErrorInBiasMatrixW, out double renderStatusBitmapTransparency)
  {
    additionalErrorInBiasMatrixZ = 0.0;
    additionalErrorInBiasMatrixW = 0.0;
    renderStatusBitmapTransparency = 0.0;
    if (!this.m_bRenderingResourcesCreated || null == this.mtqfk)
    {
      // When resources were never created, RenderBeginScene returned before locking, so the lock
      // is taken here to pair with the Unlock below.
      if (!this.m_bRenderingResourcesCreated)
      {
        this.m_d3dImage.Lock();
      }
      this.m_d3dImage.SetBackBuffer(D3DResourceType.IDirect3DSurface9, IntPtr.Zero);
      this.m_d3dImage.Unlock();
      return 0.0;
    }
    bool flag = this.m_iVendorId == this.m_iRemoteDeskTopVendorId || System.Windows.Forms.SystemInformation.TerminalServerSession;
    if (this.m_bUseAuxSurface)
    {
      if (null == this.mtqfe || this.mtqfe.NativePointer == IntPtr.Zero)
      {
        this.m_d3dImage.SetBackBuffer(D3DResourceType.IDirect3DSurface9, IntPtr.Zero);
        this.m_d3dImage.Unlock();
        return 0.0;
      }
    }
    else if (this.m_bUseSaveSurface)
    {
      if (null == this.mtqfg || this.mtqfg.NativePointer == IntPtr.Zero)
      {
        this.m_d3dImage.SetBackBuffer(D3DResourceType.IDirect3DSurface9, IntPtr.Zero);
        this.m_d3dImage.Unlock();
        return 0.0;
      }
    }
    else if (null == this.mtqgd || this.mtqgd.NativePointer == IntPtr.Zero || this.m_d3dImage.Width < 1.0 || this.m_d3dImage.Height < 1.0 || this.m_d3dImage.Width != this.m_iBackBufferW || this.m_d3dImage.Height != this.m_iBackBufferH || flag)
    {
      // In the plain render target case, the surface is reattached when it is missing, its pointer
      // is null, the image is smaller than 1 or differs from the back buffer size, or the software
      // path is active. renderTargetIndex stays -1 unless a surface is created here.
      int renderTargetIndex = -1;
      if (null == this.mtqgd)
      {
        renderTargetIndex = this.CreateRenderTargetSurface();
      }
      this.m_d3dImage.SetBackBuffer(D3DResourceType.IDirect3DSurface9, this.mtqgd.NativePointer);
      this.m_deviceInfo.collectDeviceTexturedSurfaceInfo(renderTargetIndex);
    }
    Int32Rect dirtyRect = new Int32Rect(0, 0, this.m_d3dImage.PixelWidth, this.m_d3dImage.PixelHeight);
    this.m_d3dImage.AddDirtyRect(dirtyRect);
    this.m_d3dImage.Unlock();
    // On the software path the rendered pixels are copied into a BitmapSource. The control then
    // shows the stretched Image instead of its Canvas, whose children are cleared.
    if (flag)
    {
      BitmapSource softBitmap = this.m_d3dImage.GetSoftBitmap();
      if (null != softBitmap)
      {
        this.mtqct.Source = softBitmap;
      }
      System.Windows.Controls.Canvas canvas = this.mtqcs.Content as System.Windows.Controls.Canvas;
      if (null != canvas)
      {
        canvas.Children.Clear();
      }
      this.mtqct.Stretch = System.Windows.Media.Stretch.Fill;
      this.mtqcs.Content = this.mtqct;
    }
    return 0.0;
  }

  /// <summary>
  /// The depth stencil surface is created on first use at the current back buffer size without
  /// multisampling, and is reused until it is disposed.
  /// </summary>
  public override void RenderSetDepthStencilSurface()
  {
    if (null != this.mtqfk)
    {
      if (null == this.mtqff || this.mtqff.IsDisposed)
      {
        this.mtqff = Surface.CreateDepthStencil(this.mtqfk, this.m_iBackBufferW, this.m_iBackBufferH, Format.D24S8, MultisampleType.None, 0, false);
      }
      this.mtqfk.DepthStencilSurface = this.mtqff;
    }
  }

  /// <summary>
  /// Detaches the depth buffer without disposing mtqff, so RenderSetDepthStencilSurface can attach
  /// the same surface again.
  /// </summary>
  public override void RenderRemoveDepthStencilSurface()
  {
    if (null != this.mtqfk)
    {
      this.mtqfk.DepthStencilSurface = null;
    }
  }

  /// <summary>
  /// Reports the capabilities gathered by InitializeDevice. With no Direct3D object, every field
  /// keeps its default and infoAvailable stays false. For each adapter, a fixed string plus the
  /// adapter description is appended; if enumeration throws, a different fixed string is appended
  /// instead.
  /// </summary>
  public override RenderingCaps RenderGetInformation()
  {
    RenderingCaps result = default(RenderingCaps);
    if (null != this.mtqez)
    {
      result.infoAvailable = true;
      result.vendorId = this.m_iVendorId;
      result.adapterDescription = this.mtqcq;
      result.extTexApplicationMode = this.mtqfa;
      result.supportsIntZBufferFormat = this.mtqcv;
      result.supportsHardware3DLineAliasing = this.mtqdc;
      result.renderStatusBitmapAvailable = (this.mtqfb && this.mtqdj > 0);
      result.vertBufferEnabled = this.mtqex;
      result.is32BitOffsetIndicesIsSupported = (this.mtqgj == OffscreenAPM.Mode_32_bit);
      result.maxIndices = this.mtqgk;
      result.bSupportsNPOTTextures = this.mtqec;
      result.textureWidth = this.mtqed;
      result.textureHeight = this.mtqee;
      result.hardwareFeatureLevel = DXFeatureLevel.DX_9_1;
      result.bIsLargeAdaptersPresent = false;
      result.engineIsInitialized = this.m_bRenderingResourcesCreated;
      try
      {
        for (int i = 0; i < this.mtqez.Adapters.Count; i++)
        {
          result.adaptersInfo += DllStrings.GetString(5829) + this.mtqez.Adapters[i].Details.Description;
        }
      }
      catch
      {
        result.adaptersInfo += DllStrings.GetString(6458);
      }
    }
    return result;
  }

  /// <summary>
  /// Returns mtqfk, which is null before the first successful initialization.
  /// </summary>
  public override object RenderGetPrimaryDeviceObject()
  {
    return this.mtqfk;
  }

  /// <summary>
  /// The cast throws for an argument that is not an Effect. A null argument is stored as is, and
  /// IsEffectValid then returns false. mtqcp is cleared on every change of effect.
  /// </summary>
  public override void RenderSetEffectToUse(object effect)
  {
    this.mtqef = (Effect) effect;
    this.mtqcp = false;
  }

  /// <summary>
  /// True only when an effect is set and has not been disposed.
  /// </summary>
  public virtual bool IsEffectValid()
  {
    if (null != this.mtqef)
    {
      return !this.mtqef.IsDisposed;
    }
    return false;
  }
}

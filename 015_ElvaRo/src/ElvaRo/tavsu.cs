/*
 * Creates a Direct3D 9 device through SharpDX for a host control, then runs the per-frame steps
 * that put its output on screen. rbeqv checks the adapter's capabilities and vendor, sets the
 * present parameters and create flags, builds the device and stores it in rbeph with its Direct3D
 * object in rbeow. In WPF mode it also creates a hidden HwndSource window for the device and picks
 * a render-target surface. The frame calls go in order: rbqxp leaves rbicw locked, and rbqxr sets
 * the back buffer, marks it dirty and unlocks it. rbqxu reports the capability fields filled in by
 * rbeqv.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Runtime.InteropServices;
using ElvaRo.RenderingEngine;

using ElvaRo.BusinessRules;
using ElvaRo.RenderingDefinitions;

using SharpDX.Direct3D9;
using SharpDX.Mathematics.Interop;

using SharpDX.Direct3D;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using System.Windows.Forms;
using System.Windows.Controls;
using ElvaRo.WPF.Charting;


namespace ElvaRo
{
    /// <summary>
    /// DirectX9 Rendering engine for LightningChart.
    /// </summary>
    internal partial class tavsu : RenderingEngineBase
    {
        #region Methods

        #region Public methods

        /// <summary>
        /// Create the DirectX9 render device.
        /// </summary>
        /// <param name="parentObject"></param>
        /// <param name="initializationObj"></param>
        /// <param name="reserved"></param>
        /// <returns></returns>
        private bool rbeqv(object parentObject, tavwu initializationObj, bool reserved = false)
        {
            // The parent can be a WinForms UserControl or a WPF ContentControl. Each cast leaves
            // the other field null, and only a ContentControl parent gets past the check below.
            rbemo = parentObject as System.Windows.Forms.UserControl;
            rbemp = parentObject as System.Windows.Controls.ContentControl;

            // Copies the settings from initializationObj into fields before the re-entrancy guard,
            // so a rejected call still overwrites them.
            rbicr = initializationObj.rbgvi;
            m_bVSync = initializationObj.rbgvh;
            m_uiAntiAliasFactor = initializationObj.rbgvg;
            m_deviceTypeRE = initializationObj.rbgvj;
            m_bDesignMode = initializationObj.rbgvk;
            m_rendererDeviceType = (tavwh)m_deviceTypeRE;
            m_bIsWPFControl = initializationObj.rbgvl;
            // A parent window handle is taken only when the ContentControl already sits in a
            // Window, so m_parentHandle keeps its old value for a control not yet in a window.
            if (rbemp != null && Window.GetWindow(rbemp) != null)
            {
                m_parentHandle = new WindowInteropHelper(Window.GetWindow(rbemp)).Handle;
            }

            // rbepm, guarded by rbepn, marks a creation in progress. A second call made while one
            // is running returns false at once instead of building a second device.
            lock (this.rbepn)
            {
                if (rbepm)
                {
                    return false;
                }
                rbepm = true;
            }

            // The early return happens before the try block, so it has to clear the in-progress
            // flag itself. Every return inside the try clears it through the finally.
            if (rbemp == null)
            {
                lock (this.rbepn)
                {
                    rbepm = false;
                }
                return false;
            }
            bool flag8 = false;
            if (!rbemx)
            {
                // The one-time native setup runs only until it has succeeded once, and its result
                // is kept in rbemx.
                rbemx = DirectXInit.InitDirectX(out rbeoe);
            }
            // A HAL device type selects a hardware device, and any other value selects the
            // reference rasterizer.
            this.rbemt = (m_deviceTypeRE == RenderingEngine.DeviceType.HAL ? SharpDX.Direct3D9.DeviceType.Hardware : SharpDX.Direct3D9.DeviceType.Reference);
            Version version = Environment.OSVersion.Version;
            // Whether this is a terminal-server session. Later it decides whether
            // m_iRemoteDeskTopVendorId copies the adapter's vendor id.
            bool flag = SystemInformation.TerminalServerSession;
            Device device = null;
            Direct3D d = null;

            try
            {
                // rbesw runs before the Direct3D object is created by rbesk and runs again in the
                // outer catch, so each attempt starts and fails from the same state.
                this.rbesw();
                d = rbesk(m_bIsWPFControl, this);

                rbeoy = true;


                PresentParameters presentParameters = default(PresentParameters);
                presentParameters.Windowed = true;

                if (!rbeoy) m_uiAntiAliasFactor = 0;

                // The factor returned by rbesy is written back to both the field and
                // initializationObj.rbgvg, so the caller sees the adjusted value. rbeng receives a
                // second result that rbqxu uses later.
                this.m_uiAntiAliasFactor = initializationObj.rbgvg = rbesy(d, m_uiAntiAliasFactor, out rbeng);

                presentParameters.MultiSampleType = rbeso(m_uiAntiAliasFactor);

                presentParameters.MultiSampleQuality = 0;
                if (this.m_bVSync)
                {
                    // With VSync on, Present waits for one vertical retrace. Otherwise it presents
                    // immediately.
                    presentParameters.PresentationInterval = PresentInterval.One;
                }
                else
                {
                    presentParameters.PresentationInterval = PresentInterval.Immediate;
                }
                presentParameters.PresentFlags = PresentFlags.None;
                // Width and height of 0 in windowed mode let Direct3D size the back buffer from
                // the target window's client area. The real size is read back from the viewport
                // after creation.
                presentParameters.BackBufferHeight = 0;
                presentParameters.BackBufferWidth = 0;
                presentParameters.BackBufferFormat = Format.A8R8G8B8;
                presentParameters.EnableAutoDepthStencil = true;
                presentParameters.AutoDepthStencilFormat = Format.D24S8;
                presentParameters.PresentFlags |= PresentFlags.DiscardDepthStencil;
                presentParameters.SwapEffect = SwapEffect.Discard;
                this.rbemz = false;
                this.rbeox = false;
                this.rbeou = false;
                this.m_bReusingAATextureAsRenderTargetSupported = true;
                CreateFlags createFlags = CreateFlags.None;
                // FpuPreserve stops Direct3D 9 from switching the FPU to single precision, so
                // double-precision math elsewhere in the process keeps its accuracy.
                createFlags |= CreateFlags.FpuPreserve;

                rbeny = true;

                // This value from tavst.rbelx is captured before device creation and compared with
                // a fresh call once the device is installed.
                int num = tavst.rbelx();

                // Having no adapters only logs a warning and continues. The capability query below
                // then runs against adapter index 0.
                if (d.AdapterCount <= 0)
                {
                    this.rbidh(ElvaRo.WPF.Charting.MessageSeverity.Warning, ElvaRo.WPF.Charting.EngineMessageType.IntializingEngineWithoutAdapters, tawgm.rbqwg(11972), tawgm.rbqwg(11919), this, this, DateTime.Now);
                    this.rbicu.Add(new tawbo(ElvaRo.WPF.Charting.EngineMessageType.IntializingEngineWithoutAdapters, tawgm.rbqwg(11919), DateTime.Now, null));
                }



                // Adapter 0 is the default. With more than one adapter, the loop picks the adapter
                // whose Monitor matches the handle returned by rbidj for the parent window. Any
                // exception is swallowed and leaves adapter 0.
                int defaultAdapter = 0;
                try
                {
                    if (d.AdapterCount > 1)
                    {
                        System.IntPtr monitor = ElvaRo.RenderingEngine.RenderingEngineBase.rbidj(this.m_parentHandle, 2u);
                        for (int i = 0; i < d.AdapterCount; i++)
                        {
                            if (monitor == d.Adapters[i].Monitor)
                            {
                                defaultAdapter = i;
                                break;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }


                // The vendor ids compared here are the values left by an earlier run of this
                // method, because both are assigned only further down.
                if (this.rbemt == SharpDX.Direct3D9.DeviceType.Hardware && !rbesj(base.m_parentHandle, initializationObj.rbgvl, d))
                {
                    if (this.m_iRemoteDeskTopVendorId == this.m_iVendorId)
                    {
                        this.rbicu.Add(new tawbo(ElvaRo.WPF.Charting.EngineMessageType.RenderDeviceCreateFailed, tawgm.rbqwg(11801), DateTime.Now, null));

                        d.Dispose();
                        return false;
                    }
                }



                Capabilities deviceCaps = default(Capabilities);
                try
                {
                    // A failed capability query fails the whole creation. The Direct3D object is
                    // disposed first, because it has not yet been handed to a field.
                    deviceCaps = d.GetDeviceCaps(defaultAdapter, this.rbemt);
                }
                catch (Exception)
                {
                    this.rbicu.Add(new tawbo(ElvaRo.WPF.Charting.EngineMessageType.RenderDeviceCreateFailed, tawgm.rbqwg(11743), DateTime.Now, null));

                    d.Dispose();
                    return false;
                }
                // Each capability bit only sets its flag to true here. A flag cleared elsewhere is
                // not reset to false by this method.
                if ((deviceCaps.TextureCaps & SharpDX.Direct3D9.TextureCaps.NonPow2Conditional) != 0)

                {
                    this.rbenz = true;
                }
                if ((deviceCaps.PrimitiveMiscCaps & SharpDX.Direct3D9.PrimitiveMiscCaps.SeparateAlphaBlend) != 0)
                {
                    this.rbemw = true;
                }
                this.rbeoa = deviceCaps.MaxTextureWidth;
                this.rbeob = deviceCaps.MaxTextureHeight;
                // rbems starts true only when FVFCaps lacks PSize. Vendor checks below may clear
                // it, and a test draw later in this method may clear it too.
                this.rbems = ((deviceCaps.FVFCaps & SharpDX.Direct3D9.FVFCaps.PSize) == 0);
                if (this.rbemt == SharpDX.Direct3D9.DeviceType.Hardware)
                {
                    if (d.AdapterCount > 0)
                    {
                        SharpDX.Direct3D9.AdapterInformation adapterInformation = d.Adapters[defaultAdapter];

                        this.rbemn = adapterInformation.Details.Description;
                        this.m_iVendorId = adapterInformation.Details.VendorId;

                        // When rbidf returns true for this vendor, device and description,
                        // creation stops and returns false.
                        if (rbidf(adapterInformation.Details.VendorId, adapterInformation.Details.DeviceId, adapterInformation.Details.Description))
                        {
                            d.Dispose();
                            return false;
                        }
                    }

                    // Vendor id 6840 switches the back buffer to X8R8G8B8, which drops the alpha
                    // channel. In WPF mode it also posts a requirements warning.
                    if (this.m_iVendorId == 6840)
                    {
                        presentParameters.BackBufferFormat = Format.X8R8G8B8;

                        if (this.m_bIsWPFControl) this.rbidh(ElvaRo.WPF.Charting.MessageSeverity.Warning, ElvaRo.WPF.Charting.EngineMessageType.RequirementsNotMet, tawgm.rbqwg(11751), tawgm.rbqwg(11652), this, this, DateTime.Now);
                    }

                    // For vendor ids 32902 and 32903, several features are turned off.
                    // Anti-aliasing (rbeoy) comes back only when the description contains the
                    // marker string, the OS is not version 5.1 or older, and the description ends
                    // in a number of at least 2000.
                    if (32902 == m_iVendorId || 32903 == m_iVendorId)
                    {
                        this.rbems = false;
                        m_bReusingAATextureAsRenderTargetSupported = false;
                        this.rbeoy = false;
                        this.rbeot = true;
                        this.rbemv = false;
                        if (rbemn.Length >= 4 && rbemn.IndexOf(tawgm.rbqwg(11600)) >= 0)
                        {
                            bool flag4 = true;
                            // Both parts must hold to skip the check. Version 5.1 skips it, but
                            // 5.2 does not, because its minor number 2 is greater than 1.
                            if (version.Major <= 5 && version.Minor <= 1)
                            {
                                flag4 = false;
                            }
                            if (flag4)
                            {
                                // Takes the last four characters of the description. For example,
                                // a description ending in "3000" parses to 3000, which is at least
                                // 2000, so rbeoy is set. A non-numeric ending throws, and the
                                // catch only logs a message.
                                string s = rbemn.Substring(rbemn.Length - 4, 4);
                                try
                                {
                                    if (int.Parse(s) >= 2000)
                                    {
                                        this.rbeoy = true;
                                    }
                                }
                                catch (Exception ex2)
                                {
                                    this.rbicu.Add(new tawbo(ElvaRo.WPF.Charting.EngineMessageType.RenderDeviceCreateFailed, tawgm.rbqwg(11603), DateTime.Now, ex2));
                                }
                            }
                        }
                    }
                    // This chain is separate from the check above, so vendor ids 32902 and 32903
                    // match none of its branches.
                    if (m_iVendorId == 4098)
                    {
                        this.rbemv = false;

                        if (rbemn.Contains(tawgm.rbqwg(11644)))
                        {
                            this.rbeot = true;
                        }
                    }
                    else if (m_iVendorId == 4318)
                    {
                        this.m_bReusingAATextureAsRenderTargetSupported = false;
                        this.rbemu = true;
                    }
                    else if (m_iVendorId == 5140)
                    {
                        if (rbemn.Length >= 4 && rbemn.IndexOf(tawgm.rbqwg(11621)) >= 0)
                        {
                            this.rbemu = false;
                        }
                        else
                        {
                            this.rbemu = true;
                        }
                    }
                    else if (m_iVendorId == 5549)
                    {
                        this.rbemv = false;
                    }
                }
                else
                {
                    // The reference device gets a fixed description and vendor id 0.
                    this.rbemn = tawgm.rbqwg(11630);
                    this.m_iVendorId = 0;
                }

                // In WPF mode, the remote-desktop vendor id copies the adapter's id only inside a
                // terminal session. rbqxr compares the two ids to choose its image-copy path.
                if (this.m_bIsWPFControl)
                {
                    if (flag)
                    {
                        this.m_iRemoteDeskTopVendorId = this.m_iVendorId;
                    }
                    else
                    {
                        this.m_iRemoteDeskTopVendorId = 0;
                    }
                }

                // Shader support is reported only when both the vertex and pixel shader major
                // versions are at least 3.
                this.rbeou = (deviceCaps.VertexShaderVersion.Major >= 3 && deviceCaps.PixelShaderVersion.Major >= 3);
                if (this.rbemt == SharpDX.Direct3D9.DeviceType.Hardware)
                {
                    createFlags |= CreateFlags.Multithreaded;
                }
                this.rbeoz = deviceCaps.MaxPrimitiveCount;
                this.rbeqh = deviceCaps.MaxVertexIndex;
                // The capability decides the index mode. For example, a MaxVertexIndex of 65535
                // selects rbevl, and 1048575 selects rbevm. rbqxu reports rbevm as true.
                if (this.rbeqh < 66000)
                {
                    this.rbeqg = tavsu.xtxvx.rbevl;
                }
                else
                {
                    this.rbeqg = tavsu.xtxvx.rbevm;
                }
                // Hardware vertex processing is used only on a hardware device with hardware
                // transform and lighting, and the pure-device flag is added only on top of that.
                // Every other case falls back to software vertex processing.
                if (this.rbemt == SharpDX.Direct3D9.DeviceType.Hardware && (deviceCaps.DeviceCaps & SharpDX.Direct3D9.DeviceCaps.HWTransformAndLight) != 0)
                {
                    createFlags |= CreateFlags.HardwareVertexProcessing;
                    this.rbemz = true;
                    if ((deviceCaps.DeviceCaps & SharpDX.Direct3D9.DeviceCaps.PureDevice) != 0)
                    {
                        createFlags |= CreateFlags.PureDevice;
                        this.rbeox = true;
                    }
                }
                else
                {
                    createFlags |= CreateFlags.SoftwareVertexProcessing;
                }
                if (this.rbemt == SharpDX.Direct3D9.DeviceType.Reference)
                {
                    this.rbems = false;
                }
                int num2 = 0;
                int num3 = 0;

                if (this.rbemp != null)
                {
                    // The hidden window's size is the control's render size times the DPI factor,
                    // clamped to at least 60. For example, a width of 400 at a factor of 1.25
                    // gives 500, and a width of 30 gives 60.
                    num2 = (int)Math.Max(this.rbemp.RenderSize.Width * m_sizeDpiFactor.Width, 60.0);
                    num3 = (int)Math.Max(this.rbemp.RenderSize.Height * m_sizeDpiFactor.Height, 60.0);
                }

                if (m_bIsWPFControl == true)
                {
                    // Any HwndSource from an earlier creation is disposed before a new one is
                    // made, so each engine owns at most one.
                    if (rbeqd != null && !rbeqd.IsDisposed)
                    {
                        this.rbeqd.Dispose();
                    }

                    if (this.rbepi == true)
                    {
                        // With rbepi set, the window is created with no parent and no window
                        // style. Otherwise it becomes a child of the parent window (0x40000000 is
                        // the Win32 WS_CHILD style) when there is a parent handle.
                        rbeqd = new HwndSource(0x200, 0, 0, 0, 0, num2, num3, tawgm.rbqwg(11546), IntPtr.Zero);
                    }
                    else
                    {
                        rbeqd = new HwndSource(0x200, m_parentHandle != System.IntPtr.Zero ? 0x40000000 : 0x0, 0, 0, 0, num2, num3, tawgm.rbqwg(11546), m_parentHandle);
                    }
                    // rbepf is the window the device presents to. In WPF mode it is the hidden
                    // HwndSource, and in WinForms mode it is the parent handle.
                    this.rbepf = rbeqd.Handle;
                }
                else
                {
                    rbepf = m_parentHandle;
                }

                try
                {
                    if (m_bIsWPFControl == true)
                    {
                        if (this.rbepi == true)
                        {
                            // With rbepi, an extended device is built from the Direct3D object
                            // cast to Direct3DEx. rbqxp later resets this kind of device in place
                            // instead of rebuilding it.
                            device = new SharpDX.Direct3D9.DeviceEx(d as SharpDX.Direct3D9.Direct3DEx, defaultAdapter, this.rbemt, this.rbepf, createFlags, presentParameters);
                        }
                        else
                        {
                            device = new SharpDX.Direct3D9.Device(d, defaultAdapter, this.rbemt, this.rbepf, createFlags, presentParameters);
                        }
                    }
                    else
                    {
                        device = new SharpDX.Direct3D9.Device(d, defaultAdapter, this.rbemt, this.rbepf, createFlags, presentParameters);
                    }
                }
                catch (Exception)
                {
                    // If the first attempt throws, the device is retried once without
                    // multisampling and with only hardware vertex processing. Anti-aliasing stays
                    // off for this device.
                    presentParameters.MultiSampleType = SharpDX.Direct3D9.MultisampleType.None;
                    this.rbeoy = false;
                    this.m_uiAntiAliasFactor = 0;
                    try
                    {
                        if (m_bIsWPFControl == true)
                        {
                            if (this.rbepi == true)
                            {
                                device = new SharpDX.Direct3D9.DeviceEx(d as SharpDX.Direct3D9.Direct3DEx, defaultAdapter, this.rbemt, this.rbepf, SharpDX.Direct3D9.CreateFlags.HardwareVertexProcessing, presentParameters);
                            }
                            else
                            {
                                device = new SharpDX.Direct3D9.Device(d, defaultAdapter, this.rbemt, this.rbepf, SharpDX.Direct3D9.CreateFlags.HardwareVertexProcessing, presentParameters);
                            }
                        }
                        else
                        {
                            device = new SharpDX.Direct3D9.Device(d, defaultAdapter, this.rbemt, this.rbepf, SharpDX.Direct3D9.CreateFlags.HardwareVertexProcessing, presentParameters);
                        }
                    }
                    catch (SharpDX.SharpDXException)
                    {
                        // Only a SharpDXException from the retry is turned into a logged failure
                        // here. Any other exception goes to the outer catch, which disposes the
                        // device and also returns false.
                        this.rbicu.Add(new tawbo(ElvaRo.WPF.Charting.EngineMessageType.RenderDeviceCreateFailed, tawgm.rbqwg(11523), DateTime.Now, null));
                        d.Dispose();
                        return false;
                    }
                }

                // The back buffer size chosen by Direct3D is read from the device viewport,
                // because the width and height were passed as 0.
                presentParameters.BackBufferWidth = device.Viewport.Width;
                presentParameters.BackBufferHeight = device.Viewport.Height;

                // Warn about misbehaving graphic card.
                if (this.rbemo is System.Windows.Forms.UserControl)
                {
                    // This check applies only when the parent is a WinForms UserControl. It warns
                    // when the surface size differs from the control's client size.
                    if (presentParameters.BackBufferWidth != this.rbemo.ClientSize.Width || presentParameters.BackBufferHeight != this.rbemo.ClientSize.Height)
                    {
                        this.rbidh(ElvaRo.WPF.Charting.MessageSeverity.Warning, ElvaRo.WPF.Charting.EngineMessageType.RenderDeviceSurfaceHasWrongSize, tawgm.rbqwg(11560), tawgm.rbqwg(11461), this, this, DateTime.Now);
                    }
                }

                this.m_iBackBufferW = presentParameters.BackBufferWidth;
                this.m_iBackBufferH = presentParameters.BackBufferHeight;

                // The previous device and Direct3D object are disposed before the new ones are
                // stored, so the engine never keeps two devices alive.
                if (this.rbeph != null)
                {
                    this.rbeph.Dispose();
                }
                if (this.rbeow != null)
                {
                    this.rbeow.Dispose();
                }
                this.rbest();
                this.rbeph = device;
                this.rbeov = presentParameters;
                this.rbeow = d;
                // Recomputed from the final factor, so a retry without anti-aliasing reports it as
                // off.
                this.rbeoy = (this.m_uiAntiAliasFactor != 0);
                // When tavst.rbelx now returns less than the value captured before creation, rbeny
                // is cleared and tavst.rbelw is called.
                if (tavst.rbelx() < num)
                {
                    this.rbeny = false;
                    tavst.rbelw(tavst.enxuz.rbelz);
                }
                this.rbeph.SetRenderState(SharpDX.Direct3D9.RenderState.FillMode, SharpDX.Direct3D9.FillMode.Solid);
                this.rbeph.SetRenderState(SharpDX.Direct3D9.RenderState.CullMode, SharpDX.Direct3D9.Cull.Counterclockwise);
                this.rbesz();
                this.rbetb();
                // A one-pixel test draw checks the feature behind rbems. If the draw raises a
                // SharpDXException, the flag is cleared, and any other exception leaves the flag
                // as it is.
                if (this.rbems)
                {
                    this.rbrar(true);
                    this.rbhak(ColorRD.Black, 1f, 0);
                    try
                    {
                        this.rbhmw(new RectangleRD(0f, 0f, 1f, 1f), ElvaRo.RenderingDefinitions.ColorRD.Black);
                    }
                    catch (SharpDX.SharpDXException)
                    {
                        this.rbems = false;
                    }
                    catch (Exception)
                    {
                    }
                    this.rbrat(true, false);
                }
                // Success is recorded before the WPF setup. An exception after this point still
                // runs the outer catch, but flag8 stays true.
                flag8 = true;

                if (m_bIsWPFControl == true)
                {
                    this.rbqxd(EventArgs.Empty);
                    this.rbqxg(EventArgs.Empty);
                    // The old back buffer is detached from rbicw before the render target is
                    // chosen, so it does not keep showing a surface from the replaced device.
                    if (this.rbicw != null)
                    {
                        this.rbicw.Lock();
                        this.rbicw.SetBackBuffer(D3DResourceType.IDirect3DSurface9, IntPtr.Zero);
                        this.rbicw.Unlock();
                    }

                    // The back buffer size is reset to the control's actual size times the DPI
                    // factor. rbqxp compares this stored size with the present parameters to
                    // decide when to reset.
                    this.m_iBackBufferW = (int)(this.rbemp.ActualWidth * this.m_sizeDpiFactor.Width);
                    this.m_iBackBufferH = (int)(this.rbemp.ActualHeight * this.m_sizeDpiFactor.Height);

                    // One of three render targets is chosen: the auxiliary surface pair from
                    // rbesn, the save surface pair from rbesp, or, by default, the target obtained
                    // by rbrbv and passed to rbhoj.rbhzt.
                    if (this.m_bUseAuxSurface == true)
                    {
                        this.rbesn();
                        this.rbeph.SetRenderTarget(0, this.rbepb);
                        this.rbeph.DepthStencilSurface = this.rbepc;
                    }
                    else if (this.m_bUseSaveSurface == true)
                    {
                        this.rbesp();
                        this.rbeph.SetRenderTarget(0, this.rbepd);
                        this.rbeph.DepthStencilSurface = this.rbepe;
                    }
                    else
                    {
                        if (this.rbeqa != null)
                        {
                            this.rbeqa.Dispose();
                        }
                        int renderTargetOfGraphicsEngine = this.rbrbv();

                        this.rbeph.SetRenderTarget(0, this.rbeqa);
                        this.rbhoj.rbhzt(renderTargetOfGraphicsEngine);
                    }

                    // The Image is created only once and kept. rbqxr shows the copied bitmap in it
                    // during remote sessions.
                    if (rbemq == null)
                    {
                        rbemq = new System.Windows.Controls.Image();
                        rbemq.MinWidth = 10;
                        rbemq.MinHeight = 10;
                        rbemq.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                        rbemq.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                    }
                }
            }
            catch (Exception)
            {
                if (d != null)
                {
                    d.Dispose();
                }
                if (device != null)
                {
                    device.Dispose();
                }

                this.rbesw();
            }
            finally
            {
                lock (this.rbepn)
                {
                    rbepm = false;
                }
            }
            return flag8;
        }

        /// <summary>
        /// Prepare rendering. This must be called once before the rendering of each frame.
        /// It resets the device when the size has changed and locks the surface.
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public override void rbqxp(int width, int height)
        {
            // A missing device is rebuilt through rbesx before anything else, so the steps below
            // can use rbeph.
            if (this.rbeph == null)
            {
                this.rbesx(false);
            }

            // When rbifo is false, this returns without locking rbicw. rbqxr then takes the lock
            // itself.
            if (!this.rbifo)
            {
                return;
            }
            // The device is rebuilt or reset when rbepg is set, when the stored present parameters
            // differ from the tracked back buffer size, or when the front buffer availability has
            // changed. The new size is then taken from width and height.
            if (this.rbepg || this.rbeov.BackBufferWidth != this.m_iBackBufferW || this.rbeov.BackBufferHeight != this.m_iBackBufferH || this.m_bFrontBufferAvailableChanged)
            {
                this.m_iBackBufferW = width;
                this.m_iBackBufferH = height;
                this.rbeov.BackBufferWidth = this.m_iBackBufferW;
                this.rbeov.BackBufferHeight = this.m_iBackBufferH;
                this.rbetc(true);
                this.rbqxf(EventArgs.Empty);
                // An extended device is reset in place with the new present parameters. Otherwise
                // the device is torn down and created again.
                if (this.rbepi)
                {
                    this.rbeph.Reset(new PresentParameters[] { this.rbeov });
                }
                else
                {
                    this.rbesw();
                    this.rbesx(false);
                }

                this.rbqxg(EventArgs.Empty);
                // The same three-way render-target choice as in rbeqv, but each chosen surface is
                // also handed to rbicw as its new back buffer.
                if (this.m_bUseAuxSurface == true)
                {
                    rbesn();
                    this.rbeph.SetRenderTarget(0, this.rbepb);
                    this.rbeph.DepthStencilSurface = this.rbepc;
                    this.rbicw.Lock();
                    this.rbicw.SetBackBuffer(D3DResourceType.IDirect3DSurface9, this.rbepb.NativePointer);
                    this.rbicw.Unlock();
                }
                else if (this.m_bUseSaveSurface == true)
                {
                    rbesp();
                    this.rbeph.SetRenderTarget(0, this.rbepd);
                    this.rbeph.DepthStencilSurface = this.rbepe;
                    this.rbicw.Lock();
                    this.rbicw.SetBackBuffer(D3DResourceType.IDirect3DSurface9, this.rbepd.NativePointer);
                    this.rbicw.Unlock();
                }
                else
                {
                    if (this.rbeqa != null && !this.rbeqa.IsDisposed)
                    {
                        this.rbeqa.Dispose();
                    }

                    this.rbeqa = this.rbeph.GetRenderTarget(0);

                    this.rbicw.Lock();
                    this.rbicw.SetBackBuffer(D3DResourceType.IDirect3DSurface9, rbeqa.NativePointer);
                    this.rbicw.Unlock();
                }

                this.rbepg = false;

                // Succeeded. 
                if (m_bFrontBufferAvailableChanged == true && m_bFrontBufferAvailable == true)
                {
                    m_bFrontBufferAvailableChanged = false;
                }
            }

            // rbeqe covers the full back buffer. rbqxq adds it as the dirty rectangle.
            rbeqe = new Int32Rect(0, 0, this.m_iBackBufferW, this.m_iBackBufferH);
            // rbicw is left locked on purpose, and rbqxr unlocks it.
            this.rbicw.Lock();
        }
        /// <summary>
        /// Points rbicw at rbeqa and marks rbeqe dirty, or detaches the back buffer when rbeqa is
        /// missing or disposed. It takes and releases its own lock, then calls the base
        /// implementation.
        /// </summary>
        protected override void rbqxq()
        {
            if (rbicw != null)
            {
                this.rbicw.Lock();

                if (rbeqa != null && !rbeqa.IsDisposed)
                {
                    this.rbicw.SetBackBuffer(D3DResourceType.IDirect3DSurface9, rbeqa.NativePointer);
                    this.rbicw.AddDirtyRect(this.rbeqe);
                }
                else
                {
                    this.rbicw.SetBackBuffer(D3DResourceType.IDirect3DSurface9, IntPtr.Zero);
                }

                this.rbicw.Unlock();
            }

            base.rbqxq();

        }

        /// <summary>
        /// Finish the rendering.
        /// </summary>
        /// <param name="result1"></param>
        /// <param name="result2"></param>
        /// <param name="result3"></param>
        public override double rbqxr(out double result1, out double result2, out double result3)
        {
            // Every path returns 0.0 and sets all three outputs to 0.
            result1 = 0d;
            result2 = 0d;
            result3 = 0d;
            if (this.rbifo == false || this.rbeph == null)
            {
                // rbqxp locks rbicw only when rbifo is true, so the lock is taken here only in the
                // case where rbqxp returned early.
                if (this.rbifo == false)
                {
                    this.rbicw.Lock();
                }
                this.rbicw.SetBackBuffer(D3DResourceType.IDirect3DSurface9, IntPtr.Zero);
                this.rbicw.Unlock();
                return 0.0;
            }

            // Check whether we're working on the RDP session and whether we need to render onto bitmap for the remote rendering.
            bool isRemoteDesktopSession = (this.m_iVendorId == this.m_iRemoteDeskTopVendorId) || (System.Windows.Forms.SystemInformation.TerminalServerSession == true);

            if (this.m_bUseAuxSurface == true)
            {
                // A missing or released surface detaches the back buffer and releases the lock
                // that rbqxp left.
                if (this.rbepb == null || this.rbepb.NativePointer == IntPtr.Zero)
                {
                    this.rbicw.SetBackBuffer(D3DResourceType.IDirect3DSurface9, IntPtr.Zero);
                    this.rbicw.Unlock();
                    return 0.0;
                }
            }
            else if (this.m_bUseSaveSurface == true)
            {
                if (this.rbepd == null || this.rbepd.NativePointer == IntPtr.Zero)
                {
                    this.rbicw.SetBackBuffer(D3DResourceType.IDirect3DSurface9, IntPtr.Zero);
                    this.rbicw.Unlock();
                    return 0.0;
                }
            }
            else if (this.rbeqa == null || this.rbeqa.NativePointer == IntPtr.Zero
                || this.rbicw.Width < 1 || this.rbicw.Height < 1
                || this.rbicw.Width != m_iBackBufferW || this.rbicw.Height != m_iBackBufferH
                || isRemoteDesktopSession)
            {
                // rbeqa is requested through rbrbv only when it is null. Otherwise rbhoj.rbhzt
                // receives -1.
                int currentLowLevelRenderTarget = -1;
                if (this.rbeqa == null)
                {
                    currentLowLevelRenderTarget = this.rbrbv();
                }
                this.rbicw.SetBackBuffer(D3DResourceType.IDirect3DSurface9, this.rbeqa.NativePointer);

                this.rbhoj.rbhzt(currentLowLevelRenderTarget);
            }


            // The dirty rectangle covers the full pixel size of rbicw, not the rbeqe rectangle
            // that rbqxq uses.
            Int32Rect dirtyRect = new Int32Rect(0, 0, this.rbicw.PixelWidth, this.rbicw.PixelHeight);
            this.rbicw.AddDirtyRect(dirtyRect);

            this.rbicw.Unlock();

            if (isRemoteDesktopSession)
            {
                // In RDP session the rendered surface is copied into an image.
                BitmapSource wb = this.rbicw.rbhyz();
                if (wb != null)
                {
                    this.rbemq.Source = wb;
                }
                if (this.rbemp.Content is System.Windows.Controls.Canvas)
                {
                    (this.rbemp.Content as System.Windows.Controls.Canvas).Children.Clear();
                }
                this.rbemq.Stretch = System.Windows.Media.Stretch.Fill;
                this.rbemp.Content = this.rbemq;
            }

            return 0.0;
        }

        /// <summary>
        /// The depth-stencil surface is created only when it is missing or disposed, using the
        /// current back buffer size, D24S8 and no multisampling. It is then attached to the device.
        /// </summary>
        public override void rbqxs()
        {
            if (this.rbeph != null)
            {
                if (this.rbepc == null || this.rbepc.IsDisposed)
                {
                    this.rbepc = SharpDX.Direct3D9.Surface.CreateDepthStencil(this.rbeph, this.m_iBackBufferW, this.m_iBackBufferH, Format.D24S8, SharpDX.Direct3D9.MultisampleType.None, 0, false);
                }
                this.rbeph.DepthStencilSurface = this.rbepc;
            }
        }

        /// <summary>
        /// Detaches the depth-stencil surface but keeps rbepc for rbqxs to attach again.
        /// </summary>
        public override void rbqxt()
        {
            if (this.rbeph != null)
            {
                this.rbeph.DepthStencilSurface = null;
            }
        }


        #endregion

        /// <summary>
        /// Collects the fields set by rbeqv into a tavxh. Before a Direct3D object exists, the
        /// default value is returned.
        /// </summary>
        public override tavxh rbqxu()
        {
            tavxh result = default(tavxh);
            if (this.rbeow != null)
            {
                result.rbgyu = true;
                result.rbgzc = this.m_iVendorId;
                result.rbfiz = this.rbemn;
                result.rbgyv = this.rbeox;
                result.rbgyw = this.rbems;
                result.rbgyx = this.rbemz;
                // Reported true only when anti-aliasing is on and the second result of rbesy is
                // above zero.
                result.rbgyy = (this.rbeoy && this.rbeng > 0);
                result.rbgyz = this.rbeou;
                result.rbgza = (this.rbeqg == tavsu.xtxvx.rbevm);
                result.rbgzb = this.rbeqh;
                result.rbgzd = this.rbenz;
                result.rbgze = this.rbeoa;
                result.rbgzf = this.rbeob;
                result.rbgzg = DXFeatureLevel.DX_9_1;
                result.rbgzh = false;
                result.rbgzi = this.rbifo;
                try
                {
                    // Each adapter's description is appended after a fixed prefix string. If
                    // listing fails, another fixed string is appended.
                    for (int i = 0; i < this.rbeow.Adapters.Count; i++)
                    {
                        result.rbgzk += tawgm.rbqwg(9722) + this.rbeow.Adapters[i].Details.Description;
                    }
                }
                catch
                {
                    result.rbgzk += tawgm.rbqwg(9700);
                }
            }
            return result;
        }
        /// <summary>
        /// The device is returned untyped and is null until rbeqv or rbesx has created one.
        /// </summary>
        public override object rbqxv()
        {
            return this.rbeph;
        }

        /// <summary>
        /// Set the effect used by the render device.
        /// </summary>
        /// <param name="effect"></param>
        public override void rbqxw(object effect)
        {
            // A non-null value that is not a SharpDX Effect throws InvalidCastException. Setting
            // an effect always clears rbemm.
            this.rbeoc = (SharpDX.Direct3D9.Effect)effect;
            this.rbemm = false;
        }

        /// <summary>
        /// Get whether an effect is set and not disposed.
        /// </summary>
        /// <returns></returns>
        public virtual bool rbqxx()
        {
            // A disposed effect counts as not set, so this stays false until rbqxw stores a live
            // one.
            return this.rbeoc != null && !this.rbeoc.IsDisposed;
        }

        #endregion
    }
}

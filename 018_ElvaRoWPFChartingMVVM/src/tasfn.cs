/*
 * Drives a Direct3D 9 device through SharpDX for a WPF chart and shows its output through a WPF
 * D3DImage. angab starts a frame: it creates the device if missing, resets or rebuilds it when the
 * back-buffer size or front-buffer state changes, binds one of three surface setups as the
 * D3DImage back buffer, and leaves the image locked. angad ends the frame: it marks the image
 * dirty and unlocks it, or copies a bitmap into an Image control in remote sessions. angak
 * compiles shader effects from macro parameters and caches them. The five events are raised around
 * device resets.
 */
using ElvaRo.RenderingDefinitions;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using SharpDX.Direct3D9;

[Description("DirectX9 Rendering engine for LightningChart.")]
internal partial class tasfn : ElvaRo.RenderingEngine.RenderingEngineBase
{
    /// <summary>
    /// Each of the five events keeps its handlers in a private delegate field and updates it
    /// without a lock. The accessor builds a new combined delegate from a snapshot of the field.
    /// CompareExchange stores it only if the field still holds that snapshot; otherwise the loop
    /// retries with the newer value. This way concurrent add and remove calls cannot drop each
    /// other's handlers.
    /// </summary>
    public override event EventHandler vlqsx
    {
        add
        {
            EventHandler eventHandler = amtbo;
            EventHandler eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler value2 = (EventHandler)System.Delegate.Combine(eventHandler2, value);
                // CompareExchange returns whatever the field held before the call, so the loop
                // ends only when that value is the snapshot this pass combined from.
                eventHandler = System.Threading.Interlocked.CompareExchange(ref amtbo, value2, eventHandler2);
            }
            while ((object)eventHandler != eventHandler2);
        }
        remove
        {
            EventHandler eventHandler = amtbo;
            EventHandler eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                // Delegate.Remove yields null once the last handler is gone, and the raise methods
                // below check for that before invoking.
                EventHandler value2 = (EventHandler)System.Delegate.Remove(eventHandler2, value);
                eventHandler = System.Threading.Interlocked.CompareExchange(ref amtbo, value2, eventHandler2);
            }
            while ((object)eventHandler != eventHandler2);
        }
    }

    /// <summary>
    /// Uses the same compare-and-swap accessors as vlqsx, backed by amtbp.
    /// </summary>
    public override event EventHandler vlqsy
    {
        add
        {
            EventHandler eventHandler = amtbp;
            EventHandler eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler value2 = (EventHandler)System.Delegate.Combine(eventHandler2, value);
                eventHandler = System.Threading.Interlocked.CompareExchange(ref amtbp, value2, eventHandler2);
            }
            while ((object)eventHandler != eventHandler2);
        }
        remove
        {
            EventHandler eventHandler = amtbp;
            EventHandler eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler value2 = (EventHandler)System.Delegate.Remove(eventHandler2, value);
                eventHandler = System.Threading.Interlocked.CompareExchange(ref amtbp, value2, eventHandler2);
            }
            while ((object)eventHandler != eventHandler2);
        }
    }

    /// <summary>
    /// Uses the same compare-and-swap accessors, backed by amtbq.
    /// </summary>
    public override event EventHandler vlqsz
    {
        add
        {
            EventHandler eventHandler = amtbq;
            EventHandler eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler value2 = (EventHandler)System.Delegate.Combine(eventHandler2, value);
                eventHandler = System.Threading.Interlocked.CompareExchange(ref amtbq, value2, eventHandler2);
            }
            while ((object)eventHandler != eventHandler2);
        }
        remove
        {
            EventHandler eventHandler = amtbq;
            EventHandler eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler value2 = (EventHandler)System.Delegate.Remove(eventHandler2, value);
                eventHandler = System.Threading.Interlocked.CompareExchange(ref amtbq, value2, eventHandler2);
            }
            while ((object)eventHandler != eventHandler2);
        }
    }

    /// <summary>
    /// Uses the same compare-and-swap accessors, backed by amtbr; angab raises it just before the
    /// device is reset or recreated.
    /// </summary>
    public override event EventHandler vlqta
    {
        add
        {
            EventHandler eventHandler = amtbr;
            EventHandler eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler value2 = (EventHandler)System.Delegate.Combine(eventHandler2, value);
                eventHandler = System.Threading.Interlocked.CompareExchange(ref amtbr, value2, eventHandler2);
            }
            while ((object)eventHandler != eventHandler2);
        }
        remove
        {
            EventHandler eventHandler = amtbr;
            EventHandler eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler value2 = (EventHandler)System.Delegate.Remove(eventHandler2, value);
                eventHandler = System.Threading.Interlocked.CompareExchange(ref amtbr, value2, eventHandler2);
            }
            while ((object)eventHandler != eventHandler2);
        }
    }

    /// <summary>
    /// Uses the same compare-and-swap accessors, backed by amtbs; angab raises it right after the
    /// device reset or recreation.
    /// </summary>
    public override event EventHandler vlqtb
    {
        add
        {
            EventHandler eventHandler = amtbs;
            EventHandler eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler value2 = (EventHandler)System.Delegate.Combine(eventHandler2, value);
                eventHandler = System.Threading.Interlocked.CompareExchange(ref amtbs, value2, eventHandler2);
            }
            while ((object)eventHandler != eventHandler2);
        }
        remove
        {
            EventHandler eventHandler = amtbs;
            EventHandler eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler value2 = (EventHandler)System.Delegate.Remove(eventHandler2, value);
                eventHandler = System.Threading.Interlocked.CompareExchange(ref amtbs, value2, eventHandler2);
            }
            while ((object)eventHandler != eventHandler2);
        }
    }

    /// <summary>
    /// Each raise method invokes its event with this engine as sender and does nothing when no
    /// handler is attached.
    /// </summary>
    protected override void anfzo(EventArgs e)
    {
        if (amtbo != null)
        {
            amtbo(this, e);
        }
    }

    protected override void anfzp(EventArgs e)
    {
        if (amtbp != null)
        {
            amtbp(this, e);
        }
    }

    protected override void anfzq(EventArgs e)
    {
        if (amtbq != null)
        {
            amtbq(this, e);
        }
    }

    /// <summary>
    /// Called in angab before Reset or device recreation, so handlers can release resources that a
    /// reset cannot survive.
    /// </summary>
    protected override void anfzr(EventArgs e)
    {
        if (amtbr != null)
        {
            amtbr(this, e);
        }
    }

    /// <summary>
    /// Called in angab after the device has been reset or rebuilt, so handlers can recreate what
    /// they released on amtbr.
    /// </summary>
    protected override void anfzs(EventArgs e)
    {
        if (amtbs != null)
        {
            amtbs(this, e);
        }
    }

    private EventHandler amtbo;

    private EventHandler amtbp;

    private EventHandler amtbq;

    private EventHandler amtbr;

    private EventHandler amtbs;

    /// <summary>
    /// The chart control passed to the constructor.
    /// </summary>
    private ElvaRo.WPF.ChartingMVVM.LightningChart amtbt;

    [System.NonSerialized]
    private SharpDX.Matrix amtbu;

    [System.NonSerialized]
    private string amtbv;

    [System.NonSerialized]
    private System.Windows.Forms.UserControl amtbw;

    [System.NonSerialized]
    private System.Windows.Controls.ContentControl amtbx;

    /// <summary>
    /// Receives a bitmap copy of the rendered frame when angad detects a remote session, and then
    /// replaces amtbx's content.
    /// </summary>
    private System.Windows.Controls.Image amtby;

    [System.NonSerialized]
    private ElvaRo.RenderingEngine9.DirectXFontBuffers amtbz;

    internal bool amtca = true;

    /// <summary>
    /// Device type used when the device is created, defaulting to hardware rendering.
    /// </summary>
    [System.NonSerialized]
    private SharpDX.Direct3D9.DeviceType amtcb = SharpDX.Direct3D9.DeviceType.Hardware;

    internal bool amtcc;

    private bool amtcd = true;

    private bool amtce;

    private static bool amtcf = false;

    private SharpDX.Direct3D9.Sprite amtcg;

    private bool amtch;

    private SharpDX.Direct3D9.Sprite amtci;

    [System.NonSerialized]
    private System.Collections.Generic.List<tasot> amtcj = new System.Collections.Generic.List<tasot>();

    [System.NonSerialized]
    private tasos amtcm;

    private int amtco;

    [System.NonSerialized]
    private System.Collections.Generic.List<tasfh> amtck = new System.Collections.Generic.List<tasfh>();

    [System.NonSerialized]
    private System.Collections.Generic.List<tasfg> amtcl = new System.Collections.Generic.List<tasfg>();

    private System.Collections.Generic.List<SharpDX.Direct3D9.Light> amtcn = new System.Collections.Generic.List<SharpDX.Direct3D9.Light>();

    private SharpDX.Direct3D9.Effect amtcp;

    /// <summary>
    /// Parameters the basic effect amtcp was compiled with; angak compares requests against them to
    /// decide on recompiling.
    /// </summary>
    private int[] amtcq = null;

    private System.IO.Stream amtcr;

    private SharpDX.Direct3D9.Effect amtcs;

    private System.IO.Stream amtct;

    private SharpDX.Direct3D9.Effect amtcu;

    private System.IO.Stream amtcv;

    /// <summary>
    /// Parameters the Phong effect amtcu was compiled with, used like amtcq.
    /// </summary>
    private int[] amtcw = null;

    private SharpDX.Direct3D9.Effect amtcx;

    private System.IO.Stream amtcy;

    /// <summary>
    /// Largest count the intensity effect amtcx covers; angak reuses amtcx for any request up to
    /// this value.
    /// </summary>
    private int amtcz = 0;

    private SharpDX.Direct3D9.Effect amtda;

    private System.IO.Stream amtdb;

    /// <summary>
    /// Largest count the persistent intensity effect amtda covers.
    /// </summary>
    private int amtdc = 0;

    private SharpDX.Direct3D9.Effect amtdd;

    private System.IO.Stream amtde;

    /// <summary>
    /// Largest count the multi-color line effect amtdf's effect amtdd covers.
    /// </summary>
    private int amtdf = 0;

    internal bool amtdg = false;

    internal bool amtdh = false;

    internal int amtdi;

    internal int amtdj;

    /// <summary>
    /// The current effect that angal, angam, angan, angao and angap forward to; angai sets it.
    /// </summary>
    internal SharpDX.Direct3D9.Effect amtdk;

    private string amtdl;

    private string amtdm;

    private SharpDX.Direct3D9.VertexDeclaration amtdn;

    private SharpDX.Direct3D9.VertexDeclaration amtdo;

    private SharpDX.Direct3D9.VertexDeclaration amtdp;

    internal SharpDX.Direct3D9.VertexDeclaration amtdq;

    internal SharpDX.Direct3D9.VertexDeclaration amtdr;

    private SharpDX.Direct3D9.VertexDeclaration amtds;

    private SharpDX.Direct3D9.VertexDeclaration amtdt;

    private SharpDX.Direct3D9.VertexDeclaration amtdu;

    private SharpDX.Direct3D9.VertexDeclaration amtdv;

    private SharpDX.Direct3D9.VertexDeclaration amtdw;

    private SharpDX.Direct3D9.VertexDeclaration amtdx;

    private SharpDX.Direct3D9.VertexDeclaration amtdy;

    private SharpDX.Direct3D9.VertexDeclaration amtdz;

    private SharpDX.Direct3D9.VertexDeclaration amtea;

    private bool amteb;

    internal bool amteg = true;

    private bool amtec;

    private nint amten = System.IntPtr.Zero;

    internal bool amteo = true;

    private System.Windows.Interop.HwndSource amtfj;

    [System.NonSerialized]
    internal tasfn.kjrin amtfm;

    [System.NonSerialized]
    internal int amtfn;

    /// <summary>
    /// No lock flags are set, so a lock on a default-pool resource waits rather than failing.
    /// </summary>
    private const LockFlags amtfo = LockFlags.None;

    public const int amtfp = 1;

    [Description("Default source blend.")]
    public const int amtfq = 5;

    [Description("Default destination blend.")]
    public const int amtfr = 6;

    private int amtfs;

    private int amtft;

    /// <summary>
    /// amtfv is the reciprocal of amtfu: 1 / 0.75 ≈ 1.3333334.
    /// </summary>
    private static float amtfu = 0.75f;

    private static float amtfv = 1.3333334f;

    private object amter = new object();

    private object amtes = new object();

    private object amtet = new object();

    [System.NonSerialized]
    private object amtev = new object();

    [Description("Transparent Color A=0, R=255, G=255, B=255.")]
    private const int amtfw = 16777215;

    /// <summary>
    /// Registers a single adapter entry in the base class's blacklist before any device is created.
    /// </summary>
    public tasfn(ElvaRo.WPF.ChartingMVVM.LightningChart chart)
    {
        amtbt = chart;
        this.m_listBlacklistedAdapters = new List<ElvaRo.RenderingEngine.RenderingEngineBase.smchs>
      {
        new ElvaRo.RenderingEngine.RenderingEngineBase.smchs(5140, 140, tastd.anfys(32497))
      };
        this.amwqz = true;
    }

    public override int anfzt()
    {
        return 9;
    }

    /// <summary>
    /// True only while a device exists, is not disposed, and TestCooperativeLevel reports Success.
    /// A lost device, or one that still needs a reset, returns a failure code and makes this false.
    /// </summary>
    public override bool anfzu()
    {
        return this.amtep != null && !this.amtep.IsDisposed && this.amtep.TestCooperativeLevel() == SharpDX.Direct3D9.ResultCode.Success;
    }

    public override bool anfzv()
    {
        return this.amteq;
    }

    public override bool anfzw()
    {
        return this.amteg;
    }

    public override bool anfzx()
    {
        return this.m_bReusingAATextureAsRenderTargetSupported;
    }

    public override int amvnu()
    {
        return this.amtfn;
    }

    /// <summary>
    /// Returns -1 when no device exists, so callers can tell that case apart from a real sampler
    /// state value.
    /// </summary>
    public override int anfzy(int sampler, ElvaRo.RenderingDefinitions.SamplerState state)
    {
        return (amtep != null) ? (int)amtep.GetSamplerState(sampler, state) : -1;
    }

    /// <summary>
    /// Meshes are disposed directly and tasfj objects go to tasog.amwon. Any other type is only
    /// dropped. In every case the caller's reference is set to null.
    /// </summary>
    public override void amweq(ref object obj)
    {
        SharpDX.Direct3D9.Mesh mesh = obj as SharpDX.Direct3D9.Mesh;
        if (mesh != null)
        {
            mesh.Dispose();
        }
        else if (obj is tasfj)
        {
            tasog.amwon(ref obj);
        }
        obj = null;
    }

    /// <summary>
    /// Resets the per-run error list and frame counter before the device is built. SharpDX
    /// configuration is static and process-wide, so this turns on release-on-finalize and turns off
    /// object tracking for every SharpDX object in the process. The value from amtfy becomes this
    /// method's success result.
    /// </summary>
    public override bool amwbd(object owner, tasjn settings)
    {
        base.amwbd(owner, settings);
        amwrc = new List<Exception>();
        m_uiFrameCount = 0U;
        m_fontsQuality = settings.amvki;
        bool trackObjects = false;
        SharpDX.Configuration.EnableReleaseOnFinalizer = true;
        SharpDX.Configuration.EnableObjectTracking = trackObjects;
        SharpDX.Configuration.EnableTrackingReleaseOnFinalizer = trackObjects;
        return amtfy(owner, settings, false);
    }

    /// <summary>
    /// Disposes amtcm and empties the font buffer cache so that data built earlier is not reused.
    /// amtbz itself is kept, so only its contents are discarded.
    /// </summary>
    private void amtfx()
    {
        if (amtcm != null)
        {
            amtcm.Dispose();
            amtcm = null;
        }
        if (amtbz != null)
        {
            amtbz.amszg();
            amtbz.amszh.Clear();
        }
    }

    /// <summary>
    /// Discards cached font data after the base class has applied the new scale factors.
    /// </summary>
    public override void anfzz(float scaleX, float scaleY, bool update)
    {
        base.anfzz(scaleX, scaleY, update);
        this.amtfx();
    }

    /// <summary>
    /// SetRenderState takes a 32-bit integer, so the float's bits are reinterpreted rather than
    /// converted. For example, 1.0f is passed as 0x3F800000, not 1. The cast to RenderState relies
    /// on tashs values matching Direct3D's numbering.
    /// </summary>
    public override unsafe void amwcq(tashs state, float value)
    {
        this.amtep.SetRenderState((SharpDX.Direct3D9.RenderState)state, *(int*)(&value));
    }

    public override void amwcq(tashs state, bool value)
    {
        this.amtep.SetRenderState((SharpDX.Direct3D9.RenderState)state, value);
    }

    public override void amwcq(tashs state, int value)
    {
        this.amtep.SetRenderState((SharpDX.Direct3D9.RenderState)state, value);
    }

    public override void amwcq<T>(tashs state, T value)
    {
        this.amtep.SetRenderState<T>((SharpDX.Direct3D9.RenderState)state, value);
    }

    /// <summary>
    /// These sampler setters do nothing while there is no device.
    /// </summary>
    public override void angaa(int sampler, ElvaRo.RenderingDefinitions.SamplerState type, ElvaRo.RenderingDefinitions.TextureFilter filter)
    {
        if (amtep != null)
        {
            amtep.SetSamplerState(sampler, type, filter);
        }
    }

    public override void angaa(int sampler, ElvaRo.RenderingDefinitions.SamplerState type, tashw filter)
    {
        if (amtep != null)
        {
            amtep.SetSamplerState(sampler, type, filter);
        }
    }

    /// <summary>
    /// The integer is cast straight to TextureAddress, so it must use Direct3D's numbering.
    /// </summary>
    public override void angaa(int sampler, ElvaRo.RenderingDefinitions.SamplerState type, int address)
    {
        if (amtep != null)
        {
            amtep.SetSamplerState(sampler, type, (SharpDX.Direct3D9.TextureAddress)address);
        }
    }

    /// <summary>
    /// Creates the device on demand. Returns early while amwtu is false. Otherwise, the rebuild
    /// runs when amteo forces it (it starts true, so the first frame always rebuilds), when the
    /// presentation parameters no longer match the stored back-buffer size, or when front-buffer
    /// availability has changed. That check compares with the stored size, not with width and
    /// height.
    /// </summary>
    public override void angab(int width, int height)
    {
        if (this.amtep == null)
        {
            this.amthw(false);
        }
        if (!this.amwtu)
        {
            return;
        }
        if (this.amteo || this.amted.BackBufferWidth != (int)this.m_iBackBufferW || this.amted.BackBufferHeight != (int)this.m_iBackBufferH || this.m_bFrontBufferAvailableChanged)
        {
            this.m_iBackBufferW = width;
            this.m_iBackBufferH = height;
            this.amted.BackBufferWidth = (int)this.m_iBackBufferW;
            this.amted.BackBufferHeight = (int)this.m_iBackBufferH;
            // The order matters: the new size goes into the presentation parameters, amtbr
            // handlers run, the device is reset (or destroyed and recreated when amteq is false),
            // then amtbs handlers run on the new state.
            this.amtib(true);
            this.anfzr(System.EventArgs.Empty);
            if (this.amteq)
            {
                this.amtep.Reset(new SharpDX.Direct3D9.PresentParameters[]
                {
          this.amted
                });
            }
            else
            {
                this.amthv();
                this.amthw(false);
            }
            this.anfzs(System.EventArgs.Empty);
            // Three setups exist. The auxiliary surface amtej with depth amtek, or the save
            // surface amtel with depth amtem, is bound as render target and depth buffer.
            // Otherwise the device's own render target is used. Each is handed to the D3DImage
            // inside a Lock/Unlock pair, which SetBackBuffer requires.
            if (this.m_bUseAuxSurface)
            {
                this.amthm();
                this.amtep.SetRenderTarget(0, this.amtej);
                this.amtep.DepthStencilSurface = this.amtek;
                this.m_d3dImageWPF.Lock();
                this.m_d3dImageWPF.SetBackBuffer(System.Windows.Interop.D3DResourceType.IDirect3DSurface9, this.amtej.NativePointer);
                this.m_d3dImageWPF.Unlock();
            }
            else
            {
                if (this.m_bUseSaveSurface)
                {
                    this.amtho();
                    this.amtep.SetRenderTarget(0, this.amtel);
                    this.amtep.DepthStencilSurface = this.amtem;
                    this.m_d3dImageWPF.Lock();
                    this.m_d3dImageWPF.SetBackBuffer(System.Windows.Interop.D3DResourceType.IDirect3DSurface9, this.amtel.NativePointer);
                    this.m_d3dImageWPF.Unlock();
                }
                else
                {
                    // GetRenderTarget returns a new wrapper holding its own reference, so the
                    // previous wrapper is disposed before it is replaced.
                    if (this.amtfi != null && !this.amtfi.IsDisposed)
                    {
                        this.amtfi.Dispose();
                    }
                    this.amtfi = this.amtep.GetRenderTarget(0);
                    this.m_d3dImageWPF.Lock();
                    this.m_d3dImageWPF.SetBackBuffer(System.Windows.Interop.D3DResourceType.IDirect3DSurface9, this.amtfi.NativePointer);
                    this.m_d3dImageWPF.Unlock();
                }
            }
            this.amteo = false;
            // The changed flag clears only once the front buffer is available again. A change seen
            // while it is unavailable keeps forcing the rebuild on later frames.
            if (this.m_bFrontBufferAvailableChanged && this.m_bFrontBufferAvailable)
            {
                this.m_bFrontBufferAvailableChanged = false;
            }
        }
        // Records the full back-buffer rectangle that angac later marks dirty.
        this.amtfk = new System.Windows.Int32Rect(0, 0, (int)this.m_iBackBufferW, (int)this.m_iBackBufferH);
        // The image stays locked while the frame is drawn; angad, or a later Unlock, releases it.
        this.m_d3dImageWPF.Lock();
    }

    /// <summary>
    /// Reattaches the device render target and marks amtfk dirty when amtfi is alive. Otherwise it
    /// detaches the back buffer with a null pointer so the image shows nothing. This runs before
    /// the base handling.
    /// </summary>
    protected override void angac()
    {
        if (this.m_d3dImageWPF != null)
        {
            this.m_d3dImageWPF.Lock();
            if (this.amtfi != null && !this.amtfi.IsDisposed)
            {
                this.m_d3dImageWPF.SetBackBuffer(System.Windows.Interop.D3DResourceType.IDirect3DSurface9, this.amtfi.NativePointer);
                this.m_d3dImageWPF.AddDirtyRect(this.amtfk);
            }
            else
            {
                this.m_d3dImageWPF.SetBackBuffer(System.Windows.Interop.D3DResourceType.IDirect3DSurface9, System.IntPtr.Zero);
            }
            this.m_d3dImageWPF.Unlock();
        }
        base.angac();
    }

    /// <summary>
    /// Without a ready device, the back buffer is detached and the lock taken in angab is released.
    /// </summary>
    public override void angad()
    {
        if (!this.amwtu || this.amtep == null)
        {
            this.m_d3dImageWPF.SetBackBuffer(System.Windows.Interop.D3DResourceType.IDirect3DSurface9, System.IntPtr.Zero);
            this.m_d3dImageWPF.Unlock();
            return;
        }
        // A remote session is detected either by the adapter vendor matching the stored
        // remote-desktop vendor id or by the system reporting a terminal server session.
        bool flag = this.m_iVendorId == this.m_iRemoteDeskTopVendorId || System.Windows.Forms.SystemInformation.TerminalServerSession;
        if (this.m_bUseAuxSurface)
        {
            if (this.amtej == null || this.amtej.NativePointer == System.IntPtr.Zero)
            {
                this.m_d3dImageWPF.SetBackBuffer(System.Windows.Interop.D3DResourceType.IDirect3DSurface9, System.IntPtr.Zero);
                this.m_d3dImageWPF.Unlock();
                return;
            }
        }
        else if (this.m_bUseSaveSurface)
        {
            if (this.amtel == null || this.amtel.NativePointer == System.IntPtr.Zero)
            {
                this.m_d3dImageWPF.SetBackBuffer(System.Windows.Interop.D3DResourceType.IDirect3DSurface9, System.IntPtr.Zero);
                this.m_d3dImageWPF.Unlock();
                return;
            }
        }
        else if (((this.amtfi == null || this.amtfi.NativePointer == System.IntPtr.Zero || this.m_d3dImageWPF.Width < 1.0 || this.m_d3dImageWPF.Height < 1.0 || this.m_d3dImageWPF.Width != this.m_iBackBufferW || this.m_d3dImageWPF.Height != this.m_iBackBufferH) || flag))
        {
            int num = -1;
            if (this.amtfi == null)
            {
                num = this.angei();
            }
            this.m_d3dImageWPF.SetBackBuffer(System.Windows.Interop.D3DResourceType.IDirect3DSurface9, this.amtfi.NativePointer);
            this.amwre.amwoc(num);
        }
        // The whole image is marked dirty, so WPF copies the full surface every frame rather than
        // only the changed areas.
        System.Windows.Int32Rect rect = new System.Windows.Int32Rect(0, 0, this.m_d3dImageWPF.PixelWidth, this.m_d3dImageWPF.PixelHeight);
        this.m_d3dImageWPF.AddDirtyRect(rect);
        this.m_d3dImageWPF.Unlock();
        // In remote sessions, D3DImage content may not be presented. A bitmap snapshot is shown in
        // a stretched Image instead, and any Canvas content loses its children first.
        if (flag)
        {
            System.Windows.Media.Imaging.BitmapSource source = this.m_d3dImageWPF.amwnj();
            if (source != null)
            {
                this.amtby.Source = source;
            }
            if (this.amtbx.Content is System.Windows.Controls.Canvas)
            {
                (this.amtbx.Content as System.Windows.Controls.Canvas).Children.Clear();
            }
            this.amtby.Stretch = System.Windows.Media.Stretch.Fill;
            this.amtbx.Content = this.amtby;
        }
    }

    /// <summary>
    /// The D24S8 depth-stencil surface is created at the current back-buffer size only when missing
    /// or disposed; otherwise the existing one is reused and bound.
    /// </summary>
    public override void angae()
    {
        if (this.amtep != null)
        {
            if (this.amtek == null || this.amtek.IsDisposed)
            {
                this.amtek = SharpDX.Direct3D9.Surface.CreateDepthStencil(this.amtep, (int)this.m_iBackBufferW, (int)this.m_iBackBufferH, SharpDX.Direct3D9.Format.D24S8, SharpDX.Direct3D9.MultisampleType.None, 0, false);
            }
            this.amtep.DepthStencilSurface = this.amtek;
        }
    }

    /// <summary>
    /// Unbinds the depth buffer so later draws run without depth or stencil testing.
    /// </summary>
    public override void angaf()
    {
        if (this.amtep != null)
        {
            this.amtep.DepthStencilSurface = null;
        }
    }

    /// <summary>
    /// Without a Direct3D object, the default struct is returned, with amvnn still false. The flag
    /// at amvnr needs both amteg and a positive amtco.
    /// </summary>
    public override taska angag()
    {
        taska result = default(taska);
        if (this.amtee != null)
        {
            result.amvnn = true;
            result.amvnv = this.m_iVendorId;
            result.amtxx = amtbv;
            result.amvno = this.amtef;
            result.amvnp = this.amtca;
            result.amvnq = this.amtch;
            result.amvnr = (this.amteg && this.amtco > 0);
            result.amvns = this.amtec;
            result.amvnt = (this.amtfm == tasfn.kjrin.amtkj);
            result.amvnu = this.amtfn;
            result.amvnw = this.amtdh;
            result.amvnx = this.amtdi;
            result.amvny = this.amtdj;
            result.amvnz = ElvaRo.RenderingDefinitions.DXFeatureLevel.DX_9_1;
            result.amvoa = false;
            result.amvob = this.amwtu;
            try
            {
                // Adapter descriptions are appended one after another, each preceded by the same
                // separator string. If enumeration throws, a fixed marker is appended instead and
                // the info is still returned.
                for (int i = 0; i < this.amtee.Adapters.Count; i++)
                {
                    result.amvod = result.amvod + tastd.anfys(29894) + this.amtee.Adapters[i].Details.Description;
                }
            }
            catch
            {
                result.amvod += tastd.anfys(29944);
            }
        }
        return result;
    }

    public override object angah()
    {
        return amtep;
    }

    /// <summary>
    /// The cast throws if the object is not a Direct3D 9 Effect.
    /// </summary>
    public override void angai(object effect)
    {
        this.amtdk = (SharpDX.Direct3D9.Effect)effect;
    }

    public virtual bool angaj()
    {
        return this.amtdk != null && !this.amtdk.IsDisposed;
    }

    /// <summary>
    /// Returns null unless amtec is set. The flag branches are tested in a fixed order and the
    /// first match wins, so if several flags are combined, only the earliest branch is served. Each
    /// branch sets the cached effect's Tag on every call.
    /// </summary>
    public override object angak(ElvaRo.RenderingDefinitions.EffectFlags flags, params int[] parameters)
    {
        SharpDX.Direct3D9.Macro[] defines = null;
        if (!amtec)
        {
            return null;
        }
        if ((flags & ElvaRo.RenderingDefinitions.EffectFlags.BasicEffect) == ElvaRo.RenderingDefinitions.EffectFlags.BasicEffect)
        {
            bool recreate = false;
            // The basic effect is recompiled when it is missing, disposed, or was built with
            // different parameters than this call, as judged by amtii.
            if (amtcp == null)
            {
                recreate = true;
            }
            else if (amtcp != null && amtcp.IsDisposed)
            {
                recreate = true;
            }
            else if (!this.amtii(amtcq, parameters))
            {
                this.amtcp.Dispose();
                this.amtcp = null;
                recreate = true;
            }
            if (recreate)
            {
                defines = amtij(parameters);
                // When the request equals the default array amtfb, amtih is told to use its
                // default. The cache then records amtfb, so later default requests match without
                // recompiling.
                bool defaultVal = this.amtii(this.amtfb, parameters);
                if (amtcp != null)
                {
                    amtcp.Dispose();
                }
                amtcp = amtih(tastd.anfys(29746), out amtdl, defines, out amtcr, defaultVal, tastd.anfys(29782));
                amtcq = parameters;
                if (defaultVal)
                {
                    amtcq = this.amtfb;
                }
            }
            if (amtcp != null)
            {
                amtcp.Tag = tastd.anfys(29817);
            }
            return amtcp;
        }
        // The Phong effect follows the same rules as the basic effect, with amtfc as its default
        // parameter array.
        if ((flags & ElvaRo.RenderingDefinitions.EffectFlags.BasicEffectPhong) == ElvaRo.RenderingDefinitions.EffectFlags.BasicEffectPhong)
        {
            bool recreate = false;
            if (amtcu == null)
            {
                recreate = true;
            }
            else if (amtcu != null && amtcu.IsDisposed)
            {
                recreate = true;
            }
            else if (!amtii(amtcw, parameters))
            {
                amtcu.Dispose();
                amtcu = null;
                recreate = true;
            }
            if (recreate)
            {
                defines = amtij(parameters);
                bool defaultVal = amtii(amtfc, parameters);
                if (amtcu != null)
                {
                    amtcu.Dispose();
                }
                amtcu = amtih(tastd.anfys(29800), out amtdl, defines, out amtcv, defaultVal, tastd.anfys(30089));
                amtcw = parameters;
                if (defaultVal)
                {
                    amtcw = amtfc;
                }
            }
            if (amtcu != null)
            {
                amtcu.Tag = tastd.anfys(30169);
            }
            return amtcu;
        }
        // The blur effect takes no parameters; it compiles once with no macros and is reused until
        // disposed.
        if ((flags & ElvaRo.RenderingDefinitions.EffectFlags.BlurEffect) == ElvaRo.RenderingDefinitions.EffectFlags.BlurEffect)
        {
            bool recreate = false;
            if (amtcs == null)
            {
                recreate = true;
            }
            else if (amtcs != null && amtcs.IsDisposed)
            {
                recreate = true;
            }
            if (recreate)
            {
                if (amtcs != null)
                {
                    amtcs.Dispose();
                }
                amtcs = amtih(tastd.anfys(30197), out amtdl, defines, out amtct, true, tastd.anfys(30184));
            }
            if (amtcs != null)
            {
                amtcs.Tag = tastd.anfys(30002);
            }
            return amtcs;
        }
        if ((flags & ElvaRo.RenderingDefinitions.EffectFlags.IntensityEffect2D) == ElvaRo.RenderingDefinitions.EffectFlags.IntensityEffect2D)
        {
            // parameters must hold at least one value, because element 0 is read without a length
            // check. The cached effect is reused whenever it covers at least this count. For
            // example, with 20 compiled, a request for 8 reuses it and a request for 30
            // recompiles.
            int num = parameters[0];
            bool recreate = false;
            if (amtcx == null)
            {
                recreate = true;
            }
            else if (amtcx != null && amtcx.IsDisposed)
            {
                recreate = true;
            }
            else if (amtcz < num)
            {
                amtcx.Dispose();
                amtcx = null;
                recreate = true;
            }
            if (recreate)
            {
                defines = new SharpDX.Direct3D9.Macro[2];
                defines[0].Name = tastd.anfys(29984);
                defines[0].Definition = num.ToString();
                defines[1].Name = tastd.anfys(30044);
                SharpDX.Direct3D9.Macro[] array = defines;
                int num2 = 1;
                // The second macro's value is the fixed prefix followed by 14 plus the count; a
                // count of 8 gives the prefix followed by 22.
                array[num2].Definition = tastd.anfys(30066) + (14 + num).ToString();
                // If the request fits within amtfd (20), amtih is told to use its default and the
                // cache records 20. Any later request up to 20 then reuses the effect, even when
                // it was first asked for 8.
                bool defaultVal = amtfd >= num;
                if (amtcx != null)
                {
                    amtcx.Dispose();
                }
                amtcx = amtih(tastd.anfys(30076), out amtdl, defines, out amtcy, defaultVal, tastd.anfys(29342));
                amtcz = num;
                if (defaultVal)
                {
                    amtcz = amtfd;
                }
            }
            if (amtcx != null)
            {
                amtcx.Tag = tastd.anfys(29359);
            }
            return amtcx;
        }
        // Follows the same caching rule as the intensity effect, with 7 added to the count and
        // amtfe as the default limit.
        if ((flags & ElvaRo.RenderingDefinitions.EffectFlags.PersistentIntensityEffect) == ElvaRo.RenderingDefinitions.EffectFlags.PersistentIntensityEffect)
        {
            int num = parameters[0];
            bool recreate = false;
            if (amtda == null)
            {
                recreate = true;
            }
            else if (amtda != null && amtda.IsDisposed)
            {
                recreate = true;
            }
            else if (amtdc < num)
            {
                amtda.Dispose();
                amtda = null;
                recreate = true;
            }
            if (recreate)
            {
                defines = new SharpDX.Direct3D9.Macro[2];
                defines[0].Name = tastd.anfys(29984);
                defines[0].Definition = num.ToString();
                defines[1].Name = tastd.anfys(30044);
                SharpDX.Direct3D9.Macro[] array = defines;
                int num2 = 1;
                array[num2].Definition = tastd.anfys(30066) + (7 + num).ToString();
                bool defaultVal = amtfe >= num;
                if (amtda != null)
                {
                    amtda.Dispose();
                }
                amtda = amtih(tastd.anfys(29380), out amtdl, defines, out amtdb, defaultVal, tastd.anfys(29422));
                amtdc = num;
                if (defaultVal)
                {
                    amtdc = amtfe;
                }
            }
            if (amtda != null)
            {
                amtda.Tag = tastd.anfys(29223);
            }
            return amtda;
        }
        // Follows the same caching rule, with its own macro names, 5 added to the count, and amtff
        // as the default limit.
        if ((flags & ElvaRo.RenderingDefinitions.EffectFlags.MultiColorLineEffect) == ElvaRo.RenderingDefinitions.EffectFlags.MultiColorLineEffect)
        {
            int num = parameters[0];
            bool recreate = false;
            if (amtdd == null)
            {
                recreate = true;
            }
            else if (amtdd != null && amtdd.IsDisposed)
            {
                recreate = true;
            }
            else if (amtdf < num)
            {
                amtdd.Dispose();
                amtdd = null;
                recreate = true;
            }
            if (recreate)
            {
                defines = new SharpDX.Direct3D9.Macro[2];
                defines[0].Name = tastd.anfys(29252);
                defines[0].Definition = num.ToString();
                defines[1].Name = tastd.anfys(29296);
                SharpDX.Direct3D9.Macro[] array = defines;
                int num2 = 1;
                array[num2].Definition = tastd.anfys(30066) + (5 + num).ToString();
                bool defaultVal = amtff >= num;
                if (amtdd != null)
                {
                    amtdd.Dispose();
                }
                amtdd = amtih(tastd.anfys(29590), out amtdl, defines, out amtde, defaultVal, tastd.anfys(29619));
                amtdf = num;
                if (defaultVal)
                {
                    amtdf = amtff;
                }
            }
            if (amtdd != null)
            {
                amtdd.Tag = tastd.anfys(29647);
            }
            return amtdd;
        }
        return null;
    }

    /// <summary>
    /// The effect calls must nest as Begin, then BeginPass and EndPass for each pass, then End.
    /// Each forwarding method does nothing while no effect has been set.
    /// </summary>
    public override void angal()
    {
        if (this.amtdk != null)
        {
            this.amtdk.Begin();
        }
    }

    public override void angam()
    {
        if (this.amtdk != null)
        {
            this.amtdk.End();
        }
    }

    public override void angan(int pass)
    {
        if (this.amtdk != null)
        {
            this.amtdk.BeginPass(pass);
        }
    }

    public override void angao()
    {
        if (this.amtdk != null)
        {
            this.amtdk.EndPass();
        }
    }

    public override void angap(string technique)
    {
        if (this.amtdk != null)
        {
            this.amtdk.Technique = technique;
        }
    }

    /// <summary>
    /// Starts as a 1×1 rectangle until angab stores the real back-buffer size.
    /// </summary>
    private System.Windows.Int32Rect amtfk = new System.Windows.Int32Rect(0, 0, 1, 1);

    /// <summary>
    /// amtej and amtek are the auxiliary render target and its depth buffer, bound when
    /// m_bUseAuxSurface is set.
    /// </summary>
    private SharpDX.Direct3D9.Surface amtej;

    private SharpDX.Direct3D9.Surface amtek;

    /// <summary>
    /// amtel and amtem are the save render target and its depth buffer, bound when
    /// m_bUseSaveSurface is set.
    /// </summary>
    private SharpDX.Direct3D9.Surface amtel;

    private SharpDX.Direct3D9.Surface amtem;

    /// <summary>
    /// Wrapper for the device's render target 0, given to the D3DImage when neither of the other
    /// setups is in use.
    /// </summary>
    private SharpDX.Direct3D9.Surface amtfi;

    private SharpDX.Direct3D9.Surface amtfl;

    internal SharpDX.Direct3D9.Device amtep;

    private SharpDX.Direct3D9.Line amtei;

    private System.Drawing.Graphics amtew;

    private const int amtex = 20;

    private const int amtey = 3;

    private const int amtez = 3;

    private const int amtfa = 0;

    private int amteh = 0;

    [System.NonSerialized]
    private bool amteu = false;

    /// <summary>
    /// Presentation parameters shared by Reset and device creation; angab writes the back-buffer
    /// size here before each rebuild.
    /// </summary>
    internal PresentParameters amted;
    /// <summary>
    /// Its adapter list supplies the descriptions reported by angag.
    /// </summary>
    private Direct3D amtee;
    private bool amtef;
    /// <summary>
    /// When set, angab resets the existing device instead of destroying and recreating it.
    /// </summary>
    internal bool amteq;

    /// <summary>
    /// Default parameters for the basic effect, holding the same values as the constants amtex,
    /// amtey, amtez and amtfa.
    /// </summary>
    private int[] amtfb = new int[]
    {
      20,
      3,
      3,
      0
    };

    private int[] amtfc = new int[]
    {
      20,
      3,
      3,
      0
    };

    /// <summary>
    /// amtfd, amtfe and amtff are the default count limits for the intensity, persistent intensity
    /// and multi-color line effects.
    /// </summary>
    private int amtfd = 20;

    private int amtfe = 20;

    private int amtff = 20;

    /// <summary>
    /// These hold the same values as the default blend constants amtfq and amtfr.
    /// </summary>
    private int amtfg = 5;

    private int amtfh = 6;
}

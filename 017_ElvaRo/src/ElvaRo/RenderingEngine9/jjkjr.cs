/*
 * Implements a Direct3D 9 rendering engine over SharpDX for a WPF LightningChart. It holds the
 * device, effects, vertex declarations, surfaces, sprites and font buffers as fields, and maps the
 * engine-neutral render-state and sampler-state enums onto the device. Setup runs through mttdc,
 * which resets per-session counters and SharpDX's process-wide configuration before handing off to
 * mtqgy. Five events use compare-exchange add/remove accessors, and each is raised by a matching
 * protected method. Capability queries report device health, two support flags, AA-texture reuse
 * and the constant 9.
 */
namespace ElvaRo.RenderingEngine9
{
    using System;
    using System.ComponentModel;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading;
    using System.Windows.Interop;
    using System.Windows.Controls;
    using ElvaRo.RenderingDefinitions;
    using ElvaRo.RenderingEngine;

    using SharpDX.Direct3D9;
    using SharpDX;
    using System.Windows;

    using SamplerState = ElvaRo.RenderingDefinitions.SamplerState;
    using TextureFilter = ElvaRo.RenderingDefinitions.TextureFilter;

    [Description("DirectX9 Rendering engine for LightningChart.")]
    internal partial class jjkjr : RenderingEngineBase
    {
        /// <summary>
        /// These five handler fields back events rvhfb through rvhff in that order. Each one
        /// changes only through the compare-exchange accessors below and is read by the matching
        /// raise method, mudup through mudut.
        /// </summary>
        private EventHandler mtqce;
        private EventHandler mtqcf;
        private EventHandler mtqcg;
        private EventHandler mtqch;
        private EventHandler mtqci;
        private ElvaRo.WPF.ChartingMVVM.LightningChart mtqcj;
        [NonSerialized]
        private Matrix mtqck;
        [NonSerialized]
        private Matrix mtqcl;
        [NonSerialized]
        private Matrix mtqcm;
        private bool mtqcn;
        private bool mtqco;
        private bool mtqcp;

        [NonSerialized]
        private string mtqcq;
        [NonSerialized]
        private System.Windows.Forms.UserControl mtqcr;
        [NonSerialized]
        private ContentControl mtqcs;

        private Image mtqct;
        [NonSerialized]
        private DirectXFontBuffers mtqcu;
        internal bool mtqcv = true;
        internal bool mtqcx;
        /// <summary>
        /// Defaults to a hardware device type unless something assigns another value before the
        /// device is created.
        /// </summary>
        [NonSerialized]
        private SharpDX.Direct3D9.DeviceType mtqcw = SharpDX.Direct3D9.DeviceType.Hardware;
        private bool mtqcy = true;
        private bool mtqcz;
        /// <summary>
        /// Static, so a single value is shared by every engine instance in the process.
        /// </summary>
        private static bool mtqda = false;
        private Sprite mtqdb;
        private bool mtqdc;
        private Sprite mtqdd;
        [NonSerialized]
        private List<jjksx> mtqde = new List<jjksx>();
        [NonSerialized]
        private List<jjkjl> mtqdf = new List<jjkjl>();
        [NonSerialized]
        private List<jjkjk> mtqdg = new List<jjkjk>();
        private List<Light> mtqdi = new List<Light>();
        [NonSerialized]
        private jjksw mtqdh;
        private int mtqdj;
        private Effect mtqdk;
        private int[] mtqdl;
        private Stream mtqdm;
        private Effect mtqdn;
        private Stream mtqdo;
        private Effect mtqdp;
        private Stream mtqdq;
        private int[] mtqdr;
        private Effect mtqds;
        private Stream mtqdt;
        private int mtqdu;
        private Effect mtqdv;
        private Stream mtqdw;
        private int mtqdx;
        private Effect mtqdy;
        private Stream mtqdz;
        private int mtqea;
        internal bool mtqeb;
        internal bool mtqec;
        internal int mtqed;
        internal int mtqee;
        internal Effect mtqef;
        private string mtqeg;
        private string mtqeh;
        private VertexDeclaration mtqei;
        private VertexDeclaration mtqej;
        private VertexDeclaration mtqek;
        internal VertexDeclaration mtqel;
        internal VertexDeclaration mtqem;
        private VertexDeclaration mtqen;
        private VertexDeclaration mtqeo;
        private VertexDeclaration mtqep;
        private VertexDeclaration mtqeq;
        private VertexDeclaration mtqer;
        private VertexDeclaration mtqes;
        private VertexDeclaration mtqet;
        private VertexDeclaration mtqeu;
        private VertexDeclaration mtqev;
        private bool mtqew;
        private bool mtqex;
        internal PresentParameters mtqey;
        private Direct3D mtqez;
        private bool mtqfa;
        private int mtqfc;
        private Line mtqfd;
        private Surface mtqfe;
        private Surface mtqff;
        private Surface mtqfg;
        private Surface mtqfh;
        internal Device mtqfk;
        internal bool mtqfl;
        [NonSerialized]
        private bool mtqfp;
        private System.Drawing.Graphics mtqfr;
        /// <summary>
        /// The four constants 20, 3, 3 and 0 are the same values that mtqfw and mtqfx start with.
        /// </summary>
        private const int mtqfs = 20;
        private const int mtqft = 3;
        private const int mtqfu = 3;
        private const int mtqfv = 0;
        internal bool mtqfb = true;
        private IntPtr mtqfi = IntPtr.Zero;
        internal bool mtqfj = true;
        private Surface mtqgd;
        private Texture mtqgf;
        private HwndSource mtqgg;
        private Surface mtqgi;
        private object mtqfm = new object();
        private object mtqfn = new object();
        private object mtqfo = new object();
        [NonSerialized]
        private object mtqfq = new object();
        [NonSerialized]
        internal osffd mtqgj;
        [NonSerialized]
        internal int mtqgk;
        private const LockFlags mtqgl = LockFlags.None;

        /// <summary>
        /// mtqgn and mtqgo hold 5 and 6, which are also the starting values of the instance fields
        /// mtqgb and mtqgc.
        /// </summary>
        public const int mtqgm = 1;
        [Description("Default source blend.")]
        public const int mtqgn = 5;
        [Description("Default destination blend.")]
        public const int mtqgo = 6;
        private int mtqgp;
        private int mtqgq;
        /// <summary>
        /// Both arrays start as copies of the constants {20, 3, 3, 0}. They are separate instances,
        /// so writing to one leaves the other and the constants unchanged.
        /// </summary>
        private int[] mtqfw = new int[] { 20, 3, 3, 0 };
        private int[] mtqfx = new int[] { 20, 3, 3, 0 };
        /// <summary>
        /// All three start at 20, the same value as mtqfs.
        /// </summary>
        private int mtqfy = 20;
        private int mtqfz = 20;
        private int mtqga = 20;
        /// <summary>
        /// These start at the public default blend values, 5 and 6, and can change per instance.
        /// </summary>
        private int mtqgb = 5;
        private int mtqgc = 6;
        private int mtqge = -1;
        /// <summary>
        /// The two statics are reciprocals: 0.75 × 1.3333334 ≈ 1.0. Multiplying by one and then by
        /// the other returns roughly the original value.
        /// </summary>
        private static float mtqgr = 0.75F;
        private static float mtqgs = 1.3333334F;
        /// <summary>
        /// Starts as a 1×1 rectangle at the origin rather than an empty one.
        /// </summary>
        private Int32Rect mtqgh = new Int32Rect(0, 0, 1, 1);
        private VertexShader mtqgt;
        private PixelShader mtqgu;
        /// <summary>
        /// HLSL source for a polar vertex shader. Each vertex's x and y are grid indices, turned
        /// into an angle and an amplitude (MinAngle + x·AngleInc, MinAmplitude + y·AmplitudeInc).
        /// The angle and amplitude become a cartesian point around Offset. Only the _11, _22 and
        /// _44 entries of WorldViewProjection are used, with fixed −1 and +1 shifts. The pixel
        /// shader returns opaque white whatever the input.
        /// </summary>
        private const string mtqgv = "\r\n\r\nuniform const float MinAngle :register(c4);\r\nuniform const float MinAmplitude :register(c5);\r\n\r\nuniform const float AngleInc :register(c6);\r\nuniform const float AmplitudeInc :register(c7);\r\n\r\nuniform const float2 Offset :register(c8);\r\n\r\nuniform const float4x4 WorldViewProjection : register(vs, c10); // 10 - 25\r\n\r\nstruct VSInput2DValue\r\n{\r\n    float2 Position : POSITION0;\r\n    float Value : COLOR0;\r\n};\r\n\r\nstruct VSOutput2DValue\r\n{\r\n    float4 Position : POSITION;\r\n    float Value : PSIZE1;\r\n};\r\n\r\n        VSOutput2DValue VSMultiSector(VSInput2DValue input)\r\n        {\r\n            VSOutput2DValue output = (VSOutput2DValue)0;\r\n\r\n            //float2 inputPos = input.pos.xy;\r\n            float fAngle = MinAngle + input.Position.x * AngleInc;\r\n            float fAmplitude = MinAmplitude + input.Position.y * AmplitudeInc;\r\n            float sine;\r\n            float cosine;\r\n            sincos(fAngle, sine, cosine);\r\n            float2 pos = Offset + float2(fAmplitude * cosine, fAmplitude * sine);\r\n\r\n            output.Position.x = pos.x * WorldViewProjection._11 - 1.0f;\r\n            output.Position.y = pos.y * WorldViewProjection._22 + 1.0f;\r\n                                      //output.Position.x = pos.x * 0.0005938243 - 1.0f;\r\n                                      //output.Position.y = pos.y * -0.001064963 + 1.0f;\r\n            output.Position.z = 0;\r\n            output.Position.w = WorldViewProjection._44;\r\n            output.Value = input.Value;\r\n\r\n            return output;\r\n        }\r\n\r\nfloat4 PSBasicValue(VSOutput2DValue input) : COLOR\r\n{\r\n    return float4(1, 1, 1, 1);\r\n}\r\n";
        /// <summary>
        /// 16777215 is 0x00FFFFFF: the alpha byte is 0 and each colour byte is 255, which matches
        /// the description.
        /// </summary>
        [Description("Transparent Color A=0, R=255, G=255, B=255.")]
        private const int mtqgw = 16777215;

        /// <summary>
        /// Each accessor reads the current delegate, builds a new combined delegate and publishes
        /// it with Interlocked.CompareExchange. If another thread swapped the field in between, the
        /// exchange returns a different instance and the loop retries with that value.
        /// </summary>
        public override event EventHandler rvhfb
        {
            add
            {
                EventHandler eventHandler = this.mtqce;
                EventHandler a2;
                // Delegates are immutable, so a failed attempt leaves nothing half-written. Only
                // the thread whose compare-exchange succeeds publishes its combined delegate.
                do
                {
                    a2 = eventHandler;
                    EventHandler value2 = (EventHandler)(object)Delegate.Combine((Delegate)a2, (Delegate)value);
                    eventHandler = Interlocked.CompareExchange<EventHandler>(ref this.mtqce, value2, a2);
                }
                while ((object)eventHandler != (object)a2);
            }
            // Delegate.Remove returns null once the last handler is removed, which is why the
            // raise methods test for null.
            remove
            {
                EventHandler eventHandler = this.mtqce;
                EventHandler a2;
                do
                {
                    a2 = eventHandler;
                    EventHandler value2 = (EventHandler)(object)Delegate.Remove((Delegate)a2, (Delegate)value);
                    eventHandler = Interlocked.CompareExchange<EventHandler>(ref this.mtqce, value2, a2);
                }
                while ((object)eventHandler != (object)a2);
            }
        }

        public override event EventHandler rvhfc
        {
            add
            {
                EventHandler eventHandler = this.mtqcf;
                EventHandler a2;
                do
                {
                    a2 = eventHandler;
                    EventHandler value2 = (EventHandler)(object)Delegate.Combine((Delegate)a2, (Delegate)value);
                    eventHandler = Interlocked.CompareExchange<EventHandler>(ref this.mtqcf, value2, a2);
                }
                while ((object)eventHandler != (object)a2);
            }
            remove
            {
                EventHandler eventHandler = this.mtqcf;
                EventHandler a2;
                do
                {
                    a2 = eventHandler;
                    EventHandler value2 = (EventHandler)(object)Delegate.Remove((Delegate)a2, (Delegate)value);
                    eventHandler = Interlocked.CompareExchange<EventHandler>(ref this.mtqcf, value2, a2);
                }
                while ((object)eventHandler != (object)a2);
            }
        }

        public override event EventHandler rvhfd
        {
            add
            {
                EventHandler eventHandler = this.mtqcg;
                EventHandler a2;
                do
                {
                    a2 = eventHandler;
                    EventHandler value2 = (EventHandler)(object)Delegate.Combine((Delegate)a2, (Delegate)value);
                    eventHandler = Interlocked.CompareExchange<EventHandler>(ref this.mtqcg, value2, a2);
                }
                while ((object)eventHandler != (object)a2);
            }
            remove
            {
                EventHandler eventHandler = this.mtqcg;
                EventHandler a2;
                do
                {
                    a2 = eventHandler;
                    EventHandler value2 = (EventHandler)(object)Delegate.Remove((Delegate)a2, (Delegate)value);
                    eventHandler = Interlocked.CompareExchange<EventHandler>(ref this.mtqcg, value2, a2);
                }
                while ((object)eventHandler != (object)a2);
            }
        }

        public override event EventHandler rvhfe
        {
            add
            {
                EventHandler eventHandler = this.mtqch;
                EventHandler a2;
                do
                {
                    a2 = eventHandler;
                    EventHandler value2 = (EventHandler)(object)Delegate.Combine((Delegate)a2, (Delegate)value);
                    eventHandler = Interlocked.CompareExchange<EventHandler>(ref this.mtqch, value2, a2);
                }
                while ((object)eventHandler != (object)a2);
            }
            remove
            {
                EventHandler eventHandler = this.mtqch;
                EventHandler a2;
                do
                {
                    a2 = eventHandler;
                    EventHandler value2 = (EventHandler)(object)Delegate.Remove((Delegate)a2, (Delegate)value);
                    eventHandler = Interlocked.CompareExchange<EventHandler>(ref this.mtqch, value2, a2);
                }
                while ((object)eventHandler != (object)a2);
            }
        }

        public override event EventHandler rvhff
        {
            add
            {
                EventHandler eventHandler = this.mtqci;
                EventHandler a2;
                do
                {
                    a2 = eventHandler;
                    EventHandler value2 = (EventHandler)(object)Delegate.Combine((Delegate)a2, (Delegate)value);
                    eventHandler = Interlocked.CompareExchange<EventHandler>(ref this.mtqci, value2, a2);
                }
                while ((object)eventHandler != (object)a2);
            }
            remove
            {
                EventHandler eventHandler = this.mtqci;
                EventHandler a2;
                do
                {
                    a2 = eventHandler;
                    EventHandler value2 = (EventHandler)(object)Delegate.Remove((Delegate)a2, (Delegate)value);
                    eventHandler = Interlocked.CompareExchange<EventHandler>(ref this.mtqci, value2, a2);
                }
                while ((object)eventHandler != (object)a2);
            }
        }

        /// <summary>
        /// Each raise method does nothing when no handler is attached. Otherwise it passes this
        /// engine as the sender along with the caller's args.
        /// </summary>
        protected override void mudup(EventArgs args)
        {
            if (mtqce != null)
            {
                mtqce.Invoke((object)this, args);
            }
        }

        protected override void muduq(EventArgs args)
        {
            if (mtqcf != null)
            {
                mtqcf.Invoke((object)this, args);
            }
        }

        protected override void mudur(EventArgs args)
        {
            if (mtqcg != null)
            {
                mtqcg.Invoke((object)this, args);
            }
        }

        protected override void mudus(EventArgs args)
        {
            if (mtqch != null)
            {
                mtqch.Invoke((object)this, args);
            }
        }

        protected override void mudut(EventArgs args)
        {
            if (mtqci != null)
            {
                mtqci.Invoke((object)this, args);
            }
        }

        /// <summary>
        /// Keeps the chart reference and seeds the adapter blacklist, inherited from the base
        /// class, with one entry before any device exists.
        /// </summary>
        public jjkjr(ElvaRo.WPF.ChartingMVVM.LightningChart chart)
        {
            mtqcj = chart;
            // The entry's numbers and text are passed as given; device setup code elsewhere reads
            // this list.
            m_listBlacklistedAdapters = new List<xwbyt> { 
            new xwbyt(5140, 140, jjkxj.mudtt(4418))};
            mtttx = true;
        }

        /// <summary>
        /// Returns the constant 9 regardless of device state.
        /// </summary>
        public override int muduu()
        {
            return 9;
        }

        /// <summary>
        /// True only when a device exists, is not disposed, and TestCooperativeLevel reports
        /// Success. The short-circuit order avoids calling the test on a null or disposed device,
        /// and any other result, such as a lost device, yields false.
        /// </summary>
        public override bool muduv()
        {
            return ((mtqfk != null) && !(mtqfk.IsDisposed)) && (mtqfk.TestCooperativeLevel() == SharpDX.Direct3D9.ResultCode.Success);
        }

        public override bool muduw()
        {
            return mtqfl;
        }

        /// <summary>
        /// mtqfb starts as true, so this reports true until something clears it.
        /// </summary>
        public override bool mudux()
        {
            return mtqfb;
        }

        public override bool muduy()
        {
            return m_bReusingAATextureAsRenderTargetSupported;
        }

        /// <summary>
        /// Returns mtqgk as it stands; this file never assigns it, so it keeps its default of 0
        /// unless other code sets it.
        /// </summary>
        public override int mtspv()
        {
            return mtqgk;
        }

        /// <summary>
        /// Returns −1 when no device exists, so callers can tell "no device" apart from a real
        /// state value.
        /// </summary>
        public override int muduz(int sampler, SamplerState state)
        {
            if (mtqfk != null)
            {
                return mtqfk.GetSamplerState(sampler, (SharpDX.Direct3D9.SamplerState)state);
            }
            return -1;
        }

        /// <summary>
        /// Disposes a Direct3D mesh directly, or hands a jjkjn to jjksk.mttrk. Any other type is
        /// not disposed here. In every case the caller's reference is set to null through the ref
        /// parameter.
        /// </summary>
        public override void mtthe(ref object resource)
        {
            SharpDX.Direct3D9.Mesh mMesh = resource as SharpDX.Direct3D9.Mesh;
            if (mMesh != null)
            {
                mMesh.Dispose();
            }
            else if (resource is jjkjn)
            {
                jjksk.mttrk(ref resource);
            }
            resource = null;
        }

        /// <summary>
        /// Runs base setup first, then starts a fresh exception list, zeroes the frame counter and
        /// takes font quality from the options. Device creation itself happens in mtqgy.
        /// </summary>
        public override bool mttdc(object target, jjknr options)
        {
            base.mttdc(target, options);
            mttua = new List<Exception>();
            m_uiFrameCount = 0;
            m_fontsQuality = options.mtsme;
            bool flag = false;
            // SharpDX's Configuration is static, so these settings affect every SharpDX object in
            // the process, not just this engine. Finalizer release is turned on while object
            // tracking and tracked finalizer release are turned off.
            Configuration.EnableReleaseOnFinalizer = true;
            Configuration.EnableObjectTracking = flag;
            Configuration.EnableTrackingReleaseOnFinalizer = flag;
            // The false argument is passed on to mtqgy unchanged.
            return mtqgy(target, options, false);
        }

        /// <summary>
        /// Disposes and nulls mtqdh so it can be rebuilt, then resets the font buffers and empties
        /// their collection. Both steps are skipped when the object is absent.
        /// </summary>
        private void mtqgx()
        {
            if (mtqdh != null)
            {
                mtqdh.Dispose();
                mtqdh = null;
            }
            if (mtqcu != null)
            {
                mtqcu.mtpzw();
                mtqcu.mtpzx.Clear();
            }
        }

        /// <summary>
        /// Lets the base class apply the new values first, then drops the cached font and mtqdh
        /// data, presumably so they are rebuilt for the new values.
        /// </summary>
        public override void mudva(float valueX, float valueY, bool flag)
        {
            base.mudva(valueX, valueY, flag);
            mtqgx();
        }

        /// <summary>
        /// The enum is cast by number, so jjklw values must equal the Direct3D RenderState codes.
        /// Unlike the sampler setters, these overloads dereference the device without a null check,
        /// so a device must exist.
        /// </summary>
        public override void mtter(jjklw state, float value)
        {
            mtqfk.SetRenderState((SharpDX.Direct3D9.RenderState)state, value);
        }

        public override void mtter(jjklw state, bool value)
        {
            mtqfk.SetRenderState((SharpDX.Direct3D9.RenderState)state, value);
            // For the single state jjklw.mtsdf, the same flag is also pushed to the active effect
            // through mudvr, but only when an effect has been loaded.
            if ((mtqef != null) && (state == jjklw.mtsdf))
            {
                mudvr(jjkxj.mudtt(4567), value);
            }
        }

        public override void mtter(jjklw state, int value)
        {
            mtqfk.SetRenderState((SharpDX.Direct3D9.RenderState)state, value);
        }

        /// <summary>
        /// The sampler setters silently do nothing when no device exists. Their enum casts rely on
        /// the numeric values matching Direct3D's.
        /// </summary>
        public override void mudvb(int sampler, SamplerState state, TextureFilter filter)
        {
            if (mtqfk != null)
            {
                mtqfk.SetSamplerState(sampler, (SharpDX.Direct3D9.SamplerState)state, (SharpDX.Direct3D9.TextureFilter)filter);
            }
        }

        public override void mudvb(int sampler, SamplerState state, jjkma address)
        {
            if (mtqfk != null)
            {
                mtqfk.SetSamplerState(sampler, (SharpDX.Direct3D9.SamplerState)state, (SharpDX.Direct3D9.TextureAddress)((int)address));
            }
        }

        /// <summary>
        /// The raw integer is cast to TextureAddress only to select an overload. The cast keeps the
        /// number, so the device receives the value unchanged.
        /// </summary>
        public override void mudvb(int sampler, SamplerState state, int value)
        {
            if (mtqfk != null)
            {
                mtqfk.SetSamplerState(sampler, (SharpDX.Direct3D9.SamplerState)state, (SharpDX.Direct3D9.TextureAddress)value);
            }
        }
    }
}

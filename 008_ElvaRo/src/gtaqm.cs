/*
 * Holds the Direct3D 11 state of a rendering engine derived from RenderingEngineBase: device and
 * context, DXGI swap chain and factory, render target and depth views, textures, buffers, vertex,
 * geometry and pixel shaders with their compiled bytecode and input layouts, and also Direct3D
 * 9Ex, Direct2D and DirectWrite objects. Most GPU fields are marked NonSerialized, so binary
 * serialization skips them and a deserialized instance has them at default values. The QLAA
 * property stores its flag and, only when the value actually changes, calls xwzdr with an argument
 * derived from m_AntiAliasState. Five events keep their handler lists in private delegate fields
 * that are updated by a lock-free compare-and-swap loop. Five protected override methods raise
 * these events with this as sender.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Media;
using System.Drawing;
#pragma warning disable CS1030, CS3024, CS3021
using Ultimate;
#pragma warning restore CS1030, CS3024, CS3021
using SharpDX;
using SharpDX.Diagnostics;
using SharpDX.Direct3D;
using SharpDX.WIC;
using SharpDX.DXGI;
using SharpDX.Windows;
using SharpDX.D3DCompiler;
using SharpDX.Direct3D11;
using SharpDX.Direct2D1;
using SharpDX.DirectWrite;
using SharpDX.Direct3D9;
using SharpDX.Mathematics.Interop;
using System.Xml.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Buffers;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Net.Http;
using System.Xml.Schema;
using System.ComponentModel;
using ElvaRo;
using ElvaRo.ComponentModel;
using ElvaRo.GISExt;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.ChartTypes;
using ElvaRo.WinForms.Charting.Configuration;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using SysColor = System.Drawing.Color;
using WMediaColor = System.Windows.Media.Color;
using WHAlignment = System.Windows.HorizontalAlignment;
using WVAlignment = System.Windows.VerticalAlignment;

internal partial class gtaqm: RenderingEngineBase, gtast
{
    /// <summary>
    /// Kept as a plain struct value; it describes a shader resource view but creates nothing until
    /// it is passed to a ShaderResourceView constructor.
    /// </summary>
    [System.NonSerialized]
    private SharpDX.Direct3D11.ShaderResourceViewDescription fcwao;
    [System.NonSerialized]
    private SharpDX.Direct3D11.Texture2DDescription fcwap;
    [System.NonSerialized]
    private SharpDX.Direct3D11.SamplerState fcwaq;
    [System.NonSerialized]
    private System.Collections.Generic.List<gtapr> fcwar;
    /// <summary>
    /// Backing flag for QLAA; writing it directly bypasses the xwzdr call that the property setter
    /// makes on a change.
    /// </summary>
    private bool fcwas;
    /// <summary>
    /// Backing value for sbnyn; the property reads and writes it with no checks and no
    /// notification.
    /// </summary>
    [System.NonSerialized]
    private ElvaRo.RenderingDefinitions.PointFloat fcwat;
    /// <summary>
    /// Backing delegates for the five events: whvql uses fcvvy, whvqm uses fcvvz, whvqn uses fcvwa,
    /// whvqo uses fcvwb and edyfm uses fcvvx. Each is null while nothing is subscribed, and the
    /// raise methods test for that.
    /// </summary>
    private System.EventHandler fcvvy;
    private System.EventHandler fcvvz;
    private System.EventHandler fcvwa;
    private System.EventHandler fcvwb;
    private System.EventHandler fcvvx;
    [System.NonSerialized]
    private const SharpDX.Direct3D11.TextureAddressMode fcwau = SharpDX.Direct3D11.TextureAddressMode.Clamp;
    [System.NonSerialized]
    private const int fcwav = 16384;
    /// <summary>
    /// Weak references do not keep their targets alive, so any reader must check IsAlive or a null
    /// Target before using an entry, and the garbage collector can empty entries at any time.
    /// </summary>
    internal System.Collections.Generic.LinkedList<System.WeakReference> fcwaw;
    /// <summary>
    /// A Direct3D 11 DeviceContext is not free-threaded, so calls on it must come from one thread
    /// at a time.
    /// </summary>
    [System.NonSerialized]
    internal SharpDX.Direct3D11.DeviceContext fcwax;
    /// <summary>
    /// Render target views hold references to their underlying resources, so they must be released
    /// before swap chain buffers are resized or those resources are destroyed.
    /// </summary>
    [System.NonSerialized]
    internal SharpDX.Direct3D11.RenderTargetView fcway;
    [System.NonSerialized]
    internal SharpDX.Direct3D11.RenderTargetView fcwaz;
    [System.NonSerialized]
    internal SharpDX.Direct3D11.RenderTargetView fcwba;
    [System.NonSerialized]
    private gtaqr fcwbb;
    private int fcwbc;
    [System.NonSerialized]
    private int fcwbd;
    private int fcwbe;
    /// <summary>
    /// DXGI swap chain whose back buffers are presented. ResizeBuffers on it fails while any view
    /// or texture still references one of those buffers.
    /// </summary>
    [System.NonSerialized]
    private SharpDX.DXGI.SwapChain fcwbf;
    [System.NonSerialized]
    internal SharpDX.Direct3D11.DepthStencilState fcwbg;
    [System.NonSerialized]
    internal SharpDX.Direct3D11.SamplerState fcwbh;
    [System.NonSerialized]
    private SharpDX.Direct3D11.Buffer fcwbi;
    [System.NonSerialized]
    private SharpDX.Direct3D11.Buffer fcwbj;
    [System.NonSerialized]
    private SharpDX.Direct3D11.Buffer fcwbk;
    [System.NonSerialized]
    private SharpDX.Direct3D11.Buffer fcwbl;
    /// <summary>
    /// Rasterizer states are immutable once created, so editing the description in fcwbn changes
    /// nothing until a new RasterizerState is built from it.
    /// </summary>
    [System.NonSerialized]
    private SharpDX.Direct3D11.RasterizerState fcwbm;
    [System.NonSerialized]
    private SharpDX.Direct3D11.RasterizerStateDescription fcwbn;
    [System.NonSerialized]
    private SharpDX.Direct3D11.Buffer fcwbo;
    [System.NonSerialized]
    private SharpDX.Direct3D11.Buffer fcwbp;
    [System.NonSerialized]
    private SharpDX.Direct3D11.Buffer fcwbq;
    [System.NonSerialized]
    private SharpDX.Direct3D11.Buffer fcwbr;
    [System.NonSerialized]
    private SharpDX.Direct3D11.Buffer fcwbs;
    [System.NonSerialized]
    private SharpDX.Direct3D11.Buffer fcwbt;
    private int fcwbu;
    [System.NonSerialized]
    internal gtamr fcwbv;
    [System.NonSerialized]
    private SharpDX.Mathematics.Interop.RawVector4[] fcwbw;
    /// <summary>
    /// Unlike the context, a Direct3D 11 Device may be called from several threads unless it was
    /// created with the SingleThreaded flag.
    /// </summary>
    [System.NonSerialized]
    internal SharpDX.Direct3D11.Device fcwbx;
    /// <summary>
    /// Sample count and quality; a render target and a depth-stencil view bound together must have
    /// the same values.
    /// </summary>
    [System.NonSerialized]
    private SharpDX.DXGI.SampleDescription fcwby;
    [System.NonSerialized]
    private SharpDX.DXGI.Format fcwbz;
    /// <summary>
    /// AllowModeSwitch lets DXGI change the display mode to match the back buffer when the swap
    /// chain goes full-screen.
    /// </summary>
    [System.NonSerialized]
    private const SharpDX.DXGI.SwapChainFlags fcwca = SharpDX.DXGI.SwapChainFlags.AllowModeSwitch;
    [System.NonSerialized]
    private SharpDX.Direct3D11.Texture2D fcwcb;
    [System.NonSerialized]
    internal SharpDX.Direct3D11.Texture2D fcwcc;
    [System.NonSerialized]
    internal SharpDX.Direct3D11.Texture2D fcwcd;
    [System.NonSerialized]
    private SharpDX.Mathematics.Interop.RawPoint fcwce;
    [System.NonSerialized]
    private SharpDX.Direct3D11.Texture2D fcwcf;
    [System.NonSerialized]
    private SharpDX.Direct3D11.Texture2D fcwcg;
    /// <summary>
    /// Direct3D 9Ex surface, device and root object kept alongside the Direct3D 11 device; they are
    /// separate API objects and each needs its own Dispose.
    /// </summary>
    [System.NonSerialized]
    private SharpDX.Direct3D9.Surface fcwch;
    [System.NonSerialized]
    private SharpDX.Direct3D9.DeviceEx fcwci;
    [System.NonSerialized]
    private SharpDX.Direct3D9.Direct3DEx fcwcj;
    /// <summary>
    /// DXGI factory, the object that enumerates adapters and creates swap chains.
    /// </summary>
    [System.NonSerialized]
    internal SharpDX.DXGI.Factory fcwck;
    /// <summary>
    /// A shader resource view keeps its texture referenced, so the texture's memory is not freed
    /// until both the texture and the view are released.
    /// </summary>
    [System.NonSerialized]
    internal SharpDX.Direct3D11.ShaderResourceView fcwcl;
    private SharpDX.Direct3D11.ShaderResourceView fcwcm;
    internal bool fcwcn;
    [System.NonSerialized]
    internal ElvaRo.WinForms.Charting.GPUPreference fcwco;
    internal long fcwcp;
    [System.NonSerialized]
    private System.Windows.Forms.UserControl fcwcq;
    /// <summary>
    /// Feature level the device runs at. It limits which shader models any compiled shader bytecode
    /// may target.
    /// </summary>
    [System.NonSerialized]
    internal SharpDX.Direct3D.FeatureLevel fcwcr;
    internal string fcwcs;
    [System.NonSerialized]
    internal bool fcwct;
    internal bool fcvzd;
    [System.NonSerialized]
    private SharpDX.Direct3D11.BlendStateDescription fcwcu;
    /// <summary>
    /// Blend states are immutable like rasterizer states; a change to fcwcu has effect only after a
    /// new BlendState is created from it.
    /// </summary>
    [System.NonSerialized]
    private SharpDX.Direct3D11.BlendState fcwcv;
    private bool fcwcw;
    private bool fcwcx;
    [System.NonSerialized]
    private gtawk fcwcy;
    [System.NonSerialized]
    internal SharpDX.Direct3D11.VertexShader fcwcz;
    [System.NonSerialized]
    internal SharpDX.Direct3D11.VertexShader fcwda;
    [System.NonSerialized]
    internal SharpDX.Direct3D11.VertexShader fcwdb;
    [System.NonSerialized]
    internal SharpDX.Direct3D11.VertexShader fcwdc;
    [System.NonSerialized]
    internal SharpDX.Direct3D11.VertexShader fcwdd;
    [System.NonSerialized]
    internal SharpDX.Direct3D11.VertexShader fcwde;
    [System.NonSerialized]
    internal SharpDX.Direct3D11.VertexShader fcwdf;
    [System.NonSerialized]
    internal SharpDX.Direct3D11.VertexShader fcwdg;
    [System.NonSerialized]
    internal SharpDX.Direct3D11.VertexShader fcwdh;
    [System.NonSerialized]
    internal SharpDX.Direct3D11.VertexShader fcwdi;
    [System.NonSerialized]
    internal SharpDX.Direct3D11.VertexShader fcwdj;
    [System.NonSerialized]
    internal SharpDX.Direct3D11.VertexShader fcwdk;
    [System.NonSerialized]
    internal SharpDX.Direct3D11.VertexShader fcwdl;
    [System.NonSerialized]
    internal SharpDX.Direct3D11.VertexShader fcwdm;
    [System.NonSerialized]
    internal SharpDX.Direct3D11.VertexShader fcwdn;
    [System.NonSerialized]
    internal SharpDX.Direct3D11.VertexShader fcwdo;
    [System.NonSerialized]
    internal SharpDX.Direct3D11.VertexShader fcwdp;
    [System.NonSerialized]
    internal SharpDX.Direct3D11.VertexShader fcwdq;
    [System.NonSerialized]
    internal SharpDX.Direct3D11.VertexShader fcwdr;
    [System.NonSerialized]
    internal SharpDX.Direct3D11.VertexShader fcwds;
    [System.NonSerialized]
    internal SharpDX.Direct3D11.VertexShader fcwdt;
    [System.NonSerialized]
    internal SharpDX.Direct3D11.VertexShader fcwdu;
    [System.NonSerialized]
    internal SharpDX.Direct3D11.VertexShader fcwdv;
    internal SharpDX.Direct3D11.PixelShader fcwdw;
    [System.NonSerialized]
    internal SharpDX.Direct3D11.PixelShader fcwdx;
    [System.NonSerialized]
    internal SharpDX.Direct3D11.PixelShader fcwdy;
    [System.NonSerialized]
    internal SharpDX.Direct3D11.PixelShader fcwdz;
    /// <summary>
    /// Pixel shaders held in an array and picked by index rather than by a named field.
    /// </summary>
    [System.NonSerialized]
    internal SharpDX.Direct3D11.PixelShader[] fcwea;
    [System.NonSerialized]
    internal SharpDX.Direct3D11.VertexShader fcweb;
    [System.NonSerialized]
    internal SharpDX.Direct3D11.PixelShader fcwec;
    [System.NonSerialized]
    internal SharpDX.Direct3D11.PixelShader fcwed;
    [System.NonSerialized]
    internal SharpDX.Direct3D11.PixelShader fcwee;
    [System.NonSerialized]
    internal SharpDX.Direct3D11.PixelShader fcwef;
    [System.NonSerialized]
    internal SharpDX.Direct3D11.PixelShader fcweg;
    [System.NonSerialized]
    internal SharpDX.Direct3D11.PixelShader fcweh;
    [System.NonSerialized]
    internal SharpDX.Direct3D11.PixelShader fcwei;
    [System.NonSerialized]
    internal SharpDX.Direct3D11.PixelShader fcwej;
    [System.NonSerialized]
    internal SharpDX.Direct3D11.PixelShader fcwek;
    [System.NonSerialized]
    internal SharpDX.Direct3D11.PixelShader fcwel;
    [System.NonSerialized]
    internal SharpDX.Direct3D11.PixelShader fcwem;
    [System.NonSerialized]
    internal SharpDX.Direct3D11.PixelShader fcwen;
    [System.NonSerialized]
    internal SharpDX.Direct3D11.GeometryShader fcweo;
    [System.NonSerialized]
    internal SharpDX.Direct3D11.GeometryShader fcwep;
    [System.NonSerialized]
    internal SharpDX.Direct3D11.GeometryShader fcweq;
    [System.NonSerialized]
    internal SharpDX.Direct3D11.GeometryShader fcwer;
    [System.NonSerialized]
    internal SharpDX.Direct3D11.GeometryShader fcwes;
    [System.NonSerialized]
    internal SharpDX.Direct3D11.GeometryShader fcwet;
    [System.NonSerialized]
    internal SharpDX.Direct3D11.GeometryShader fcweu;
    [System.NonSerialized]
    internal SharpDX.Direct3D11.GeometryShader fcwev;
    [System.NonSerialized]
    internal SharpDX.Direct3D11.GeometryShader fcwew;
    [System.NonSerialized]
    internal SharpDX.Direct3D11.GeometryShader fcwex;
    /// <summary>
    /// Each CompilationResult holds compiled bytecode plus compiler messages. It is disposable in
    /// its own right, separately from any shader object or input layout created from its bytecode.
    /// </summary>
    [System.NonSerialized]
    private SharpDX.D3DCompiler.CompilationResult fcwey;
    [System.NonSerialized]
    private SharpDX.D3DCompiler.CompilationResult fcwez;
    [System.NonSerialized]
    private SharpDX.D3DCompiler.CompilationResult fcwfa;
    [System.NonSerialized]
    private SharpDX.D3DCompiler.CompilationResult fcwfb;
    [System.NonSerialized]
    private SharpDX.D3DCompiler.CompilationResult fcwfc;
    [System.NonSerialized]
    private SharpDX.D3DCompiler.CompilationResult fcwfd;
    [System.NonSerialized]
    private SharpDX.D3DCompiler.CompilationResult fcwfe;
    [System.NonSerialized]
    private SharpDX.D3DCompiler.CompilationResult fcwff;
    [System.NonSerialized]
    private SharpDX.D3DCompiler.CompilationResult fcwfg;
    [System.NonSerialized]
    private SharpDX.D3DCompiler.CompilationResult fcwfh;
    [System.NonSerialized]
    private SharpDX.D3DCompiler.CompilationResult fcwfi;
    [System.NonSerialized]
    private SharpDX.D3DCompiler.CompilationResult fcwfj;
    [System.NonSerialized]
    private SharpDX.D3DCompiler.CompilationResult fcwfk;
    [System.NonSerialized]
    private SharpDX.D3DCompiler.CompilationResult fcwfl;
    [System.NonSerialized]
    private SharpDX.D3DCompiler.CompilationResult fcwfm;
    [System.NonSerialized]
    private SharpDX.D3DCompiler.CompilationResult fcwfn;
    [System.NonSerialized]
    private SharpDX.D3DCompiler.CompilationResult fcwfo;
    [System.NonSerialized]
    private SharpDX.D3DCompiler.CompilationResult fcwfp;
    [System.NonSerialized]
    private SharpDX.D3DCompiler.CompilationResult fcwfq;
    [System.NonSerialized]
    private SharpDX.D3DCompiler.CompilationResult fcwfr;
    [System.NonSerialized]
    private SharpDX.D3DCompiler.CompilationResult fcwfs;
    [System.NonSerialized]
    private SharpDX.D3DCompiler.CompilationResult fcwft;
    [System.NonSerialized]
    private SharpDX.D3DCompiler.CompilationResult fcwfu;
    [System.NonSerialized]
    private SharpDX.D3DCompiler.CompilationResult fcwfv;
    [System.NonSerialized]
    private SharpDX.D3DCompiler.CompilationResult fcwfw;
    [System.NonSerialized]
    private SharpDX.D3DCompiler.CompilationResult fcwfx;
    [System.NonSerialized]
    private SharpDX.D3DCompiler.CompilationResult fcwfy;
    [System.NonSerialized]
    private SharpDX.D3DCompiler.CompilationResult fcwfz;
    [System.NonSerialized]
    private SharpDX.D3DCompiler.CompilationResult fcwga;
    [System.NonSerialized]
    private SharpDX.D3DCompiler.CompilationResult fcwgb;
    [System.NonSerialized]
    private SharpDX.D3DCompiler.CompilationResult fcwgc;
    [System.NonSerialized]
    private SharpDX.D3DCompiler.CompilationResult fcwgd;
    [System.NonSerialized]
    private SharpDX.D3DCompiler.CompilationResult fcwge;
    [System.NonSerialized]
    private SharpDX.D3DCompiler.CompilationResult fcwgf;
    [System.NonSerialized]
    private SharpDX.D3DCompiler.CompilationResult fcwgg;
    [System.NonSerialized]
    private SharpDX.D3DCompiler.CompilationResult fcwgh;
    [System.NonSerialized]
    private SharpDX.D3DCompiler.CompilationResult fcwgi;
    [System.NonSerialized]
    private SharpDX.D3DCompiler.CompilationResult fcwgj;
    [System.NonSerialized]
    private SharpDX.D3DCompiler.CompilationResult fcwgk;
    /// <summary>
    /// Input layouts map vertex buffer elements to shader inputs. Direct3D 11 validates each one
    /// against the input signature in the vertex shader bytecode supplied at creation, so a layout
    /// is only valid with shaders whose signature matches.
    /// </summary>
    [System.NonSerialized]
    private SharpDX.Direct3D11.InputLayout fcwgl;
    [System.NonSerialized]
    private SharpDX.Direct3D11.InputLayout fcwgm;
    [System.NonSerialized]
    private SharpDX.Direct3D11.InputLayout fcwgn;
    [System.NonSerialized]
    private SharpDX.Direct3D11.InputLayout fcwgo;
    [System.NonSerialized]
    private SharpDX.Direct3D11.InputLayout fcwgp;
    [System.NonSerialized]
    private SharpDX.Direct3D11.InputLayout fcwgq;
    [System.NonSerialized]
    private SharpDX.Direct3D11.InputLayout fcwgr;
    [System.NonSerialized]
    private SharpDX.Direct3D11.InputLayout fcwgs;
    [System.NonSerialized]
    private SharpDX.Direct3D11.InputLayout fcwgt;
    [System.NonSerialized]
    private SharpDX.Direct3D11.InputLayout fcwgu;
    [System.NonSerialized]
    private SharpDX.Direct3D11.InputLayout fcwgv;
    [System.NonSerialized]
    private SharpDX.Direct3D11.InputLayout fcwgw;
    [System.NonSerialized]
    private SharpDX.Direct3D11.InputLayout fcwgx;
    [System.NonSerialized]
    private SharpDX.Direct3D11.InputLayout fcwgy;
    [System.NonSerialized]
    private SharpDX.Direct3D11.InputLayout fcwgz;
    [System.NonSerialized]
    private SharpDX.Direct3D11.InputLayout fcwha;
    [System.NonSerialized]
    private SharpDX.Direct3D11.InputLayout fcwhb;
    [System.NonSerialized]
    private SharpDX.Direct3D11.InputLayout fcwhc;
    [System.NonSerialized]
    private SharpDX.Direct3D11.InputLayout fcwhd;
    [System.NonSerialized]
    private SharpDX.Direct3D11.InputLayout fcwhe;
    [System.NonSerialized]
    private SharpDX.Direct3D11.InputLayout fcwhf;
    [System.NonSerialized]
    private SharpDX.Direct3D11.InputLayout fcwhg;
    [System.NonSerialized]
    private SharpDX.Direct3D11.Texture2D fcwhh;
    [System.NonSerialized]
    private SharpDX.Direct3D11.DepthStencilView fcwhi;
    [System.NonSerialized]
    private gtapr fcvxz;
    [System.NonSerialized]
    private gtapr fcwhj;
    [System.NonSerialized]
    private gtapr fcwhk;
    [System.NonSerialized]
    private gtapr fcwhl;
    [System.NonSerialized]
    private gtapr fcwhm;
    [System.NonSerialized]
    private gtapr fcwhn;
    [System.NonSerialized]
    private gtapr fcwho;
    [System.NonSerialized]
    private gtapr fcwhp;
    [System.NonSerialized]
    private gtapr fcwhq;
    [System.NonSerialized]
    private ElvaRo.RenderingDefinitions.EffectFlags fcwhr;
    private int fcwhs;
    /// <summary>
    /// SharpDX.Matrix is a 4x4 float struct, so each assignment copies all 16 values rather than
    /// sharing a reference.
    /// </summary>
    [System.NonSerialized]
    private SharpDX.Matrix fcwht;
    [System.NonSerialized]
    private SharpDX.Matrix fcvwh;
    [System.NonSerialized]
    private SharpDX.Matrix fcvwi;
    private bool fcvwj;
    private bool fcvwk;
    /// <summary>
    /// Static readonly array shared by every instance. The reference cannot be reassigned, but its
    /// elements can be changed.
    /// </summary>
    private static readonly SharpDX.Direct3D.FeatureLevel[] fcwhu;
    private int fcwhv;
    private int fcwhw;
    private int fcwhx;
    private int fcwhy;
    private int fcwhz;
    private int fcwia;
    private int fcwib;
    private bool fcwic;
    [System.NonSerialized]
    private ElvaRo.RenderingDefinitions.RDLight3DList fcvxc;
    /// <summary>
    /// Static fields such as this one and fcwid and fcwie are shared across all gtaqm instances,
    /// unlike the instance fields around them.
    /// </summary>
    private static bool fcvwu;
    internal static int fcwid;
    internal static int fcwie;
    internal int fcwif;
    private bool fcwig;
    private bool fcvvp;
    private bool fcwih;
    private bool fcwii;
    private float fcwij;
    private bool fcwik;
    private int fcwil;
    [System.NonSerialized]
    private RenderingEngineBase.pogrb fcwim;
    private bool fcwin;
    [System.NonSerialized]
    internal gtaqr fcwio;
    private gtaqf fcwip;
    private gtaqf fcwiq;
    private gtaqf fcwir;
    private gtaqf fcwis;
    private gtaqf fcwit;
    /// <summary>
    /// SpinLock is a mutable struct. Enter and Exit must be called on this field itself, because a
    /// copied value carries its own separate lock state.
    /// </summary>
    private System.Threading.SpinLock fcwiu;
    [System.NonSerialized]
    private gtawj fcwiv;
    private gtapz fcwiw;
    /// <summary>
    /// A Direct3D 11 query returns data only after the GPU has reached it, so GetData can report
    /// that the result is not ready on early calls.
    /// </summary>
    [System.NonSerialized]
    private SharpDX.Direct3D11.Query fcwix;
    private gtaqm.eavdx fcwiy;
    private bool fcwiz;
    private bool fcwja;
    private bool fcwjb;
    /// <summary>
    /// The lock returned by sbnyo; the same SpinLock rule as for fcwiu applies.
    /// </summary>
    private System.Threading.SpinLock fcwjc;
    [System.NonSerialized]
    private System.Windows.Threading.Dispatcher fcwjd;
    private float fcwje;
    [System.NonSerialized]
    private SharpDX.Direct3D.PrimitiveTopology fcwjf;
    [System.NonSerialized]
    private SharpDX.Direct3D11.InputLayout fcwjg;
    [System.NonSerialized]
    private ElvaRo.RenderingDefinitions.RectangleRD fcwjh;
    private gtaqm.eavdw fcwji;
    [System.NonSerialized]
    internal SharpDX.Direct3D11.VertexShader fcwjj;
    [System.NonSerialized]
    internal SharpDX.Direct3D11.PixelShader fcwjk;
    [System.NonSerialized]
    private SharpDX.Direct3D11.GeometryShader fcwjl;
    [System.NonSerialized]
    private SharpDX.Direct3D11.SamplerState fcwjm;
    [System.NonSerialized]
    private SharpDX.Direct3D11.BlendState fcwjn;
    [System.NonSerialized]
    private SharpDX.Direct3D11.Texture2D fcwjo;
    [System.NonSerialized]
    private SharpDX.Direct3D11.ShaderResourceView fcwjp;
    [System.NonSerialized]
    private SharpDX.Direct3D11.Texture2D fcwjq;
    [System.NonSerialized]
    private SharpDX.Direct3D11.Texture2D fcwjr;
    [System.NonSerialized]
    private SharpDX.Direct3D11.Texture2D fcwjs;
    [System.NonSerialized]
    private SharpDX.Direct3D11.RenderTargetView fcwjt;
    [System.NonSerialized]
    private SharpDX.Direct3D11.RenderTargetView fcwju;
    [System.NonSerialized]
    private SharpDX.Direct3D11.RenderTargetView fcwjv;
    [System.NonSerialized]
    private SharpDX.Direct3D11.ShaderResourceView fcwjw;
    [System.NonSerialized]
    private SharpDX.Direct3D11.ShaderResourceView fcwjx;
    [System.NonSerialized]
    private SharpDX.Direct3D11.ShaderResourceView fcwjy;
    [System.NonSerialized]
    private bool fcwjz;
    [System.NonSerialized]
    private SharpDX.Direct3D11.BlendStateDescription fcwka;
    /// <summary>
    /// fcwkb is private and fcwkc is public, but both are static, so every instance reads and
    /// writes the same value.
    /// </summary>
    private static int fcwkb;
    public static int fcwkc;
    private string fcwkd;
    private bool fcwke;
    [System.NonSerialized]
    private gtanv fcwkf;
    [System.NonSerialized]
    private SharpDX.Direct3D11.Buffer fcwkg;
    [System.NonSerialized]
    private SharpDX.Direct3D11.Buffer fcwkh;
    private gtaqf fcwki;
    private gtaqf fcwkj;
    private SharpDX.DXGI.Adapter fcwkk;
    private int fcwkl;
    private const float fcwkm = 3.2e+06f;
    private System.IntPtr fcwkn;
    private const int fcwko = 8;
    private const int fcwkp = 32000;
    private ElvaRo.RenderingDefinitions.RectangleRD fcwkq;
    private gtaqm.eavdz[] fcwkr;
    private gtaqm.eavdz[] fcwks;
    private System.Collections.Generic.List<System.Collections.Generic.List<gtaqm.eavdz>> fcwkt;
    private int fcwku;
    /// <summary>
    /// 16777215 is 0xFFFFFF. Packed as ARGB, the alpha byte is 0 and red, green and blue are each
    /// 255, which matches the description attribute.
    /// </summary>
    [System.ComponentModel.Description("Transparent Color A=0, R=255, G=255, B=255.")]
    private const int fcwan = 16777215;
    /// <summary>
    /// Direct2D and DirectWrite factories, the root objects from which Direct2D render targets,
    /// brushes and DirectWrite text formats are created.
    /// </summary>
    private SharpDX.Direct2D1.Factory fcwkv;
    private SharpDX.DirectWrite.Factory fcwkw;
    private SharpDX.Direct2D1.RenderTargetProperties fcwkx;
    private SharpDX.Direct2D1.RenderTarget fcwky;
    private bool fcwkz;
    private static bool fcwla;
    private bool fcwlb;
    private bool fcwlc;
    private bool fcwld;
    internal SharpDX.Size2F fcwle;
    internal ElvaRo.RenderingDefinitions.PointFloat fcwlf;
    private int fcwlg;
    private bool fcwlh;
    private bool fcwli;
    private const int fcwlj = 1;
    /// <summary>
    /// Both constants equal π/180 to double precision. Multiplying an angle in degrees by either
    /// one gives radians, so 180 × 0.017453292519943295 ≈ 3.14159265.
    /// </summary>
    internal const double fcwlk = 0.017453292519943295;
    internal const double fcwll = 0.017453292519943295;
    /// <summary>
    /// 1.3333334f is 4/3 rounded to the nearest float.
    /// </summary>
    public const float fcwlm = 1.3333334f;
    /// <summary>
    /// Static, so a single RawColor4 value is shared by every instance.
    /// </summary>
    [System.NonSerialized]
    private static SharpDX.Mathematics.Interop.RawColor4 fcwln;
    [System.NonSerialized]
    private SharpDX.Direct2D1.SolidColorBrush fcwlo;
    [System.NonSerialized]
    private SharpDX.Direct3D11.PixelShader fcwlp;
    [System.NonSerialized]
    private SharpDX.Direct3D11.SamplerState fcwlq;
    [System.NonSerialized]
    private SharpDX.Direct3D11.Buffer fcwlr;
    [System.NonSerialized]
    private ElvaRo.RenderingDefinitions.ColorRD fcwls;
    private const int fcwlt = 3000;
    [System.NonSerialized]
    private gtank[] fcwlu;
    [System.NonSerialized]
    private SharpDX.Direct3D11.ShaderResourceViewDescription fcwlv;
    [System.NonSerialized]
    private SharpDX.Direct3D11.BlendStateDescription fcwlw;
    [System.NonSerialized]
    private SharpDX.Direct3D11.BlendState fcwlx;
    /// <summary>
    /// Static description struct shared by all instances; a change made through one instance is
    /// seen by every other instance that reads it later.
    /// </summary>
    private static SharpDX.Direct3D11.Texture2DDescription fcwly;
    [System.NonSerialized]
    private System.Collections.Generic.Dictionary<gtato, SharpDX.DirectWrite.TextFormat> fcwlz;
    /// <summary>
    /// Dictionary is not safe for concurrent writes, so any access from more than one thread needs
    /// a lock around it.
    /// </summary>
    [System.NonSerialized]
    private System.Collections.Generic.Dictionary<gtaqq, gtaqo> fcwma;
    /// <summary>
    /// A further SpinLock; like fcwiu, it only works when entered and exited through the field
    /// directly.
    /// </summary>
    [System.NonSerialized]
    private System.Threading.SpinLock fcwmb;
    private uint fcwmc;
    /// <summary>
    /// DispatcherTimer raises Tick on its dispatcher's thread, so Tick handlers run on that thread
    /// and not on a thread-pool thread.
    /// </summary>
    [System.NonSerialized]
    private System.Windows.Threading.DispatcherTimer fcwmd;
    [System.NonSerialized]
    private SharpDX.Direct2D1.SolidColorBrush fcwme;
    [System.NonSerialized]
    private gtaqm.eavee fcwmf;
    private int fcwmg;
    private int fcwmh;
    private int fcwmi;
    private bool fcwmj;

    /// <summary>
    /// Always reports true, so this engine accepts the QLAA setting unconditionally.
    /// </summary>
    public override bool IsQLAASupported
    {
        get { return true; }
    }

    /// <summary>
    /// The setter does work only on a real change: assigning the current value returns at once
    /// without calling xwzdr. For example, if fcwas is false and QLAA is set to true while
    /// m_AntiAliasState is anything other than pogra.msdts, the flag becomes true and xwzdr(true)
    /// is called.
    /// </summary>
    public override bool QLAA
    {
        get
        {
            return fcwas;
        }

        set
        {
            if (fcwas != value)
            {
                fcwas = value;

                // The flag is stored before this call, so xwzdr already sees the new value when it
                // reads QLAA. The argument is false only when the anti-alias state is pogra.msdts.
                xwzdr(!(m_AntiAliasState == pogra.msdts));
            }
        }
    }
    /// <summary>
    /// Plain pass-through to fcwat with no validation and no change notification.
    /// </summary>
    public PointFloat sbnyn
    {
        get
        {
            return fcwat;
        }

        set
        {
            fcwat = value;
        }
    }

    /// <summary>
    /// Lock-free subscribe: the loop takes a snapshot of the delegate, builds a combined delegate,
    /// and publishes it with CompareExchange only if the field still holds the snapshot. If another
    /// thread changed the field first, the loop retries from the value it just read, so concurrent
    /// subscribers never lose each other's handlers.
    /// </summary>
    public override event EventHandler whvql
    {
        add
        {
            System.EventHandler eventHandler = fcvvy;
            System.EventHandler eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                // Delegates are immutable, so Combine returns a new instance and never alters the
                // one that other threads may be invoking.
                System.EventHandler value2 = (System.EventHandler)System.Delegate.Combine(eventHandler2, value);
                // CompareExchange returns the value it found in the field. If that value equals
                // the snapshot, the write took effect and the loop ends.
                eventHandler = System.Threading.Interlocked.CompareExchange(ref fcvvy, value2, eventHandler2);
            }
            while (eventHandler != eventHandler2);
        }
        // Same loop using Delegate.Remove, which removes the last matching occurrence. Removing a
        // handler that is not subscribed leaves the list unchanged, and removing the only handler
        // leaves the field null.
        remove
        {
            System.EventHandler eventHandler = fcvvy;
            System.EventHandler eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                System.EventHandler value2 = (System.EventHandler)System.Delegate.Remove(eventHandler2, value);
                eventHandler = System.Threading.Interlocked.CompareExchange(ref fcvvy, value2, eventHandler2);
            }
            while (eventHandler != eventHandler2);
        }
    }

    /// <summary>
    /// Same compare-and-swap pattern as whvql, with fcvvz as the backing field.
    /// </summary>
    public override event EventHandler whvqm
    {
        add
        {
            System.EventHandler eventHandler = fcvvz;
            System.EventHandler eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                System.EventHandler value2 = (System.EventHandler)System.Delegate.Combine(eventHandler2, value);
                eventHandler = System.Threading.Interlocked.CompareExchange(ref fcvvz, value2, eventHandler2);
            }
            while (eventHandler != eventHandler2);
        }
        remove
        {
            System.EventHandler eventHandler = fcvvz;
            System.EventHandler eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                System.EventHandler value2 = (System.EventHandler)System.Delegate.Remove(eventHandler2, value);
                eventHandler = System.Threading.Interlocked.CompareExchange(ref fcvvz, value2, eventHandler2);
            }
            while (eventHandler != eventHandler2);
        }
    }

    /// <summary>
    /// Same pattern again, with fcvwa as the backing field.
    /// </summary>
    public override event EventHandler whvqn
    {
        add
        {
            System.EventHandler eventHandler = fcvwa;
            System.EventHandler eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                System.EventHandler value2 = (System.EventHandler)System.Delegate.Combine(eventHandler2, value);
                eventHandler = System.Threading.Interlocked.CompareExchange(ref fcvwa, value2, eventHandler2);
            }
            while (eventHandler != eventHandler2);
        }
        remove
        {
            System.EventHandler eventHandler = fcvwa;
            System.EventHandler eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                System.EventHandler value2 = (System.EventHandler)System.Delegate.Remove(eventHandler2, value);
                eventHandler = System.Threading.Interlocked.CompareExchange(ref fcvwa, value2, eventHandler2);
            }
            while (eventHandler != eventHandler2);
        }
    }

    /// <summary>
    /// Same pattern, with fcvwb as the backing field.
    /// </summary>
    public override event EventHandler whvqo
    {
        add
        {
            System.EventHandler eventHandler = fcvwb;
            System.EventHandler eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                System.EventHandler value2 = (System.EventHandler)System.Delegate.Combine(eventHandler2, value);
                eventHandler = System.Threading.Interlocked.CompareExchange(ref fcvwb, value2, eventHandler2);
            }
            while (eventHandler != eventHandler2);
        }
        remove
        {
            System.EventHandler eventHandler = fcvwb;
            System.EventHandler eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                System.EventHandler value2 = (System.EventHandler)System.Delegate.Remove(eventHandler2, value);
                eventHandler = System.Threading.Interlocked.CompareExchange(ref fcvwb, value2, eventHandler2);
            }
            while (eventHandler != eventHandler2);
        }
    }

    /// <summary>
    /// Same pattern, with fcvvx as the backing field; xwzki raises this event.
    /// </summary>
    public override event EventHandler edyfm
    {
        add
        {
            System.EventHandler eventHandler = fcvvx;
            System.EventHandler eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                System.EventHandler value2 = (System.EventHandler)System.Delegate.Combine(eventHandler2, value);
                eventHandler = System.Threading.Interlocked.CompareExchange(ref fcvvx, value2, eventHandler2);
            }
            while (eventHandler != eventHandler2);
        }
        remove
        {
            System.EventHandler eventHandler = fcvvx;
            System.EventHandler eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                System.EventHandler value2 = (System.EventHandler)System.Delegate.Remove(eventHandler2, value);
                eventHandler = System.Threading.Interlocked.CompareExchange(ref fcvvx, value2, eventHandler2);
            }
            while (eventHandler != eventHandler2);
        }
    }

    /// <summary>
    /// Raises edyfm with this as sender. With no subscribers the field is null and nothing happens.
    /// </summary>
    protected override void xwzki(System.EventArgs dxsxw)
    {
        if (this.fcvvx != null)
            this.fcvvx(this, dxsxw);
    }

    /// <summary>
    /// Raises whvql through fcvvy. Handlers run synchronously on the caller's thread in
    /// subscription order, and an exception from one of them stops the rest.
    /// </summary>
    protected override void xwzkj(System.EventArgs dxsxw)
    {
        if (this.fcvvy != null)
            this.fcvvy(this, dxsxw);
    }

    /// <summary>
    /// Raises whvqm through fcvvz, in the same way as xwzkj.
    /// </summary>
    protected override void xwzkk(System.EventArgs dxsxw)
    {
        if (this.fcvvz != null)
            this.fcvvz(this, dxsxw);
    }

    /// <summary>
    /// Raises whvqn through fcvwa, with the same null check and synchronous invocation.
    /// </summary>
    protected override void xwzkl(System.EventArgs dxsxw)
    {
        if (this.fcvwa != null)
            this.fcvwa(this, dxsxw);
    }

    /// <summary>
    /// Raises whvqo through fcvwb, with the same null check and synchronous invocation.
    /// </summary>
    protected override void xwzkm(System.EventArgs dxsxw)
    {
        if (this.fcvwb != null)
            this.fcvwb(this, dxsxw);
    }

    /// <summary>
    /// Internal, so only code in this assembly can reach the lock stored in fcwjc.
    /// </summary>
    internal SpinLock sbnyo
    {
        get { return fcwjc; }
    }
}

/*
 * Drives a Direct3D 9 device through SharpDX to render a LightningChart, and this part of the
 * class holds the engine's device, shader, surface and buffer state. Five events use lock-free
 * accessors, and each has a protected method that raises it. Start-up in rbhmc resets counters,
 * sets the SharpDX object-tracking switches and passes the rest to rbeqv. The render-state and
 * sampler-state wrappers all forward to the shared device rbeph. rbqxn and rbequ drop the cached
 * buffers, and rbhqd disposes a resource that the caller passes by reference.
 */
using ElvaRo.Common;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingEngine9;
using ElvaRo.StringHelpers;
using ElvaRo.UnsafeNative;
using ElvaRo.WPF.Charting;
using rbevx;
using rbevy;
using rbevz.rbewa;
using SharpDX;
using SharpDX.Direct3D9;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using SamplerState = ElvaRo.RenderingDefinitions.SamplerState;
using TextureFilter = ElvaRo.RenderingDefinitions.TextureFilter;

namespace ElvaRo.RenderingEngine
{
	[Description("DirectX9 Rendering engine for LightningChart.")]
	internal partial class tavsu : RenderingEngineBase
	{
		private EventHandler rbemb;

		private EventHandler rbemc;

		private EventHandler rbemd;

		private EventHandler rbeme;

		private EventHandler rbemf;

		/// <summary>
		/// Chart passed to the constructor; the engine keeps the reference and does not create it.
		/// </summary>
		private LightningChart rbemg;

		[NonSerialized]
		private SharpDX.Matrix rbemh;

		[NonSerialized]
		private SharpDX.Matrix rbemi;

		[NonSerialized]
		private SharpDX.Matrix rbemj;

		private bool rbemk;

		private bool rbeml;

		private bool rbemm;

		[NonSerialized]
		private string rbemn;

		[NonSerialized]
		private System.Windows.Forms.UserControl rbemo;

		[NonSerialized]
		private ContentControl rbemp;

		private System.Windows.Controls.Image rbemq;

		[NonSerialized]
		private DirectXFontBuffers rbemr;

		/// <summary>
		/// Starts true, unlike most flags here, which default to false.
		/// </summary>
		internal bool rbems = true;

		[NonSerialized]
		private DeviceType rbemt = DeviceType.Hardware;

		internal bool rbemu;

		private bool rbemv = true;

		private bool rbemw;

		/// <summary>
		/// Static, so one value is shared by every engine instance; the static constructor clears
		/// it.
		/// </summary>
		private static bool rbemx;

		private Sprite rbemy;

		private bool rbemz;

		private Sprite rbena;

		[NonSerialized]
		private List<tawca> rbenb = new List<tawca>();

		[NonSerialized]
		private List<tavso> rbenc = new List<tavso>();

		[NonSerialized]
		private List<tavsn> rbend = new List<tavsn>();

		[NonSerialized]
		private tawbz rbene;

		private List<Light> rbenf = new List<Light>();

		private int rbeng;

		private Effect rbenh;

		private int[] rbeni;

		private Stream rbenj;

		private Effect rbenk;

		private Stream rbenl;

		private Effect rbenm;

		private Stream rbenn;

		private int[] rbeno;

		private Effect rbenp;

		private Stream rbenq;

		private int rbenr;

		private Effect rbens;

		private Stream rbent;

		private int rbenu;

		private Effect rbenv;

		private Stream rbenw;

		private int rbenx;

		internal bool rbeny;

		internal bool rbenz;

		internal int rbeoa;

		internal int rbeob;

		internal Effect rbeoc;

		private string rbeod;

		private string rbeoe;

		private VertexDeclaration rbeof;

		private VertexDeclaration rbeog;

		private VertexDeclaration rbeoh;

		internal VertexDeclaration rbeoi;

		internal VertexDeclaration rbeoj;

		private VertexDeclaration rbeok;

		private VertexDeclaration rbeol;

		private VertexDeclaration rbeom;

		private VertexDeclaration rbeon;

		private VertexDeclaration rbeoo;

		private VertexDeclaration rbeop;

		private VertexDeclaration rbeoq;

		private VertexDeclaration rbeor;

		private VertexDeclaration rbeos;

		private bool rbeot;

		private bool rbeou;

		internal PresentParameters rbeov;

		private Direct3D rbeow;

		private bool rbeox;

		internal bool rbeoy = true;

		private int rbeoz;

		private Line rbepa;

		private Surface rbepb;

		private Surface rbepc;

		private Surface rbepd;

		private Surface rbepe;

		/// <summary>
		/// Starts as IntPtr.Zero, so a handle is only present once something assigns one.
		/// </summary>
		private IntPtr rbepf = IntPtr.Zero;

		internal bool rbepg = true;

		internal Device rbeph;

		internal bool rbepi;

		private object rbepj = new object();

		private object rbepk = new object();

		private object rbepl = new object();

		[NonSerialized]
		private bool rbepm;

		[NonSerialized]
		private object rbepn = new object();

		private Graphics rbepo;

		private const int rbepp = 20;

		private const int rbepq = 3;

		private const int rbepr = 3;

		private const int rbeps = 0;

		/// <summary>
		/// Starts as a copy of rbepp, rbepq, rbepr and rbeps in that order, so the array can change
		/// per instance while the constants keep the defaults; rbepu starts the same way.
		/// </summary>
		private int[] rbept = new int[] { 20, 3, 3, 0 };

		private int[] rbepu = new int[] { 20, 3, 3, 0 };

		private int rbepv = 20;

		private int rbepw = 20;

		private int rbepx = 20;

		private int rbepy = 5;

		private int rbepz = 6;

		private Surface rbeqa;

		/// <summary>
		/// -1 is the start value; valid values assigned later are not shown here.
		/// </summary>
		private int rbeqb = -1;

		private Texture rbeqc;

		private HwndSource rbeqd;

		/// <summary>
		/// Starts as a 1 by 1 rectangle at the origin rather than an empty one.
		/// </summary>
		private Int32Rect rbeqe = new Int32Rect(0, 0, 1, 1);

		private Surface rbeqf;

		[NonSerialized]
		internal xtxvx rbeqg;

		[NonSerialized]
		internal int rbeqh;

		private const LockFlags rbeqi = LockFlags.None;

		public const int rbeqj = 1;

		[Description("Default source blend.")]
		public const int rbeqk = 5;

		[Description("Default destination blend.")]
		public const int rbeql = 6;

		private int rbeqm;

		private int rbeqn;

		private static float rbeqo;

		private static float rbeqp;

		private VertexShader rbeqq;

		private PixelShader rbeqr;

		/// <summary>
		/// HLSL source for a vertex shader and a pixel shader. VSMultiSector treats input x as an
		/// angle step and y as an amplitude step: angle = MinAngle + x*AngleInc and amplitude =
		/// MinAmplitude + y*AmplitudeInc, turned from polar into a point around Offset. For
		/// example, with MinAngle 0, AngleInc 0.5, x 0, MinAmplitude 1, AmplitudeInc 2 and y 1, the
		/// point is Offset + (3, 0). That point is scaled by matrix elements _11 and _22 and
		/// shifted by -1 and +1, with z set to 0 and w taken from _44. PSBasicValue always outputs
		/// opaque white.
		/// </summary>
		private const string rbeqs = "\r\n\r\nuniform const float MinAngle :register(c4);\r\nuniform const float MinAmplitude :register(c5);\r\n\r\nuniform const float AngleInc :register(c6);\r\nuniform const float AmplitudeInc :register(c7);\r\n\r\nuniform const float2 Offset :register(c8);\r\n\r\nuniform const float4x4 WorldViewProjection : register(vs, c10); // 10 - 25\r\n\r\nstruct VSInput2DValue\r\n{\r\n    float2 Position : POSITION0;\r\n    float Value : COLOR0;\r\n};\r\n\r\nstruct VSOutput2DValue\r\n{\r\n    float4 Position : POSITION;\r\n    float Value : PSIZE1;\r\n};\r\n\r\n        VSOutput2DValue VSMultiSector(VSInput2DValue input)\r\n        {\r\n            VSOutput2DValue output = (VSOutput2DValue)0;\r\n\r\n            //float2 inputPos = input.pos.xy;\r\n            float fAngle = MinAngle + input.Position.x * AngleInc;\r\n            float fAmplitude = MinAmplitude + input.Position.y * AmplitudeInc;\r\n            float sine;\r\n            float cosine;\r\n            sincos(fAngle, sine, cosine);\r\n            float2 pos = Offset + float2(fAmplitude * cosine, fAmplitude * sine);\r\n\r\n            output.Position.x = pos.x * WorldViewProjection._11 - 1.0f;\r\n            output.Position.y = pos.y * WorldViewProjection._22 + 1.0f;\r\n                                      //output.Position.x = pos.x * 0.0005938243 - 1.0f;\r\n                                      //output.Position.y = pos.y * -0.001064963 + 1.0f;\r\n            output.Position.z = 0;\r\n            output.Position.w = WorldViewProjection._44;\r\n            output.Value = input.Value;\r\n\r\n            return output;\r\n        }\r\n\r\nfloat4 PSBasicValue(VSOutput2DValue input) : COLOR\r\n{\r\n    return float4(1, 1, 1, 1);\r\n}\r\n";

		/// <summary>
		/// 16777215 is 0x00FFFFFF: full red, green and blue with zero alpha.
		/// </summary>
		[Description("Transparent Color A=0, R=255, G=255, B=255.")]
		private const int rbeqt = 16777215;

		/// <summary>
		/// Lock-free subscription: the loop builds a new combined delegate from a snapshot and
		/// swaps it in only if the field still holds that snapshot. Otherwise it retries with the
		/// value another thread wrote, so concurrent adds are not lost. The other four events
		/// follow the same pattern.
		/// </summary>
		public override event EventHandler xocgo
		{
			add
			{
				EventHandler eventHandler = rbemb;
				while (true)
				{
					EventHandler eventHandler2 = eventHandler;
					EventHandler value2 = (EventHandler)Delegate.Combine(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange(ref rbemb, value2, eventHandler2);
					if ((object)eventHandler == eventHandler2)
					{
						break;
					}
				}
			}
			// Same compare-and-swap retry, using Delegate.Remove; removing a handler that was
			// never added leaves the list unchanged.
			remove
			{
				EventHandler eventHandler = rbemb;
				while (true)
				{
					EventHandler eventHandler2 = eventHandler;
					EventHandler value2 = (EventHandler)Delegate.Remove(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange(ref rbemb, value2, eventHandler2);
					if ((object)eventHandler == eventHandler2)
					{
						break;
					}
				}
			}
		}

		public override event EventHandler xocgp
		{
			add
			{
				EventHandler eventHandler = rbemc;
				while (true)
				{
					EventHandler eventHandler2 = eventHandler;
					EventHandler value2 = (EventHandler)Delegate.Combine(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange(ref rbemc, value2, eventHandler2);
					if ((object)eventHandler == eventHandler2)
					{
						break;
					}
				}
			}
			remove
			{
				EventHandler eventHandler = rbemc;
				while (true)
				{
					EventHandler eventHandler2 = eventHandler;
					EventHandler value2 = (EventHandler)Delegate.Remove(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange(ref rbemc, value2, eventHandler2);
					if ((object)eventHandler == eventHandler2)
					{
						break;
					}
				}
			}
		}

		public override event EventHandler xocgq
		{
			add
			{
				EventHandler eventHandler = rbemd;
				while (true)
				{
					EventHandler eventHandler2 = eventHandler;
					EventHandler value2 = (EventHandler)Delegate.Combine(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange(ref rbemd, value2, eventHandler2);
					if ((object)eventHandler == eventHandler2)
					{
						break;
					}
				}
			}
			remove
			{
				EventHandler eventHandler = rbemd;
				while (true)
				{
					EventHandler eventHandler2 = eventHandler;
					EventHandler value2 = (EventHandler)Delegate.Remove(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange(ref rbemd, value2, eventHandler2);
					if ((object)eventHandler == eventHandler2)
					{
						break;
					}
				}
			}
		}

		public override event EventHandler xocgr
		{
			add
			{
				EventHandler eventHandler = rbeme;
				while (true)
				{
					EventHandler eventHandler2 = eventHandler;
					EventHandler value2 = (EventHandler)Delegate.Combine(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange(ref rbeme, value2, eventHandler2);
					if ((object)eventHandler == eventHandler2)
					{
						break;
					}
				}
			}
			remove
			{
				EventHandler eventHandler = rbeme;
				while (true)
				{
					EventHandler eventHandler2 = eventHandler;
					EventHandler value2 = (EventHandler)Delegate.Remove(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange(ref rbeme, value2, eventHandler2);
					if ((object)eventHandler == eventHandler2)
					{
						break;
					}
				}
			}
		}

		public override event EventHandler xocgs
		{
			add
			{
				EventHandler eventHandler = rbemf;
				while (true)
				{
					EventHandler eventHandler2 = eventHandler;
					EventHandler value2 = (EventHandler)Delegate.Combine(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange(ref rbemf, value2, eventHandler2);
					if ((object)eventHandler == eventHandler2)
					{
						break;
					}
				}
			}
			remove
			{
				EventHandler eventHandler = rbemf;
				while (true)
				{
					EventHandler eventHandler2 = eventHandler;
					EventHandler value2 = (EventHandler)Delegate.Remove(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange(ref rbemf, value2, eventHandler2);
					if ((object)eventHandler == eventHandler2)
					{
						break;
					}
				}
			}
		}

		/// <summary>
		/// The null-conditional call reads the field once, so having no subscribers is a no-op.
		/// Each of the next four methods raises its own event the same way.
		/// </summary>
		protected override void rbqxc(EventArgs e)
		{
			rbemb?.Invoke(this, e);
		}

		protected override void rbqxd(EventArgs e)
		{
			rbemc?.Invoke(this, e);
		}

		protected override void rbqxe(EventArgs e)
		{
			rbemd?.Invoke(this, e);
		}

		protected override void rbqxf(EventArgs e)
		{
			rbeme?.Invoke(this, e);
		}

		protected override void rbqxg(EventArgs e)
		{
			rbemf?.Invoke(this, e);
		}

		/// <summary>
		/// Sets the two statics to 3/4 and 4/3, which are reciprocals (0.75 × 1.333… = 1).
		/// </summary>
		static tavsu()
		{
			rbemx = false;
			rbeqo = 3f / 4f;
			rbeqp = 4f / 3f;
		}

		/// <summary>
		/// Stores the chart, starts m_listBlacklistedAdapters with a single entry, and sets rbicr
		/// to true.
		/// </summary>
		public tavsu(LightningChart chart)
		{
			rbemg = chart;
			m_listBlacklistedAdapters = new List<jjbmb> { new jjbmb(5140, 140, "ATI Radeon HD 2600") };
			rbicr = true;
		}

		public override int rbqxh()
		{
			return 9;
		}

		/// <summary>
		/// True only when the device exists, is not disposed and TestCooperativeLevel reports
		/// Success; any other result, such as a lost device, gives false.
		/// </summary>
		public override bool rbqxi()
		{
			if (rbeph != null && !((DisposeBase)rbeph).IsDisposed)
			{
				return rbeph.TestCooperativeLevel() == ResultCode.Success;
			}
			return false;
		}

		public override bool rbqxj()
		{
			return rbepi;
		}

		public override bool rbqxk()
		{
			return rbeoy;
		}

		public override bool rbqxl()
		{
			return m_bReusingAATextureAsRenderTargetSupported;
		}

		public override int rbgzb()
		{
			return rbeqh;
		}

		/// <summary>
		/// Returns -1 when there is no device, so callers can tell that apart from a real sampler
		/// value.
		/// </summary>
		public override int rbqxm(int sampler, SamplerState state)
		{
			if (rbeph != null)
			{
				return rbeph.GetSamplerState(sampler, state);
			}
			return -1;
		}

		/// <summary>
		/// Disposes a Mesh directly and hands a tavsq to tawbn.rbiae by reference; other types are
		/// not disposed. The caller's reference is set to null in every case.
		/// </summary>
		public override void rbhqd(ref object resource)
		{
			if (resource is Mesh mesh)
			{
				((DisposeBase)mesh).Dispose();
			}
			else if (resource is tavsq)
			{
				tawbn.rbiae(ref resource);
			}
			resource = null;
		}

		/// <summary>
		/// Disposes rbene and sets it to null, so a second call skips it. rbemr is kept but
		/// emptied: rbeju runs first, then its rbejv list is cleared.
		/// </summary>
		private void rbequ()
		{
			if (rbene != null)
			{
				rbene.Dispose();
				rbene = null;
			}
			if (rbemr != null)
			{
				rbemr.rbeju();
				rbemr.rbejv.Clear();
			}
		}

		/// <summary>
		/// The base initialization runs first, and then per-session state is reset: a fresh
		/// exception list, a frame count of 0, and the font quality from options.
		/// </summary>
		public override bool rbhmc(object owner, tavwu options)
		{
			base.rbhmc(owner, options);
			rbicu = new List<Exception>();
			m_uiFrameCount = 0u;
			m_fontsQuality = options.rbgvo;
			bool tracking = false;
			// These SharpDX Configuration switches are static, so they apply to every SharpDX
			// object in the process, not only to this engine: release on finalizer is on and
			// object tracking is off.
			Configuration.EnableReleaseOnFinalizer = true;
			Configuration.EnableObjectTracking = tracking;
			Configuration.EnableTrackingReleaseOnFinalizer = tracking;
			// The false argument and the success result both come from rbeqv, whose value is
			// returned unchanged.
			return rbeqv(owner, options, false);
		}

		public override void rbqxn(float first, float second, bool option)
		{
			// The base handles the two floats and the option first; the buffers cached by rbequ
			// are then released.
			base.rbqxn(first, second, option);
			rbequ();
		}

		/// <summary>
		/// Passes the float's raw IEEE 754 bits as an int, for example 1.0f becomes 0x3F800000,
		/// because the device call takes an integer value. Unlike the sampler setters, these
		/// render-state setters do not check rbeph for null, so a device must already exist.
		/// </summary>
		public override unsafe void rbhnr(tavuz state, float value)
		{
			rbeph.SetRenderState(state, *(int*)(&value));
		}

		/// <summary>
		/// Besides the device, when an effect is loaded in rbeoc and the state is rbgmt, the same
		/// bool is copied into the effect through rbqye, so the fixed-function and shader paths
		/// agree.
		/// </summary>
		public override void rbhnr(tavuz state, bool value)
		{
			rbeph.SetRenderState(state, value);
			if (rbeoc != null && state == tavuz.rbgmt)
			{
				rbqye(tawgm.rbqwg(12078), value);
			}
		}

		public override void rbhnr(tavuz state, int value)
		{
			rbeph.SetRenderState(state, value);
		}

		/// <summary>
		/// Does nothing when there is no device; the three overloads differ only in the value type
		/// passed.
		/// </summary>
		public override void rbqxo(int sampler, SamplerState state, TextureFilter filter)
		{
			if (rbeph != null)
			{
				rbeph.SetSamplerState(sampler, state, filter);
			}
		}

		public override void rbqxo(int sampler, SamplerState state, tavvd value)
		{
			if (rbeph != null)
			{
				rbeph.SetSamplerState(sampler, state, value);
			}
		}

		/// <summary>
		/// The int is cast directly to TextureAddress, so it must be a valid member of that enum.
		/// </summary>
		public override void rbqxo(int sampler, SamplerState state, int value)
		{
			if (rbeph != null)
			{
				rbeph.SetSamplerState(sampler, state, (TextureAddress)value);
			}
		}
	}
}

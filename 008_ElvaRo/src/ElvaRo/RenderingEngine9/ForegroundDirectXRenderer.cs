/*
 * Drives a Direct3D 9 device through SharpDX for a LanneRen chart and raises the base class's
 * drawing events. Initialize sets process-wide SharpDX configuration before creating the device.
 * Every sampler setting that reaches the device is also written to _samplerStates, keyed by
 * sampler and state, so GetSamplerState can read it back and RestoreSamplerStates can replay it
 * onto the device. A screen size change runs the base handling first and then clears the font
 * cache and the loaded-font record.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using ElvaRo.RenderingEngine;
using ElvaRo.WinForms.Charting;
using SharpDX;
using SharpDX.Direct3D9;

namespace ElvaRo.RenderingEngine9
{
	[Description("DirectX9 Rendering engine for LanneRen.")]
	internal partial class ForegroundDirectXRenderer : RenderingEngineBase
	{
		public override event EventHandler RectangleAxisDrawingRequired;

		public override event EventHandler TextAxisDrawingRequired;

		public override event EventHandler ArrowCapDrawingRequired;

		public override event EventHandler ShapeGroupVisibilityChange;

		public override event EventHandler SceneDrawingRequired;

		/// <summary>
		/// Each of these raisers sends the event only when at least one handler is attached; with
		/// no subscribers the call does nothing.
		/// </summary>
		protected override void OnRectangleAxisDrawingRequired(EventArgs e)
		{
			if (RectangleAxisDrawingRequired != null)
				RectangleAxisDrawingRequired(this, e);
		}

		protected override void OnTextAxisDrawingRequired(EventArgs e)
		{
			if (TextAxisDrawingRequired != null)
				TextAxisDrawingRequired(this, e);
		}

		protected override void OnArrowCapDrawingRequired(EventArgs e)
		{
			if (ArrowCapDrawingRequired != null)
				ArrowCapDrawingRequired(this, e);
		}

		protected override void OnShapeGroupVisibilityChange(EventArgs e)
		{
			if (ShapeGroupVisibilityChange != null)
				ShapeGroupVisibilityChange(this, e);
		}

		protected override void OnSceneDrawingRequired(EventArgs e)
		{
			if (SceneDrawingRequired != null)
				SceneDrawingRequired(this, e);
		}

		/// <summary>
		/// Key is sampler * 16 + (int)state, value is the last value sent. For example, sampler 1
		/// with state 5 gives key 21, and 21 / 16 = 1 and 21 % 16 = 5 recover both parts. This
		/// round-trips only while state values stay below 16.
		/// </summary>
		private readonly Dictionary<int, int> _samplerStates = new Dictionary<int, int>();

		private Dictionary<int, int> _savedStates;

		/// <summary>
		/// Stride of the _samplerStates key; the encoding and decoding sites must all use this same
		/// value.
		/// </summary>
		private const int DefaultDirectXFixedFunctionStateCount = 16;

		private LanneRen _instance;

		[NonSerialized]
		private Matrix _worldMatrix;

		[NonSerialized]
		private Matrix _viewMatrix;

		[NonSerialized]
		private Matrix _projectionMatrix;

		private bool shadersSupported;

		private bool _stateFlag1;

		private bool _stateFlag2;

		[NonSerialized]
		private string _deviceText;

		[NonSerialized]
		private UserControl _hostControl;

		[NonSerialized]
		private DirectXFontBuffers _fontBuffers;

		internal bool ProcessingEnabled = true;

		[NonSerialized]
		private DeviceType _deviceType = DeviceType.Hardware;

		internal bool IsDynamicVertexBufferSupported;

		private bool _stateFlag3 = true;

		private bool Use24BitIndexBufferSize;

		private static bool s_staticFlag = false;

		private Sprite _sprite;

		private bool _spriteActive;

		private Sprite _textSprite;

		[NonSerialized]
		private List<ResourceEntry> _resourceEntries = new List<ResourceEntry>();

		[NonSerialized]
		private List<BufferEntry> _bufferEntries = new List<BufferEntry>();

		[NonSerialized]
		private List<TextureEntry> _textureEntries = new List<TextureEntry>();

		[NonSerialized]
		private FontCache _fontCache;

		private List<Light> _lights = new List<Light>();

		private int _effectCounter;

		private Effect _effect1;

		private int[] _effect1Parameters;

		private Stream _effect1Stream;

		private Effect _effect2;

		private Stream _effect2Stream;

		private Effect _effect3;

		private Stream _effect3Stream;

		private int[] _effect3Parameters;

		private Effect _effect4;

		private Stream _effect4Stream;

		private int _effect4Index;

		private Effect _effect5;

		private Stream _effect5Stream;

		private int _effect5Index;

		private Effect _effect6;

		private Stream _effect6Stream;

		private int _effect6Index;

		internal bool EffectFlag1;

		internal bool EffectFlag2;

		internal int EffectValue1;

		internal int EffectValue2;

		internal Effect CurrentEffect;

		private string _name1;

		private string _name2;

		private VertexDeclaration _vertexDeclaration1;

		private VertexDeclaration _vertexDeclaration2;

		private VertexDeclaration _vertexDeclaration3;

		internal VertexDeclaration VertexDeclaration4;

		internal VertexDeclaration VertexDeclaration5;

		private VertexDeclaration _vertexDeclaration6;

		private VertexDeclaration _vertexDeclaration7;

		private VertexDeclaration _vertexDeclaration8;

		private VertexDeclaration _vertexDeclaration9;

		private VertexDeclaration _vertexDeclaration10;

		private VertexDeclaration _vertexDeclaration11;

		private VertexDeclaration _vertexDeclaration12;

		private VertexDeclaration _vertexDeclaration13;

		private VertexDeclaration _vertexDeclaration14;

		private bool _deviceFlag1;

		private bool _deviceFlag2;

		internal PresentParameters PresentParams;

		private Direct3D _direct3D;

		private bool _deviceFlag3;

		internal bool ScreenAdaptiveAntiAliasingSupported = true;

		private int _deviceValue;

		private Line _line;

		private Surface _surface1;

		private Surface _surface2;

		private Surface _surface3;

		private Surface _surface4;

		private IntPtr _handle = IntPtr.Zero;

		internal bool RenderingAllowed = true;

		internal Device _device;

		internal bool _beginSceneCalled;

		private object _lock1 = new object();

		private object _lock2 = new object();

		private object _lock3 = new object();

		[NonSerialized]
		private bool _deviceFlag4;

		[NonSerialized]
		private object _disposeLock = new object();

		private System.Drawing.Graphics _graphics;

		private const int DefaultSetting1 = 20;

		private const int DefaultSetting2 = 3;

		private const int DefaultSetting3 = 3;

		private const int DefaultSetting4 = 0;

		private int[] _settings1 = new int[] { DefaultSetting1, DefaultSetting2, DefaultSetting3, DefaultSetting4 };

		private int[] _settings2 = new int[] { DefaultSetting1, DefaultSetting2, DefaultSetting3, DefaultSetting4 };

		private int _value1 = DefaultSetting1;

		private int _value2 = DefaultSetting1;

		private int _value3 = DefaultSetting1;

		private int _sourceBlend = DefaultSourceBlend;

		private int _destinationBlend = DefaultDestinationBlend;

		private Surface _surface5;

		private int _surfaceIndex = -1;

		private Texture _texture;

		private Surface _surface6;

		[NonSerialized]
		internal DeviceStatus Status;

		[NonSerialized]
		internal int SampleLevel;

		private const LockFlags DefaultLockFlags = LockFlags.None;

		public const int DefaultBlendOperation = 1;

		[Description("Default source blend.")]
		public const int DefaultSourceBlend = 5;

		[Description("Default destination blend.")]
		public const int DefaultDestinationBlend = 6;

		private int _counter1;

		private int _counter2;

		/// <summary>
		/// The two values multiply to about 1 (0.75 * 1.3333334 ≈ 1.0000000).
		/// </summary>
		private static float s_aspectRatio = 0.75f;

		private static float s_inverseAspectRatio = 1.3333334f;

		private VertexShader _vertexShader;

		private PixelShader _pixelShader;

		/// <summary>
		/// The vertex shader reads each vertex as polar coordinates: angle = MinAngle + x *
		/// AngleInc and amplitude = MinAmplitude + y * AmplitudeInc. For example, MinAngle 0,
		/// AngleInc 0.1 and x = 5 give 0.5 rad. The point Offset + amplitude * (cos, sin) is scaled
		/// by the matrix's _11 and _22 and shifted by -1 and +1 into clip space, with z = 0 and w
		/// taken from _44. The pixel shader returns opaque white for every pixel. The register
		/// numbers must match the constants set from C#.
		/// </summary>
		private const string MultiSectorShaderSource = @"

uniform const float MinAngle :register(c4);
uniform const float MinAmplitude :register(c5);

uniform const float AngleInc :register(c6);
uniform const float AmplitudeInc :register(c7);

uniform const float2 Offset :register(c8);

uniform const float4x4 WorldViewProjection : register(vs, c10); // 10 - 25

struct VSInput2DValue
{
    float2 Position : POSITION0;
    float Value : COLOR0;
};

struct VSOutput2DValue
{
    float4 Position : POSITION;
    float Value : PSIZE1;
};

        VSOutput2DValue VSMultiSector(VSInput2DValue input)
        {
            VSOutput2DValue output = (VSOutput2DValue)0;

            //float2 inputPos = input.pos.xy;
            float fAngle = MinAngle + input.Position.x * AngleInc;
            float fAmplitude = MinAmplitude + input.Position.y * AmplitudeInc;
            float sine;
            float cosine;
            sincos(fAngle, sine, cosine);
            float2 pos = Offset + float2(fAmplitude * cosine, fAmplitude * sine);

            output.Position.x = pos.x * WorldViewProjection._11 - 1.0f;
            output.Position.y = pos.y * WorldViewProjection._22 + 1.0f;
                                      //output.Position.x = pos.x * 0.0005938243 - 1.0f;
                                      //output.Position.y = pos.y * -0.001064963 + 1.0f;
            output.Position.z = 0;
            output.Position.w = WorldViewProjection._44;
            output.Value = input.Value;

            return output;
        }

float4 PSBasicValue(VSOutput2DValue input) : COLOR
{
    return float4(1, 1, 1, 1);
}
";

		[Description("Transparent Color A=0, R=255, G=255, B=255.")]
		private const int TransparentColor = 16777215;

		/// <summary>
		/// Stores the owning chart and installs a blacklist with one adapter entry. It then turns
		/// on blacklist support, which the base class can use when it chooses an adapter.
		/// </summary>
		public ForegroundDirectXRenderer(LanneRen chart)
		{
			this._instance = chart;
			this.m_listBlacklistedAdapters = new List<BlacklistedAdapter>
			{
				new BlacklistedAdapter(5140, 140, StringTable.Get(16525))
			};
			this.SupportsAdapterBlacklist = true;
		}

		public override int GetDirectXVersion()
		{
			return 9;
		}

		/// <summary>
		/// The null and IsDisposed tests short-circuit before TestCooperativeLevel, so a missing or
		/// disposed device is never queried. A device whose cooperative level is anything other
		/// than success, such as a lost device, also reports false.
		/// </summary>
		public override bool IsDeviceValid()
		{
			return this._device != null && !this._device.IsDisposed && this._device.TestCooperativeLevel() ==
			       SharpDX.Direct3D9.ResultCode.Success;
		}

		public override bool IsBeginSceneCalled()
		{
			return this._beginSceneCalled;
		}

		public override bool IsScreenAdaptiveAntiAliasingSupported()
		{
			return this.ScreenAdaptiveAntiAliasingSupported;
		}

		public override bool IsReusingAATextureAsRenderTargetSupported()
		{
			return this.m_bReusingAATextureAsRenderTargetSupported;
		}

		public override int GetSampleLevel()
		{
			return this.SampleLevel;
		}

		public override int GetSamplerState(int sampler, ElvaRo.RenderingDefinitions.SamplerState samplerState)
		{
			return this.GetStoredSamplerState(sampler, samplerState);
		}

		/// <summary>
		/// A Mesh is disposed directly and a MeshResource goes through its helper. Any other object
		/// is left as is, but the caller's reference is cleared in every case.
		/// </summary>
		public override void DisposeObject(ref object obj)
		{
			Mesh mesh = obj as Mesh;
			if (mesh != null)
				mesh.Dispose();
			else if (obj is MeshResource)
				MeshResourceHelper.Release(ref obj);

			obj = null;
		}

		/// <summary>
		/// The base initialization runs first. Then the error list and frame count are reset, so a
		/// repeated Initialize starts with no earlier errors.
		/// </summary>
		public override bool Initialize(object owner, RenderingSettings settings)
		{
			base.Initialize(owner, settings);
			this.InitializationErrors = new List<Exception>();

			this.m_uiFrameCount = 0;
			this.m_fontsQuality = settings.FontsQuality;

			// SharpDX Configuration is static, so these settings apply to every SharpDX object in
			// the process, not just this renderer. The finalizer will release objects, while
			// object tracking stays off.
			bool useObjectLevelTracking = false;
			Configuration.EnableReleaseOnFinalizer = true;
			Configuration.EnableObjectTracking = useObjectLevelTracking;
			Configuration.EnableTrackingReleaseOnFinalizer = useObjectLevelTracking;

			// Any device creation failure is reported through this return value; the third
			// argument is passed as false here.
			bool result = this.InitializeDevice(owner, settings, false);
			return result;
		}

		/// <summary>
		/// The font cache is disposed and its reference cleared. The font buffers object is kept,
		/// but its Arial data is cleaned up and its loaded-font record emptied, so fonts count as
		/// not loaded afterwards.
		/// </summary>
		private void ResetFonts()
		{
			if (this._fontCache != null)
			{
				this._fontCache.Dispose();
				this._fontCache = null;
			}

			if (this._fontBuffers != null)
			{
				this._fontBuffers.ArialCleanup();
				this._fontBuffers.FontsAlreadyLoaded.Clear();
			}
		}

		/// <summary>
		/// Fonts are reset on every call, after the base class has handled the new size.
		/// </summary>
		public override void screenSizeChanged(float width, float height, bool force)
		{
			base.screenSizeChanged(width, height, force);
			this.ResetFonts();
		}

		/// <summary>
		/// Sets one render state constant to a single float value
		/// </summary>
		/// <param name="state">Render State enumeration specifying what render state value to set.</param>
		/// <param name="value">Value set to given render state.</param>
		public override unsafe void SetRenderState(RenderStateType state, float value)
		{
			// Direct3D 9 render states take a 32-bit integer, so the float's bits are passed
			// unchanged rather than converted. For example, 1.0f is sent as 0x3F800000
			// (1065353216), not 1.
			this._device.SetRenderState(state, *(int*) &value);
		}

		/// <summary>
		/// Sets one render state constant to a boolean value that determines whether a feature is enabled or disabled.
		/// </summary>
		/// <param name="state">Render State enumeration specifying what render state value to set.</param>
		/// <param name="value">Value set to given render state.</param>
		public override void SetRenderState(RenderStateType state, bool value)
		{
			this._device.SetRenderState(state, value);
			// When an effect is active, the Lighting switch is also copied into an effect
			// parameter so shader-based drawing sees the same setting as the fixed-function state.
			if (this.CurrentEffect != null && state == RenderStateType.Lighting)
				this.SetEffectValue(StringTable.Get(16508), value);
		}

		/// <summary>
		/// Sets one render state constant to an integer value that specifies some state value.
		/// </summary>
		/// <param name="state">Render State enumeration specifying what render state value to set.</param>
		/// <param name="value">Value set to given render state.</param>
		public override void SetRenderState(RenderStateType state, int value)
		{
			this._device.SetRenderState(state, value);
		}

		/// <summary>
		/// Set sampler texture sampler filters like filters, address mode etc.
		/// </summary>
		/// <param name="sampler">Texture sampler index</param>
		/// <param name="samplerState">Sampler type (like MagFilter, MinFilter,...)</param>
		/// <param name="value">Value for sampler</param>
		public override void SetSamplerState(int sampler, ElvaRo.RenderingDefinitions.SamplerState samplerState,
			ElvaRo.RenderingDefinitions.TextureFilter value)
		{
			// Unlike the int overload, this one records the value even when there is no device, so
			// RestoreSamplerStates can later send it to a device created afterwards.
			if (this._device != null)
				this._device.SetSamplerState(sampler, samplerState, value);

			this._samplerStates[sampler * DefaultDirectXFixedFunctionStateCount + (int) samplerState] = (int) value;
		}

		/// <summary>
		/// Set sampler texture sampler filters like filters, address mode etc.
		/// </summary>
		/// <param name="sampler">Texture sampler index</param>
		/// <param name="samplerState">Sampler type (like MagFilter, MinFilter,...)</param>
		/// <param name="value">Value for sampler</param>
		public override void SetSamplerState(int sampler, ElvaRo.RenderingDefinitions.SamplerState samplerState,
			TextureAddressType value)
		{
			// This goes through SetSamplerAddress, which neither sets nor records anything when
			// there is no device.
			this.SetSamplerAddress(sampler, samplerState, value);
		}

		/// <summary>
		/// Set sampler texture sampler filters like filters, address mode etc.
		/// </summary>
		/// <param name="sampler">Texture sampler index</param>
		/// <param name="samplerState">Sampler type (like MagFilter, MinFilter,...)</param>
		/// <param name="value">Value for sampler</param>
		public override void SetSamplerState(int sampler, ElvaRo.RenderingDefinitions.SamplerState samplerState, int value)
		{
			// With no device, nothing is recorded, so a value set at that point is not replayed
			// later.
			if (this._device == null)
				return;

			this._device.SetSamplerState(sampler, samplerState, value);
			this._samplerStates[sampler * DefaultDirectXFixedFunctionStateCount + (int) samplerState] = value;
		}

		/// <summary>
		/// True only for the three texture address axes U, V and W.
		/// </summary>
		private static bool IsAddressState(SharpDX.Direct3D9.SamplerState samplerState)
		{
			return samplerState == SharpDX.Direct3D9.SamplerState.AddressU ||
			       samplerState == SharpDX.Direct3D9.SamplerState.AddressV ||
			       samplerState == SharpDX.Direct3D9.SamplerState.AddressW;
		}

		/// <summary>
		/// Returns -1 when the slot was never set through this renderer, rather than the device's
		/// actual default.
		/// </summary>
		private int GetStoredSamplerState(int sampler, SharpDX.Direct3D9.SamplerState samplerState)
		{
			int result;

			if (!this._samplerStates.TryGetValue(sampler * DefaultDirectXFixedFunctionStateCount + (int) samplerState, out result))
				return -1;

			return result;
		}

		/// <summary>
		/// A slot that was never recorded reads as Wrap.
		/// </summary>
		private TextureAddress GetSamplerAddress(int sampler, SharpDX.Direct3D9.SamplerState samplerState)
		{
			int addressMode;
			if (!this._samplerStates.TryGetValue(sampler * DefaultDirectXFixedFunctionStateCount + (int) samplerState, out addressMode))
				return TextureAddress.Wrap;

			return (TextureAddress) addressMode;
		}

		private void SetSamplerAddress(int sampler, SharpDX.Direct3D9.SamplerState samplerState, TextureAddress value)
		{
			if (this._device == null)
				return;

			this._device.SetSamplerState(sampler, samplerState, value);
			this._samplerStates[sampler * DefaultDirectXFixedFunctionStateCount + (int) samplerState] = (int) value;
		}

		/// <summary>
		/// Decodes each key back into its sampler and state and sends the last recorded value to
		/// the current device. _device must be non-null here. Each slot is independent, so the
		/// order of the dictionary does not matter.
		/// </summary>
		private void RestoreSamplerStates()
		{
			foreach (var kvp in this._samplerStates)
			{
				this._device.SetSamplerState(kvp.Key / DefaultDirectXFixedFunctionStateCount,
					(SharpDX.Direct3D9.SamplerState) (kvp.Key % DefaultDirectXFixedFunctionStateCount), kvp.Value);
			}
		}
	}
}

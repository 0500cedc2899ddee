/*
 * Implements the DirectX 9 rendering engine for a LanneRen chart through SharpDX, as one part of a
 * partial class derived from RenderingEngineBase. The constructor stores the chart and seeds the
 * adapter blacklist, and Initialize then configures SharpDX globally and hands device creation to
 * CreateGraphicsDeviceCommon. Most of the state shared across the class is held in fields here:
 * the device, effects and their compiled streams, vertex declarations, saved and auxiliary
 * surfaces, and cached device resources. The render and sampler state setters translate the
 * engine's own enums into Direct3D 9 values and forward them to m_dxDevice. A DPI change discards
 * all cached text resources.
 */
namespace ElvaRo.RenderingEngine9
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows.Interop;
    using SharpDX.Direct3D9;
    using Line = SharpDX.Direct3D9.Line;
    using LockFlags = SharpDX.Direct3D9.LockFlags;
    using Matrix = SharpDX.Matrix;
    using UserControl = System.Windows.Forms.UserControl;
    using Image = System.Windows.Controls.Image;

    /// <summary>
    /// Rendering engine class is built to DirectX9 using management wrapper library SharpDX.
    /// </summary>
    [Description("DirectX9 Rendering engine for LanneRen.")]
    partial class RenderingEngine9
        : RenderingEngine.RenderingEngineBase
    {
        #region Attributes
        /// <summary>
        /// Chart this engine draws for; set once in the constructor and never replaced.
        /// </summary>
        readonly WPF.Charting.LanneRen m_chart = null;
        [NonSerialized()]
        Matrix m_worldTransformMatrice = new Matrix();
        [NonSerialized()]
        Matrix m_matrixView;
        /// <summary>
        /// Tracks whether m_matrixView holds an assigned value, since the struct field itself
        /// cannot show that.
        /// </summary>
        bool m_bVMSet = false;
        [NonSerialized()]
        Matrix m_matrixProjection;
        /// <summary>
        /// Tracks whether m_matrixProjection holds an assigned value.
        /// </summary>
        bool m_bPMSet = false;
        bool m_bWTSet = false;

        [NonSerialized()]
        string m_strAdapterDescription;
        [NonSerialized]
        UserControl m_parentControlWinForms = null;
        [NonSerialized]
        System.Windows.Controls.ContentControl m_parentControlWPF = null;
        Image m_imageNew = null;

        #region Shared attributes between D3
        /// <summary>
        /// Static, so the flag is shared by every engine instance in the process rather than kept
        /// per device.
        /// </summary>
        static bool m_bDirectXDLLsInitialized = false;
        [NonSerialized()]
        RenderingEngine.TextRenderingTextureCollection m_textRenderingTextureCollection;
        #endregion

        [NonSerialized]
        DirectXFontBuffers m_fontBuffers = null;

        /// <summary>
        /// Whether this device support fast vertices
        /// </summary>
        internal bool m_bFastVerticesSupported = true;

        /// <summary>
        /// Device type requested at creation; starts as Hardware.
        /// </summary>
        [NonSerialized()]
        DeviceType m_deviceType = DeviceType.Hardware;
        internal bool m_bStencilTestOnRenderTargetTextureNeedsDepthStencilSurface = false;

        bool m_bSupportTextureWrappingWhenTiled = true;
        bool m_bSeparateAlphaBlendSupported = false;

        /// <summary>
        /// A string that describes the errors from shader compilation. Include compile errors and shader version related errors.
        /// </summary>
        string m_strEffectCompileErrors;
        string m_strDxPath;

        Sprite m_spriteText = null;

        VertexDeclaration m_vdPositionPosInsColor;
        VertexDeclaration m_vdPositionPosInsColorTex;
        internal PresentParameters m_pp;

        bool m_bHardwareVertexProcessing = false;

        Sprite m_spriteTextBatch = null;
        Line m_dxLine = null;

        /// <summary>
        /// This graphics context may be used only to measure string widths and heights.
        /// Outside the RenderButtonWithText method, this should never point to backbuffer graphics context.
        /// </summary>
        System.Drawing.Graphics m_GDIMeasureOnly = null;
        /// <summary>
        /// The four constants below size the shader tables in this order: contour steps,
        /// directional lights, point lights and circle sectors.
        /// </summary>
        const int PreCompBasicEffectContourSteps = 20;
        const int PreCompBasicEffectDirectionalLightCount = 3;
        const int PreCompBasicEffectDirectionalPointOfLightCount = 3;
        const int PreCompBasicEffectDirectionalCircleSectorMaxCount = 0;
        /// <summary>
        /// Table sizes for the basic effect, in the order of the constants above: 20, 3, 3 and 0.
        /// </summary>
        int[] PreCompShaderTableAllocsBasicEffect = new int[4] { PreCompBasicEffectContourSteps,
            PreCompBasicEffectDirectionalLightCount,
            PreCompBasicEffectDirectionalPointOfLightCount,
            PreCompBasicEffectDirectionalCircleSectorMaxCount };
        /// <summary>
        /// Starts with the same four values as the basic effect table.
        /// </summary>
        int[] PreCompShaderTableAllocsBasicEffectPhong = new int[4] { PreCompBasicEffectContourSteps,
            PreCompBasicEffectDirectionalLightCount,
            PreCompBasicEffectDirectionalPointOfLightCount,
            PreCompBasicEffectDirectionalCircleSectorMaxCount };

        /// <summary>
        /// Each of the next three values is a single table size for its effect, 20 at construction.
        /// </summary>
        int PreCompShaderAllocIntensity2DEffect = 20;
        int PreCompShaderAllocPersistentIntensityEffect = 20;
        int PreCompShaderAllocMultiColorLineEffect = 20;

        Surface m_backBufferSurface = null;

        #region Color Palette
        /// <summary>
        /// DirectX9 texture which contains color data from palette table
        /// </summary>
        Texture m_paletteTexture = null;
        #endregion

        /// <summary>
        /// Vertex and index buffer locks pass no lock flags.
        /// </summary>
        const LockFlags m_vertexIndexBufferLockFlags =
      LockFlags.None;
        #region BlendModes
        /// <summary>
        /// Default blend operation.
        /// </summary>
        public const int DefaultBlendOperation = 1;
        /// <summary>
        /// Default source blend.
        /// </summary>
        [Description("Default source blend.")]
        public const int DefaultSourceBlend = 5;
        /// <summary>
        /// Default destination blend.
        /// </summary>
        [Description("Default destination blend.")]
        public const int DefaultDestinationBlend = 6;

        /// <summary>
        /// Current source and destination blend values, starting at the defaults 5 and 6.
        /// </summary>
        int m_iSourceBlend = DefaultSourceBlend;
        int m_iDestBlend = DefaultDestinationBlend;
        #endregion

        [Description("Transparent Color A=0, R=255, G=255, B=255.")]
        const int TransparentColor = 0x00FFFFFF;

        internal bool m_bRequirePowerOf2TextureSize = false;

        int m_iAntiAliasLevelCount = 0;
        #region Color Palette Definitions
        /// <summary>
        /// Starts at -1, a value no created palette texture can have as its width.
        /// </summary>
        int m_iPaletteTextureWidth = -1;
        #endregion

        #region Basic Effect
        Effect m_basicEffect = null;
        /// <summary>
        /// Table sizes stored per loaded effect, kept next to the effect and its compiled stream.
        /// </summary>
        int[] m_basicEffectTableAllocCounts = null;
        System.IO.Stream m_basicEffectFxoStream = null;

        Effect m_blurEffect = null;
        System.IO.Stream m_blurEffectFxoStream = null;

        Effect m_basicEffectPhong = null;
        System.IO.Stream m_basicEffectPhongFxoStream = null;
        int[] m_basicEffectPhongTableAllocCounts = null;

        Effect m_intensityEffect2D = null;
        System.IO.Stream m_intensityEffect2DFxoStream = null;
        int m_intensityEffectTableAllocCount = 0;

        Effect m_persistentIntensityEffect = null;
        System.IO.Stream m_persistentIntensityEffectFxoStream = null;
        int m_persistentIntensityEffectTableAllocCount = 0;

        Effect m_multiColorLineEffect = null;
        System.IO.Stream m_multiColorLineFxoStream = null;
        int m_multiColorLineEffectTableAllocCount = 0;
        #endregion

        HwndSource m_hWindowWPF = null;

        /// <summary>
        /// Starts as a 1 by 1 rectangle at the origin.
        /// </summary>
        private System.Windows.Int32Rect m_rectDirty = new System.Windows.Int32Rect(0, 0, 1, 1);

        internal bool m_bFpuPrecisionPreserved = false;
        internal int m_iMaxTextureWidth = 0;
        internal int m_iMaxTextureHeight = 0;
        private Surface m_lastRenderStartSurface = null;
        #region Effect Values Management
        /// <summary>
        /// Effect which is currently in use (has been batched in last render)
        /// </summary>
        internal Effect m_currentEffect = null;
        #endregion

        #region Vertex Structures and Vertex Declarations
        VertexDeclaration m_vdColored2DVertex = null;
        VertexDeclaration m_vdFastColored2DVertex = null;
        VertexDeclaration m_vdPalettedFastColored2DVertex = null;
        internal VertexDeclaration m_vdFastNotColored2DVertexNotTransformed = null;
        internal VertexDeclaration m_vdNotColored2DVertexNotTransformed = null;
        VertexDeclaration m_vdPositionNormalColored = null;
        VertexDeclaration m_vdPositionNormalValue = null;
        VertexDeclaration m_vdPositionColored = null;
        VertexDeclaration m_vdPositionValue = null;
        VertexDeclaration m_vdTransformedColoredTextured = null;
        VertexDeclaration m_vdPositionNormalTextured = null;
        VertexDeclaration m_vdInstanced3DRect = null;
        #endregion

        #endregion

        #region Backbuffer, GUI and Graphics Supporting Variables
        bool m_bUseIntelFixToSeparateLines = false;
        bool m_bShaderModel3Supported = false;
        Direct3D m_D3D = null;

        bool m_bIsPureDevice = false;

        internal bool m_bIsAntiAliasSupported = true;
        #endregion

        #region Vertex Buffering Attributes
        int m_iMaxVertexBufferPrimitiveCount = 0;
        [NonSerialized()]
        internal IndexBufferFormat m_indexBufferFormat = IndexBufferFormat.Format16;
        [NonSerialized()]
        internal int m_iIndexBufferMaxSize = 0;
        #endregion

        #region Instanced Rendering

        /// <summary>
        /// Vertex and pixel shader pair for polar intensity drawing, built from the HLSL in
        /// m_strIntensityPolar.
        /// </summary>
        VertexShader m_vsIntensityPolar = null;
        PixelShader m_psIntensityPolar = null;

        #endregion

        #region AntiAliasing
        Surface m_surfaceAuxRenderTarget = null;
        Surface m_surfaceAuxDepthStencil = null;

        Surface m_surfaceSaveRenderTarget = null;
        Surface m_surfaceSaveDepthStencil = null;
        #endregion

        #region Direct3D Backbuffer attributes
        IntPtr m_iPtrWnd = IntPtr.Zero;
        internal bool m_bSizeChanged = true;
        internal Device m_dxDevice = null;
        internal bool m_bDirect3DIsEx = false;
        #endregion

        #region Drawables Cache For reuse (Related to Rendering Context Loss (task dispatcher))

        /// <summary>
        /// Each lock object guards the cached resource list it is named for.
        /// </summary>
        object m_lockListDeviceTextures = new object();
        object m_lockListDeviceVertexBuffers = new object();
        object m_lockListDeviceIndexBuffers = new object();

        [NonSerialized()]
        List<RenderingEngine.TextureUVBase> m_listDevicesTextures = new List<RenderingEngine.TextureUVBase>();
        [NonSerialized()]
        List<IndexBufferExt> m_listDeviceIndexBuffers = new List<IndexBufferExt>();
        [NonSerialized()]
        List<VertexBufferExt> m_listDeviceVertexBuffers = new List<VertexBufferExt>();
        /// <summary>
        /// Lights known to the engine; the enabled directional and point counts below are kept
        /// separately from this list.
        /// </summary>
        List<Light> m_listLights = new List<Light>();
        [NonSerialized()]
        private bool m_bCreating = false;
        #endregion

        #region Lights
        private int m_iEnabledDirectionalLightCount;
        private int m_iEnabledPointLightCount;
        #endregion

        #region Event Handlers
        [NonSerialized()]
        private object m_lockCreate = new object();
        #region OnMainLoop
        /// <summary>
        /// called to update and render the next frame
        /// </summary>
        public override event EventHandler MainLoop;
        /// <summary>
        /// Raises the MainLoop event.
        /// </summary>
        protected override void OnMainLoop(EventArgs e)
        {
            // Raising with no subscribers does nothing; the same null check guards each On method
            // below.
            if (MainLoop != null)
                MainLoop(this, e);
        }
        #endregion

        #region OnDeviceCreated
        /// <summary>
        /// called after the current Direct3Ddevice has been created
        /// </summary>
        public override event EventHandler DeviceCreated;
        /// <summary>
        /// Raises the DeviceCreated event.
        /// </summary>
        protected override void OnDeviceCreated(EventArgs e)
        {
            if (DeviceCreated != null)
                DeviceCreated(this, e);
        }
        #endregion

        #region OnDeviceDestroyed
        /// <summary>
        /// called when the current Direct3Ddevice is destroyed
        /// </summary>
        public override event EventHandler DeviceDestroyed;
        /// <summary>
        /// Raises the DeviceDestroyed event.
        /// </summary>
        protected override void OnDeviceDestroyed(EventArgs e)
        {
            if (DeviceDestroyed != null)
                DeviceDestroyed(this, e);
        }
        #endregion

        #region OnDeviceLost
        /// <summary>
        /// called when the current Direct3Ddevice is lost
        /// </summary>
        public override event EventHandler DeviceLost;
        /// <summary>
        /// Raises the DeviceLost event.
        /// </summary>
        protected override void OnDeviceLost(EventArgs e)
        {
            if (DeviceLost != null)
                DeviceLost(this, e);
        }
        #endregion

        #region OnDeviceReset
        /// <summary>
        /// called after the current Direct3Ddevice was reset
        /// </summary>
        public override event EventHandler DeviceReset;

        /// <summary>
        /// Raises the DeviceReset event.
        /// </summary>
        protected override void OnDeviceReset(EventArgs e)
        {
            if (DeviceReset != null)
                DeviceReset(this, e);
        }
        #endregion

        #endregion

        /// <summary>
        /// Stores the chart, seeds the adapter blacklist with a single entry and sets the base flag
        /// m_bForceRecreateDeviceOnResize.
        /// </summary>
        public RenderingEngine9(WPF.Charting.LanneRen chart)
        {
            m_chart = chart;

            // The entry holds two numeric identifiers and a reason string; the existing comment
            // inside gives the case it covers.
            m_listBlacklistedAdapters = new List<AdapterBlacklistInfo>() { 
			    /* This blacklisting case addresses a bug for which this application used to encounter an access
			     * violation exception when nVidia PerfHUD is launched along with this application. The bug was caused
			     * by the MS Basic HW device (which is blacklisted) - it rejects shader compilations, but claims as it
			     * has succeeded.
			     */
                new AdapterBlacklistInfo(0x1414, 0x008C,
                    "MS Basic renderer reports itself as HW device, but fails to correctly function as one. This prevents possible access violation exceptions.")
            };
            m_bForceRecreateDeviceOnResize = true;
        }

        /// <summary>
        /// Reports the DirectX generation of this engine as the constant 9.
        /// </summary>
        public override int GetDirectX()
        {
            return 9;
        }

        /// <summary>
        /// True only when a device exists, is not disposed and TestCooperativeLevel returns
        /// Success, so a lost or resetting device counts as invalid.
        /// </summary>
        public override bool IsValidDevice()
        {
            return (m_dxDevice != null && !m_dxDevice.IsDisposed && m_dxDevice.TestCooperativeLevel() == ResultCode.Success);
        }

        /// <summary>
        /// Reading sampler state is reported as supported only when the device was created through
        /// the Ex interface, as recorded in m_bDirect3DIsEx.
        /// </summary>
        public override bool SupportGettingSamplerState()
        {
            return m_bDirect3DIsEx;
        }

        public override bool IsAntiAliasSupported()
        {
            return m_bIsAntiAliasSupported;
        }
        /// <summary>
        /// Returns a base class flag without checking the device.
        /// </summary>
        public override bool ReusingAATextureAsRenderTargetSupported()
        {
            return m_bReusingAATextureAsRenderTargetSupported;
        }
        public override int IndexBufferMaxSize()
        {
            return m_iIndexBufferMaxSize;
        }

        /// <summary>
        /// Casts the engine's sampler enum to the Direct3D enum and queries the device; with no
        /// device it returns -1 instead.
        /// </summary>
        public override int GetSamplerState(int slot, RenderingDefinitions.SamplerState ss)
        {
            if (m_dxDevice != null)
                return m_dxDevice.GetSamplerState(slot, (SamplerState)ss);
            else
                return -1;
        }

        /// <summary>
        /// Disposes a Direct3D Mesh directly and a DrawData3DDirectX through DisposeAndNull; any
        /// other object is only dropped, and the caller's reference always ends up null.
        /// </summary>
        public override void DisposeMesh(ref object mesh)
        {
            Mesh d = mesh as Mesh;
            if (d != null)
                d.Dispose();
            else if (mesh is DrawData3DDirectX)
                RenderingEngine.DrawData.DisposeAndNull(ref mesh);
            mesh = null;
        }

        /// <summary>
        /// Runs base initialization first, resets the per-run error list and frame counter, and
        /// then creates the device.
        /// </summary>
        public override bool Initialize(object parentControl, RenderingDefinitions.EngineInitSettings initSettings)
        {
            base.Initialize(parentControl, initSettings);

            m_InitException = new List<Exception>();
            m_uiFrameCount = 0;
            m_fontsQuality = initSettings.fontQuality;

            // Because this is false, object tracking and tracking release on finalizer are both
            // switched off together by the chained assignment below.
            bool keepDisposed = false;
            // These SharpDX settings are global, so they apply to every SharpDX object in the
            // process, not just this engine.
            SharpDX.Configuration.EnableReleaseOnFinalizer = false;

            SharpDX.Configuration.EnableObjectTracking =
            SharpDX.Configuration.EnableTrackingReleaseOnFinalizer = keepDisposed;

            // The third argument is false on this initialization path.
            return CreateGraphicsDeviceCommon(parentControl, initSettings, false);
        }

        #region Resetting Facilities for Text Rendering
        /// <summary>
        /// Disposes the text texture collection and nulls the field, while the font buffer holder
        /// is kept but emptied after its buffers are disposed.
        /// </summary>
        private void ResetTextRendering()
        {
            if (m_textRenderingTextureCollection != null)
            {
                m_textRenderingTextureCollection.Dispose();
                m_textRenderingTextureCollection = null;
            }

            if (m_fontBuffers != null)
            {
                m_fontBuffers.DisposeAll();
                m_fontBuffers.FontBuffers.Clear();
            }
        }
        /// <summary>
        /// Base DPI factors are set first, then text resources built at the previous scale are
        /// discarded.
        /// </summary>
        public override void SetDpiFactor(float dpixf, float dpiyf, bool DpiAware)
        {
            base.SetDpiFactor(dpixf, dpiyf, DpiAware);
            ResetTextRendering();
        }
        #endregion

        /// <summary>
        /// Direct3D 9 render states take 32-bit integers, so the float's bits are reinterpreted
        /// rather than converted; 1.0f is passed as 0x3F800000, not as 1.
        /// </summary>
        public override void SetRenderState(RenderingDefinitions.RenderState state, float value)
        {
            // Requires m_dxDevice to exist, as does each SetRenderState overload.
            m_dxDevice.SetRenderState((RenderState)state, BitConverter.ToInt32(BitConverter.GetBytes(value), 0));
        }

        /// <summary>
        /// Beyond setting the device state, Clipping is mirrored into the active effect's
        /// ClipEnable parameter; other states, or calls with no current effect, touch only the
        /// device.
        /// </summary>
        public override void SetRenderState(RenderingDefinitions.RenderState state, bool value)
        {
            m_dxDevice.SetRenderState((RenderState)state, value);
            if (m_currentEffect != null)
                switch (state)
                {
                    case RenderingDefinitions.RenderState.Clipping:
                        CurrentEffectSetValue("ClipEnable", value);
                        break;
                }
        }

        public override void SetRenderState(RenderingDefinitions.RenderState state, int value)
        {
            m_dxDevice.SetRenderState((RenderState)state, value);
        }

        /// <summary>
        /// Each sampler setter casts the engine enum to the matching Direct3D enum and silently
        /// skips the call when no device exists.
        /// </summary>
        public override void SetSamplerState(int sampler, RenderingDefinitions.SamplerState state, RenderingDefinitions.TextureFilter value)
        {
            if (m_dxDevice != null)
                m_dxDevice.SetSamplerState(sampler, (SamplerState)state, (TextureFilter)value);
        }

        public override void SetSamplerState(int sampler, RenderingDefinitions.SamplerState state, RenderingDefinitions.TextureAddress value)
        {
            if (m_dxDevice != null)
                m_dxDevice.SetSamplerState(sampler, (SamplerState)state, (TextureAddress)value);
        }

        /// <summary>
        /// The raw integer is passed through a TextureAddress cast before reaching the device.
        /// </summary>
        public override void SetSamplerState(int sampler, RenderingDefinitions.SamplerState state, int value)
        {
            if (m_dxDevice != null)
                m_dxDevice.SetSamplerState(sampler, (SamplerState)state, (TextureAddress)value);
        }

        #region Static variables
        /// <summary>
        /// Ratio 72/96 and its reciprocal 96/72; for example 16 * 0.75 = 12 and 12 * 1.33333333 is
        /// about 16.
        /// </summary>
        static float cEMFactor72_96 = 0.75f;
        static float cEMFactor96_72 = 1.33333333f;
        #endregion

        #region Line Intensity2D
        /// <summary>
        /// HLSL for a polar vertex shader: each input vertex's x and y are indices, turned into
        /// angle = MinAngle + x * AngleInc and amplitude = MinAmplitude + y * AmplitudeInc, then
        /// into a point Offset + amplitude * (cos, sin). Only the _11, _22 and _44 entries of
        /// WorldViewProjection are read: clip x = pos.x * _11 - 1, clip y = pos.y * _22 + 1, z = 0
        /// and w = _44. For example, with MinAngle 0 and AngleInc 0.1, x = 5 gives an angle of 0.5
        /// radians. The vertex value goes out through PSIZE1, but the pixel shader ignores it and
        /// returns opaque white.
        /// </summary>
        const string m_strIntensityPolar = @"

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
        #endregion
    }
}

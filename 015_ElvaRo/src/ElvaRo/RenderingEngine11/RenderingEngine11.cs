/*
 * Declares the state for this part of the Direct3D 11 rendering engine: the device context, render
 * target views, constant buffers, compiled vertex shader results, OIT accumulation, revealage and
 * depth textures, Direct2D and DirectWrite factories, and the blend settings for the text buffer.
 * Nearly every GPU handle carries NonSerialized, so serializing the engine leaves them out.
 * Changing QLAA reapplies antialiasing through EnableAntiAlias. The device lifecycle and main loop
 * events are raised through the protected On... overrides.
 */
using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using SharpDX;
using SharpDX.D3DCompiler;
using SharpDX.Direct2D1;
using SharpDX.Direct3D11;
using SharpDX.Direct3D;
using SharpDX.DXGI;
using SharpDX.Mathematics.Interop;
using ElvaRo.Interops;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo;
using SharpDX.Direct3D9;
using SharpDX.DirectWrite;
using ElvaRo.License;
using System.Security.Cryptography;
using Newtonsoft.Json;
using System.ComponentModel;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;

namespace ElvaRo.RenderingEngine11
{
    internal partial class RenderingEngine11 : RenderingEngine.RenderingEngineBase, RenderingDefinitions.IDebugRE
    {
        #region Variables declaration section

        #region managed runtime
        [NonSerialized] SharpDX.Direct3D11.ShaderResourceViewDescription m_textureViewDescription;
        [NonSerialized] SharpDX.Direct3D11.Texture2DDescription m_volumeBackBufferDesc;
        [NonSerialized] SharpDX.Direct3D11.SamplerState m_volumeSamplerState;
        /// <summary>
        /// With Clamp, texture coordinates outside the 0 to 1 range sample the edge texel instead
        /// of wrapping around, so a quad drawn slightly past its texture shows no texels from the
        /// opposite edge.
        /// </summary>
        [NonSerialized] const SharpDX.Direct3D11.TextureAddressMode DefaultAddressMode = SharpDX.Direct3D11.TextureAddressMode.Clamp;
        /// <summary>
        /// 16384 texels per side is the largest 2D texture size that Direct3D 11 feature level 11_0
        /// allows, which matches the single level in m_aSupportedFeatureLevels.
        /// </summary>
        [NonSerialized] const int MaximumTextureSize = 16384;
        #endregion

        #region unmanaged runtime
        // DirectX 11
        [NonSerialized] internal SharpDX.Direct3D11.DeviceContext m_context;

        [NonSerialized] internal SharpDX.Direct3D11.RenderTargetView m_renderView;
        [NonSerialized] internal SharpDX.Direct3D11.RenderTargetView m_renderViewAux;
        [NonSerialized] internal SharpDX.Direct3D11.RenderTargetView m_renderViewSave;
        [NonSerialized] RenderingDefinitions.TextureUV m_renderTarget;
        [NonSerialized] internal SharpDX.Direct3D11.SamplerState m_sampler;

        [NonSerialized] SharpDX.Direct3D11.Buffer m_constantBufferPerRender;
        [NonSerialized] SharpDX.Direct3D11.Buffer m_bufferDirectionalLights;
        [NonSerialized] SharpDX.Direct3D11.Buffer m_bufferPointLights;
        [NonSerialized] SharpDX.Direct3D11.Buffer m_materialBuffer;
        [NonSerialized] SharpDX.Direct3D11.Buffer m_constantBufferPerObject;
        [NonSerialized] SharpDX.Direct3D11.Buffer m_constantBufferPerObject3D;
        [NonSerialized] SharpDX.Direct3D11.Buffer m_constantBufferClipPlanes;
        [NonSerialized] SharpDX.Direct3D11.Buffer m_constantBufferRoundedLine;
        [NonSerialized] internal ConstantBufferPer3DObject_buffer m_bufferPerObject3D;
        [NonSerialized] ClipPlanes_buffer m_bufferClipPlanes;

        #endregion

        #region Constants

        /// <summary>
        /// AllowModeSwitch lets DXGI change the display mode to fit the back buffer when the swap
        /// chain goes full screen.
        /// </summary>
        [NonSerialized] const SharpDX.DXGI.SwapChainFlags m_defaultSwapChainFlags = SharpDX.DXGI.SwapChainFlags.AllowModeSwitch;


        #endregion

        #region Mutables


        // DirectX 11
        [NonSerialized] SharpDX.Mathematics.Interop.RawPoint m_viewPortOffset;

        [NonSerialized] internal SharpDX.DXGI.Factory m_factory;
        [NonSerialized] internal SharpDX.Direct3D11.ShaderResourceView m_textureShaderView;
        [NonSerialized] internal SharpDX.Direct3D.FeatureLevel m_featureLevel;

        /// <summary>
        /// The array holds only Level_11_0, so no lower feature level is offered wherever this list
        /// is passed.
        /// </summary>
        private static readonly SharpDX.Direct3D.FeatureLevel[] m_aSupportedFeatureLevels =
            {
                SharpDX.Direct3D.FeatureLevel.Level_11_0
            };

        /// <summary>
        /// This flag is static, so one value is shared by every engine instance in the process.
        /// </summary>
        private static bool m_bDirectXDLLsInitialized;

        internal string m_strAdapter;

        // Display mode
        [NonSerialized] private SharpDX.Direct3D11.BlendStateDescription m_blendStateDescription;
        [NonSerialized] private SharpDX.Direct3D11.BlendState m_blendState;

        // Compiled shaders
        [NonSerialized] private SharpDX.D3DCompiler.CompilationResult m_crVertexShader3D_VS;
        [NonSerialized] private SharpDX.D3DCompiler.CompilationResult m_crVertexShader3DPosColor_VS;
        [NonSerialized] private SharpDX.D3DCompiler.CompilationResult m_crVertexShader3DHairline_VS;
        [NonSerialized] private SharpDX.D3DCompiler.CompilationResult m_crVertexShader3D_VS_Material;
        [NonSerialized] private SharpDX.D3DCompiler.CompilationResult m_crVertexShader3D_VS_MaterialTex;
        [NonSerialized] private SharpDX.D3DCompiler.CompilationResult m_crVertexShader3D_VS_Volume;

        // 3D
        [NonSerialized] private SharpDX.Matrix m_matrixView;
        [NonSerialized] private SharpDX.Matrix m_matrixProjection;

        // Counting GPU inits
        internal static int m_iReTotalCount;
        /// <summary>
        /// Both counters are static and are shared by all instances, so they count across every
        /// engine and not per engine.
        /// </summary>
        internal static int m_iReCount;

        // Remember last rendered material (and check if we need to re-render it again)
        [NonSerialized] ElvaRo.RenderingEngine.RenderingEngineBase.Material m_materialLast;

        // Container class for all PS|VS
        GPURenderingStatus m_gpuRenderingStatus;

        #endregion Mutables

        #region GPU_AXIS_DRAWING
        //array for float array data, as a texture
        [NonSerialized] private SharpDX.Direct3D11.Texture2D
           m_texture2DForFloatArrayOffsetsFactorsAndColors;
        [NonSerialized] private SharpDX.Direct3D11.ShaderResourceView
           m_viewFor2DArrayForFloatArrayData;
        #endregion GPU_AXIS_DRAWING

        #region OIT_VARIABLES

        #region OIT textures to Render OIT Test
        [NonSerialized] SharpDX.Direct3D11.Texture2D m_t2AccumTexture;
        [NonSerialized] SharpDX.Direct3D11.Texture2D m_t2RevealageTexture;
        [NonSerialized] SharpDX.Direct3D11.Texture2D m_t2DepthTexture;

        [NonSerialized] SharpDX.Direct3D11.RenderTargetView m_rtvAccum;
        [NonSerialized] SharpDX.Direct3D11.RenderTargetView m_rtvRevealage;
        [NonSerialized] SharpDX.Direct3D11.RenderTargetView m_rtvDepth;

        [NonSerialized] SharpDX.Direct3D11.ShaderResourceView m_viewForAccumTexture;
        [NonSerialized] SharpDX.Direct3D11.ShaderResourceView m_viewForRevealageTexture;
        [NonSerialized] SharpDX.Direct3D11.ShaderResourceView m_viewForDepthTexture;

        [NonSerialized] SharpDX.Direct3D11.BlendStateDescription m_blendStateDescBeforeOIT;
        #endregion OIT textures to Render OIT Test

        #endregion OIT variables

        #region TIMEOUTMECHANISM
        /// <summary>
        /// Static and starting at zero, so the wait limit is shared by all instances until some
        /// code sets it.
        /// </summary>
        static int m_iMaxD3DImageWait = 0;
        public static int GpuUpdateType;
        #endregion TIMEOUTMECHANISM

        #region WATERMARK
        private string m_strEffectTechnique;
        #endregion

        #region DRAWRECTANGLE
        [NonSerialized] SharpDX.Direct3D11.Buffer m_bufferVertex_DrawRect;
        [NonSerialized] SharpDX.Direct3D11.Buffer m_bufferIndex_DrawRect;
        #endregion DRAWRECTANGLE

        #region MULTISERIES
        /// <summary>
        /// Each series takes 8 slots per vertex entry in the multi-series vertex buffers.
        /// </summary>
        const int MultiSeriesStride = 8;
        /// <summary>
        /// 4000 entries times a stride of 8 gives 32000, the smallest vertex buffer size per
        /// series.
        /// </summary>
        const int MinimumVbSizePerSeriesWithStride = 4000 * MultiSeriesStride;
        #endregion MULTISERIES

        #region OIT_OLD


        ElvaRo.RenderingDefinitions.RectangleRD m_rectOIT;

        /// <summary>
        /// Both sort arrays start as null and stay that way until they are first allocated.
        /// </summary>
        private SortData[] m_aTriangleSortDataDst = null;
        private SortData[] m_aTriangleSortDataSrc = null;
        /// <summary>
        /// Read as ARGB, 0xffffff is white with an alpha byte of zero, which makes it fully
        /// transparent, as the Description states.
        /// </summary>
        [Description("Transparent Color A=0, R=255, G=255, B=255.")]
        private const int TransparentColor = 0xffffff;
        #endregion

        #endregion managed runtime

        #region D2DRendering

        private SharpDX.Direct2D1.Factory m_d2Factory = null;
        private SharpDX.DirectWrite.Factory m_dwFactory = null;
        private SharpDX.Direct2D1.RenderTargetProperties m_d2Drtp;

        static bool m_D2DAllowed;

        const int c_TextBufferOverhead = 1;

        /// <summary>
        /// This is pi divided by 180, so multiplying degrees by it gives radians; for example, 90
        /// times c_d2r is about 1.5708.
        /// </summary>
        internal const double
        c_d2r = 0.017453292519943295;

        /// <summary>
        /// This is 180 divided by pi, the inverse of c_d2r; for example, 1.5708 times c_r2d is
        /// about 90.
        /// </summary>
        internal const double
        c_r2d = 57.295779513082323;

        /// <summary>
        /// The factor is 4/3, so a size of 12 scales to 16 and a size of 9 scales to 12.
        /// </summary>
        public const float
         c_fFontSizeFactor = 1.3333334f;

        /// <summary>
        /// The field is static, so every instance shares one value: white RGB channels with zero
        /// alpha, a fully transparent color.
        /// </summary>
        [NonSerialized] static RawColor4 c_ColorTransparent = new RawColor4(1.0f, 1.0f, 1.0f, 0);



        [NonSerialized] RenderingDefinitions.ColorRD m_TextColorBufferCurrent;

        #region TextBuffer

        const int
            c_DMT = 3000;

        [NonSerialized] SharpDX.Direct3D11.ShaderResourceViewDescription m_BufferTexViewDescription;
        [NonSerialized] SharpDX.Direct3D11.BlendStateDescription m_BufferBlendDesc;
        [NonSerialized] SharpDX.Direct3D11.BlendState m_BufferBlendStateForText;

        /// <summary>
        /// Static, so all instances share one texture description to copy when they create text
        /// buffer textures.
        /// </summary>
        static SharpDX.Direct3D11.Texture2DDescription m_D2DBufferDescTemplate;

        #endregion TextBuffer

        #endregion D2DRendering

        #region TextRendering

        [NonSerialized] System.Windows.Threading.DispatcherTimer
            m_CleanupTimer;

        #endregion TextRendering

        #region QLAA
        /// <summary>
        /// This engine always reports QLAA support, whatever the device or adapter.
        /// </summary>
        public override bool IsQLAASupported
        { get => true; }

        public override bool QLAA
        {
            get => m_bQLAA;
            // The setter does nothing when the value is unchanged, so assigning the same value
            // again does not reapply antialiasing.
            set
            {
                if (m_bQLAA != value)
                {
                    m_bQLAA = value;
                    // QLAA is passed on to EnableAntiAlias only through m_bQLAA. The argument is
                    // just whether m_AntiAliasState is anything other than Disabled, so toggling
                    // QLAA reapplies the current antialias mode and does not change it.
                    EnableAntiAlias(m_AntiAliasState != AntialiasState.Disabled ? true : false);
                }
            }
        }

        #endregion

        #region AxisAntialiasinHack
        /// <summary>
        /// Plain read and write of m_pfLineOffset, with no checks and no side effects.
        /// </summary>
        public RenderingDefinitions.PointFloat LineOffset
        {
            get => m_pfLineOffset;
            set => m_pfLineOffset = value;
        }

        #region events
        public override event System.EventHandler DeviceCreated;
        public override event System.EventHandler DeviceDestroyed;
        public override event System.EventHandler DeviceLost;
        public override event System.EventHandler DeviceReset;
        public override event System.EventHandler MainLoop;


        /// <summary>
        /// Each On... method raises its event only when it has subscribers, with this engine as the
        /// sender, so raising an event with no handlers attached is a no-op.
        /// </summary>
        protected override void OnMainLoop(EventArgs  e)
        {
            if (MainLoop != null)
                MainLoop(this, e);
        }

        protected override void OnDeviceCreated(EventArgs e)
        {
            if (DeviceCreated != null)
                DeviceCreated(this, e);
        }

        protected override void OnDeviceDestroyed(EventArgs e)
        {if (DeviceDestroyed != null)
                DeviceDestroyed(this, e);
        }

        protected override void OnDeviceLost(EventArgs e)
        {if (DeviceLost != null)
                DeviceLost(this, e);
        }

        protected override void OnDeviceReset(EventArgs e)
        {
            if (DeviceReset != null)
                DeviceReset(this, e);
        }
        #endregion
        /// <summary>
        /// Gives other classes in the assembly read access to m_lockContext, the spin lock that the
        /// rest of the engine uses around work on the context.
        /// </summary>
        internal System.Threading.SpinLock ContextLock => m_lockContext;
        #endregion
    }
}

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

namespace ElvaRo.RenderingEngine9
{
    internal partial class RenderingEngine9
    {
        [NonSerialized()]
        Matrix m_matrixView;

        bool m_bVMSet = false;

        [NonSerialized()]
        Matrix m_matrixProjection;

        bool m_bPMSet = false;

        bool m_bWTSet = false;

        [NonSerialized()]
        string m_strAdapterDescription;

        [NonSerialized]
        UserControl m_parentControlWinForms = null;

        [NonSerialized]
        dynamic m_parentControlWPF = null; // dynamic: under Mono, which has no PresentationCore, a field of a WPF type makes the engine class unloadable (ContentControl)

        dynamic m_imageNew = null; // dynamic: under Mono, which has no PresentationCore, a field of a WPF type makes the engine class unloadable (Image)

        /// <summary>
        /// This flag is static and shared by every engine instance in the process.
        /// </summary>
        static bool m_bDirectXDLLsInitialized = false;

        [NonSerialized()]
        RenderingEngine.TextRenderingTextureCollection m_textRenderingTextureCollection;

        [NonSerialized]
        DirectXFontBuffers m_fontBuffers = null;

        /// <summary>
        /// Whether this device support fast vertices
        /// </summary>
        internal bool m_bFastVerticesSupported = true;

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
        /// These four counts size the lookup tables compiled into the basic effects. Their order is
        /// contour steps, directional lights, point lights, then circle sectors, and both arrays
        /// below must keep that order.
        /// </summary>
        const int PreCompBasicEffectContourSteps = 20;

        const int PreCompBasicEffectDirectionalLightCount = 3;

        const int PreCompBasicEffectDirectionalPointOfLightCount = 3;

        /// <summary>
        /// Zero means no circle-sector table entries are allocated in the precompiled basic
        /// effects.
        /// </summary>
        const int PreCompBasicEffectDirectionalCircleSectorMaxCount = 0;

        int[] PreCompShaderTableAllocsBasicEffect = new int[4] { PreCompBasicEffectContourSteps,
            PreCompBasicEffectDirectionalLightCount,
            PreCompBasicEffectDirectionalPointOfLightCount,
            PreCompBasicEffectDirectionalCircleSectorMaxCount };

        int[] PreCompShaderTableAllocsBasicEffectPhong = new int[4] { PreCompBasicEffectContourSteps,
            PreCompBasicEffectDirectionalLightCount,
            PreCompBasicEffectDirectionalPointOfLightCount,
            PreCompBasicEffectDirectionalCircleSectorMaxCount };

        /// <summary>
        /// Table sizes for the intensity and multi-color line effects are the same as the basic
        /// effect's contour steps.
        /// </summary>
        int PreCompShaderAllocIntensity2DEffect = 20;

        int PreCompShaderAllocPersistentIntensityEffect = 20;

        int PreCompShaderAllocMultiColorLineEffect = 20;

        Surface m_backBufferSurface = null;

        /// <summary>
        /// DirectX9 texture which contains color data from palette table
        /// </summary>
        Texture m_paletteTexture = null;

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

        int m_iSourceBlend = DefaultSourceBlend;

        int m_iDestBlend = DefaultDestinationBlend;

        /// <summary>
        /// Alpha is zero and the color channels are white.
        /// </summary>
        [Description("Transparent Color A=0, R=255, G=255, B=255.")]
        const int TransparentColor = 0x00FFFFFF;

        int m_iAntiAliasLevelCount = 0;

        /// <summary>
        /// -1 marks that no palette texture has been created yet.
        /// </summary>
        int m_iPaletteTextureWidth = -1;

        Effect m_basicEffect = null;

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

        dynamic m_hWindowWPF = null; // dynamic: under Mono, which has no PresentationCore, a field of a WPF type makes the engine class unloadable (HwndSource)

        /// <summary>
        /// The dirty rectangle starts as a single pixel at the origin.
        /// </summary>
        private System.Windows.Int32Rect m_rectDirty = new System.Windows.Int32Rect(0, 0, 1, 1);

        internal bool m_bFpuPrecisionPreserved = false;

        internal int m_iMaxTextureWidth = 0;

        internal int m_iMaxTextureHeight = 0;

        private Surface m_lastRenderStartSurface = null;

        /// <summary>
        /// Effect which is currently in use (has been batched in last render)
        /// </summary>
        internal Effect m_currentEffect = null;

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

        bool m_bUseIntelFixToSeparateLines = false;

        bool m_bShaderModel3Supported = false;

        Direct3D m_D3D = null;

        bool m_bIsPureDevice = false;

        internal bool m_bIsAntiAliasSupported = true;

        int m_iMaxVertexBufferPrimitiveCount = 0;

        [NonSerialized()]
        internal int m_iIndexBufferMaxSize = 0;

        VertexShader m_vsIntensityPolar = null;

        Surface m_surfaceAuxRenderTarget = null;

        Surface m_surfaceAuxDepthStencil = null;

        Surface m_surfaceSaveRenderTarget = null;

        Surface m_surfaceSaveDepthStencil = null;

        IntPtr m_iPtrWnd = IntPtr.Zero;

        /// <summary>
        /// The engine starts as changed in size, so the first frame sizes the back buffer.
        /// </summary>
        internal bool m_bSizeChanged = true;

        internal Device m_dxDevice = null;

        internal bool m_bDirect3DIsEx = false;

        object m_lockListDeviceVertexBuffers = new object();

        object m_lockListDeviceIndexBuffers = new object();

        [NonSerialized()]
        List<RenderingEngine.TextureUVBase> m_listDevicesTextures = new List<RenderingEngine.TextureUVBase>();

        [NonSerialized()]
        List<IndexBufferExt> m_listDeviceIndexBuffers = new List<IndexBufferExt>();

        [NonSerialized()]
        List<VertexBufferExt> m_listDeviceVertexBuffers = new List<VertexBufferExt>();

        List<Light> m_listLights = new List<Light>();

        [NonSerialized()]
        private bool m_bCreating = false;

        private int m_iEnabledDirectionalLightCount;

        private int m_iEnabledPointLightCount;

        public override bool IsValidDevice()
        {
            // A device is usable only if it exists, is not disposed and its cooperative level
            // reports success. A lost device that still awaits a reset counts as invalid.
            return (m_dxDevice != null && !m_dxDevice.IsDisposed && m_dxDevice.TestCooperativeLevel() == ResultCode.Success);
        }

        public override bool Initialize(object parentControl, RenderingDefinitions.EngineInitSettings initSettings)
        {
            // The base class is set up before the engine's own fields, and the init exception list
            // is created fresh on each initialization.
            base.Initialize(parentControl, initSettings);

            m_InitException = new List<Exception>();
            m_uiFrameCount = 0;
            m_fontsQuality = initSettings.fontQuality;

            bool keepDisposed = false;
            // Finalizers must not release native COM objects, because releasing them from the
            // finalizer thread could happen after the device is gone. Disposal stays explicit.
            SharpDX.Configuration.EnableReleaseOnFinalizer = false;

            // Object tracking and tracking release on finalizer are both switched off through
            // keepDisposed, which is always false here.
            SharpDX.Configuration.EnableObjectTracking =
            SharpDX.Configuration.EnableTrackingReleaseOnFinalizer = keepDisposed;

            // Device creation is done last, so the frame counter and font quality are already set
            // when it runs.
            return CreateGraphicsDeviceCommon(parentControl, initSettings, false);
        }

        /// <summary>
        /// This disposes the cached text textures and font buffers. Text is rebuilt the next time
        /// it is drawn and uses the current settings.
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
                // The dictionary of font buffers is emptied after they are disposed, so no
                // disposed buffer is handed out again.
                m_fontBuffers.FontBuffers.Clear();
            }
        }

        /// <summary>
        /// These convert between 72 and 96 units per inch. For example, 96 × 0.75 = 72, and 72 ×
        /// 1.3333 ≈ 96.
        /// </summary>
        static float cEMFactor72_96 = 0.75f;

        static float cEMFactor96_72 = 1.33333333f;
    }
}

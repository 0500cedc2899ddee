using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using SharpDX;
using SharpDX.Direct3D11;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.Shaders11;
using ElvaRo.Common;
using System.Diagnostics;
using System.ComponentModel;
using SharpDX.Direct3D;
using Buffer = SharpDX.Direct3D11.Buffer;
using PixelShader = SharpDX.Direct3D11.PixelShader;
using VertexShader = SharpDX.Direct3D11.VertexShader;

namespace ElvaRo.RenderingEngine11
{
    internal partial class RenderingEngine11
    {
        private bool m_bQLAA = false;

        internal LinkedList<WeakReference> m_listDD = null;

        [NonSerialized]
        private SharpDX.DXGI.SwapChain m_swapChain = null;

        [NonSerialized]
        internal DepthStencilState m_stencilState = null;

        [NonSerialized]
        private RasterizerState m_rasterizerState = null;

        [NonSerialized]
        private RasterizerStateDescription m_rsDesc = new RasterizerStateDescription();

        [NonSerialized]
        private Buffer m_bufferContourPaletteEntryEndValue = null;

        [NonSerialized]
        private Buffer m_bufferContourPaletteEntryColor = null;

        [NonSerialized]
        private SharpDX.DXGI.Format m_formatBB = SharpDX.DXGI.Format.Unknown;

        [NonSerialized]
        private Texture2D m_backBuffer = null;

        [NonSerialized]
        internal Texture2D m_saveBuffer = null;

        [NonSerialized]
        internal Texture2D m_auxBuffer = null;

        [NonSerialized]
        private Texture2D m_tex2DHWNoMSWpf = null;

        [NonSerialized]
        private Texture2D m_tex2DWarpNoMSWpf = null;

        [NonSerialized]
        private SharpDX.Direct3D9.Surface m_surfaceD9Wpf = null;

        [NonSerialized]
        private SharpDX.Direct3D9.DeviceEx m_d9Device = null;

        [NonSerialized]
        private SharpDX.Direct3D9.Direct3DEx m_d9DEx = null;

        private System.Windows.Int32Rect m_rectDirtyWPF = new System.Windows.Int32Rect();

        [NonSerialized]
        internal dynamic m_hWindowWPF = null; // dynamic: under Mono, which has no PresentationCore, a field of a WPF type makes the engine class unloadable (HwndSource)

        [NonSerialized]
        private dynamic m_imageNew = null; // dynamic: under Mono, which has no PresentationCore, a field of a WPF type makes the engine class unloadable (Image)

        private bool m_bD3DImageUsed = false;

        internal long m_lMemoryDedicated = 0;

        [NonSerialized]
        private dynamic m_parentControl = null; // dynamic: under Mono, which has no PresentationCore, a field of a WPF type makes the engine class unloadable (ContentControl)

        [NonSerialized]
        ElvaRo.Common.FPSTracker m_fpsTracker = null;

        [NonSerialized]
        internal VertexShader m_vertexShaderBasicSolidColorWithNormals = null;

        [NonSerialized]
        internal VertexShader m_vertexShaderGSLine = null;

        [NonSerialized]
        internal VertexShader m_vertexShaderHairline = null;

        [NonSerialized]
        internal VertexShader m_vertexShaderMaterial3D;

        [NonSerialized]
        internal VertexShader m_vertexShaderMaterial3DTex;

        [NonSerialized]
        internal VertexShader m_vertexShaderPassThrough2DValue;

        [NonSerialized]
        internal VertexShader m_vertexShaderPassThrough2DInstanced;

        [NonSerialized]
        internal VertexShader m_vertexShaderPassThrough3DHairline;

        [NonSerialized]
        internal VertexShader m_vertexShader3DInstancedPosNormalInsColorPosSize;

        [NonSerialized]
        internal VertexShader m_vertexShader3DFor2DShapesInstanced;

        [NonSerialized]
        internal VertexShader m_vertexShaderPassThrough3DPosColor;

        [NonSerialized]
        internal VertexShader m_vertexShaderTexture2D;

        [NonSerialized]
        internal VertexShader m_vertexShaderTexture2DInstanced;

        [NonSerialized]
        internal VertexShader m_vertexShaderVSPosColor3DPasstrough;

        [NonSerialized]
        internal VertexShader m_vertexShaderVSFloatArray = null;

        [NonSerialized]
        internal VertexShader m_vertexShaderMultiSector = null;

        [NonSerialized]
        internal VertexShader m_vertexShaderOFXY = null;

        internal PixelShader  m_pixelShaderMaterial3D = null;

        [NonSerialized]
        internal PixelShader m_pixelShaderMaterial3DTex = null;

        [NonSerialized]
        internal PixelShader m_pixelShaderVolumeFirstPass = null;

        [NonSerialized]
        internal VertexShader m_vertexShaderVolume = null;

        [NonSerialized]
        internal PixelShader  m_pixelShaderPassThrough2DValue;

        [NonSerialized]
        internal PixelShader  m_pixelShaderPassThrough3D;

        [NonSerialized]
        internal PixelShader  m_pixelShaderTexture2D;

        [NonSerialized]
        internal PixelShader m_pixelShaderTexture2DPaletted;

        [NonSerialized]
        internal PixelShader m_pixelShaderTexture3D;

        [NonSerialized]
        internal PixelShader  m_pixelShaderClipAndColor3D;

        [NonSerialized]
        internal PixelShader m_pixelShaderPSFloatArray = null;

        [NonSerialized]
        internal PixelShader m_pixelShaderBlendOutput = null;

        [NonSerialized]
        internal PixelShader m_pixelShaderBlendOutputAA = null;

        [NonSerialized]
        internal GeometryShader  m_geometryShaderParticle;

        [NonSerialized]
        internal GeometryShader  m_geometryShaderValue = null;

        [NonSerialized]
        internal GeometryShader  m_geometryShaderLineList;

        [NonSerialized]
        internal GeometryShader m_geometryShaderLineListRounded;

        [NonSerialized]
        internal GeometryShader m_geometryShaderLineListBeginRounded;

        [NonSerialized]
        internal GeometryShader  m_geometryShaderLineListValue;

        [NonSerialized]
        internal GeometryShader  m_geometryShaderLineListRoundedValue;

        [NonSerialized]
        internal GeometryShader  m_geometryShader3DPointToRect2D;

        [NonSerialized]
        internal GeometryShader m_geometryShaderLineListFloatArray = null;

        [NonSerialized]
        internal GeometryShader  m_geometryShaderLineListClamped;

        // Created shaders are compiled using these compilation results.
        [NonSerialized]
        private SharpDX.D3DCompiler.CompilationResult m_crVertexShader_VS;

        [NonSerialized]
        private SharpDX.D3DCompiler.CompilationResult m_crVertexShader_VSGSLine;

        [NonSerialized]
        private SharpDX.D3DCompiler.CompilationResult m_crVertexShaderValue_VS;

        [NonSerialized]
        private SharpDX.D3DCompiler.CompilationResult m_crVertexShader_VSInstanced;

        [NonSerialized]
        private SharpDX.D3DCompiler.CompilationResult m_crVertexShader_VSInstanced3D;

        [NonSerialized]
        private SharpDX.D3DCompiler.CompilationResult m_crVertexShader_VSInstanced3DFor2DShapes;

        [NonSerialized]
        private SharpDX.D3DCompiler.CompilationResult m_crVertexShader_VSTexture;

        [NonSerialized]
        private SharpDX.D3DCompiler.CompilationResult m_crVertexShader_VSTextureInstanced;

        [NonSerialized]
        private SharpDX.D3DCompiler.CompilationResult m_crVertexShader_VSPosColor3DPasstrough;

        [NonSerialized]
        private SharpDX.D3DCompiler.CompilationResult m_crPixelShader_PS;

        [NonSerialized]
        private SharpDX.D3DCompiler.CompilationResult m_crPixelShader3D_PS;

        [NonSerialized]
        private SharpDX.D3DCompiler.CompilationResult m_crPixelShader3D_PS_Material;

        [NonSerialized]
        private SharpDX.D3DCompiler.CompilationResult m_crPixelShader3D_PS_MaterialTex;

        [NonSerialized]
        private SharpDX.D3DCompiler.CompilationResult m_crPixelShader3DClipAndColor;

        [NonSerialized]
        private SharpDX.D3DCompiler.CompilationResult m_crPixelShaderFloatArray = null;

        [NonSerialized]
        private SharpDX.D3DCompiler.CompilationResult m_crVertexShaderFloatArray = null;

        [NonSerialized]
        private SharpDX.D3DCompiler.CompilationResult m_crVertexShaderMultiSector = null;

        [NonSerialized]
        private SharpDX.D3DCompiler.CompilationResult m_crVertexShaderOFXY = null;

        //Advanced window effect sub shaders
        [NonSerialized]
        private SharpDX.D3DCompiler.CompilationResult m_crPixelShaderBlendOutput = null;

        [NonSerialized]
        private SharpDX.D3DCompiler.CompilationResult m_crPixelShaderBlendOutputAA = null;

        [NonSerialized]
        private SharpDX.D3DCompiler.CompilationResult m_crPixelShader_PSTexture;

        [NonSerialized]
        private SharpDX.D3DCompiler.CompilationResult m_crPixelShader_PSTexturePaletted;

        [NonSerialized]
        private SharpDX.D3DCompiler.CompilationResult m_crPixelShaderValue_PS;

        [NonSerialized]
        private SharpDX.D3DCompiler.CompilationResult m_crGeometryShaderParticle;

        [NonSerialized]
        private SharpDX.D3DCompiler.CompilationResult m_crGeometryShaderValue;

        [NonSerialized]
        private SharpDX.D3DCompiler.CompilationResult m_crGeometryShaderLineList;

        [NonSerialized]
        private SharpDX.D3DCompiler.CompilationResult m_crGeometryShaderLineListRounded;

        [NonSerialized]
        private SharpDX.D3DCompiler.CompilationResult m_crGeometryShaderLineListBeginRounded;

        [NonSerialized]
        private SharpDX.D3DCompiler.CompilationResult m_crGeometryShaderLineListValue;

        [NonSerialized]
        private SharpDX.D3DCompiler.CompilationResult m_crGeometryShaderLineListRoundedValue;

        [NonSerialized]
        private SharpDX.D3DCompiler.CompilationResult m_crGeometryShader3DPointToRect2D;

        [NonSerialized]
        private SharpDX.D3DCompiler.CompilationResult m_crGeometryShaderLineListFloatArray = null;

        // Used to pass vertex data to the vertex shader (version using position color data).
        [NonSerialized]
        private InputLayout m_inputLayoutPositionColor;

        // Default
        

        [NonSerialized]
        private InputLayout m_inputLayoutVSTexture;

        [NonSerialized]
        private InputLayout m_inputLayoutVSTextureInstanced;

        [NonSerialized]
        private InputLayout m_inputLayoutVSPosValue;

        [NonSerialized]
        private InputLayout m_inputLayoutVSPosColor;

        // POSITION | COLOR | BACKFACECULL | NORMALS | MATRIXES | LIGHT

        [NonSerialized]
        private InputLayout m_inputLayoutVSPosColorInstanced;

        // POSITION | COLOR | BACKFACECULL | NORMALS | MATRIXES | LIGHT

        [NonSerialized]
        private InputLayout m_inputLayoutVSPosNormalColorTexInstanced3D;

        [NonSerialized]
        private InputLayout m_inputLayoutVSPosColorInstanced3DFor2DShapes;

        [NonSerialized]
        private InputLayout m_inputLayoutVSPos3DWithNormalColor;

        [NonSerialized]
        private InputLayout m_inputLayoutVSPos3DWithNormalValue;

        [NonSerialized]
        private InputLayout m_inputLayoutVSPos3DWithValue;

        [NonSerialized]
        private InputLayout m_inputLayoutVSPos3DColor;

        // POSITION | NORMALS| COLOR | BACKFACECULL | MATRIXES | CLIP

        [NonSerialized]
        private InputLayout m_inputLayoutVSPos3DColorTexture;

        // POSITION | NEWPOSITION | NORMAL | COLOR | BACKFACECULL | MATRIXES | CLIP
        
        [NonSerialized]
        private InputLayout m_inputLayoutVSHairline;

        [NonSerialized]
        private InputLayout m_inputLayoutVSVolume;

        [NonSerialized]
        private InputLayout m_inputLayoutFloat = null;

        [NonSerialized]
        private InputLayout m_inputLayoutFloatPoint = null;

        [NonSerialized]
        private Texture2D m_stencilTexture = null;

        [NonSerialized]
        private ShaderEffectBase m_currentEffect = null;

        [NonSerialized]
        private ShaderEffectBase m_effectBasic = null;

        [NonSerialized]
        private ShaderEffectBase m_effectBasicSolidColor = null;

        [NonSerialized]
        private ShaderEffectBase m_effectIntensity = null;

        [NonSerialized]
        private ShaderEffectBase m_effectMultiColorLine = null;

        [NonSerialized]
        private ShaderEffectBase m_effectBlurEdgeDetect = null;

        [NonSerialized]
        private ShaderEffectBase m_effectBlurMultiplyAlpha = null;

        [NonSerialized]
        private ShaderEffectBase m_effectPersistenceIntensityDecode = null;

        [NonSerialized]
        private ShaderEffectBase m_effectPersistenceIntensityEncode = null;

        [NonSerialized]
        private EffectFlags m_effectFlagCurrent = EffectFlags.NONE;

        int m_iEffectInUse = 0;

        private bool m_bVMSet = false;

        private bool m_bPMSet = false;

        private bool m_bMaterialShadersInitialized = false;

        private bool m_bDisposed = false;

        private bool m_bMaterialEnabled = false;

        private int   m_i3DClipPlaneMask = 0;

        [NonSerialized]
        internal TextureUV m_textureToRender = null;

        private DrawData11 m_ddDrawCheckBox = null;

        private DrawData11 m_ddDrawMapTexture = null;

        private DrawData11 m_ddDrawTexture1 = null;

        private DrawData11 m_ddDrawTextureMirror = null;

        private DrawData11 m_ddVertexAndIndexBuffer = null;

        [NonSerialized]
        private Query m_queryGPURendering = null;

        [NonSerialized]
        private System.Windows.Threading.Dispatcher m_UpkeepDispatcher = null;

        [NonSerialized]
        private InputLayout m_lastInputLayout = null;

        private ConstPerObjectData m_lastConstantBufferPerObjectData = new ConstPerObjectData();

        [NonSerialized]
        internal VertexShader m_lastVertexShader = null;

        [NonSerialized]
        private GeometryShader m_lastGS = null;

        [NonSerialized]
        private BlendState m_lastBlendState = null;

        private bool    m_bInTextureDispose = false;

        private DrawData11 m_drawDataDrawRotatedBorder = null;

        private DrawData11 m_ddDrawRotatedTexturedRect = null;

        private dynamic m_writableBitmap = null; // dynamic: under Mono, which has no PresentationCore, a field of a WPF type makes the engine class unloadable (WriteableBitmap)

        private SharpDX.DXGI.Adapter m_adapterCurrent = null;

        private int m_InitCount = 0;

        private int     m_iLastBBCount = 0;

        private SharpDX.Direct2D1.RenderTarget m_d2dRenderTarget = null;

        private bool    m_d2dInitOk = false;

        private bool    m_bHasD2D1 = false;

        private int m_iCreateRenderTargetD2DIndex = 0;

        [NonSerialized]
        private SharpDX.Direct2D1.SolidColorBrush m_brushWhite = null;

        [NonSerialized]
        private SharpDX.Direct3D11.PixelShader m_pixelShaderText = null;

        [NonSerialized]
        private SharpDX.Direct3D11.SamplerState m_TextBufferSampler = null;

        [NonSerialized]
        private SharpDX.Direct3D11.Buffer m_TextColorBuffer = null;

        [NonSerialized]
        private TextureVector2[] m_BufferVertices = null;

        [NonSerialized]
        private SharpDX.Direct2D1.SolidColorBrush m_TextBrush = null;

        private int CacheHit = 0;

        private int CacheMiss = 0;

        private int CacheTotal = 0;

        private bool m_Open = false;
    }
}

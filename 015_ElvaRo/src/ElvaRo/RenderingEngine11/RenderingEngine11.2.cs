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
    internal partial class RenderingEngine11 : RenderingEngineBase, IDebugRE
    {
        [NonSerialized]
        List<ShaderEffectBase> m_listShaderEffects = new List<ShaderEffectBase>();

        private bool m_bQLAA = false;

        [NonSerialized]
        PointFloat m_pfLineOffset = new PointFloat(0.5f, 0.5f);

        internal LinkedList<WeakReference> m_listDD = null;

        private int m_iRenderTarget = -1;

        [NonSerialized]
        private int m_iRenderTargetBeforeSave = -1;

        private int m_iSaveSurfaceId = -1;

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

        private int   currentContourPaletteEntryCount = 21;

        [NonSerialized]
        internal Device m_device = null;

        [NonSerialized]
        private SharpDX.DXGI.SampleDescription m_sdBBSampleDescriptor =  new SharpDX.DXGI.SampleDescription(0, 0);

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
        internal System.Windows.Interop.HwndSource m_hWindowWPF = null;

        [NonSerialized]
        internal IntPtr m_hWindowWPFHandle = IntPtr.Zero;

        [NonSerialized]
        private System.Windows.Controls.Image m_imageNew = null;

        private bool m_bD3DImageUsed = false;

        internal bool m_bHardwareDevice = false;

        [NonSerialized]
        internal ElvaRo.WPF.Charting.GPUPreference m_gpuPrefence = ElvaRo.WPF.Charting.GPUPreference.PreferHighPerformanceGraphics;

        internal long m_lMemoryDedicated = 0;

        [NonSerialized]
        private System.Windows.Controls.ContentControl m_parentControl = null;

        [NonSerialized]
        internal bool m_bAntiAliasSupported = true;

        internal bool   m_bSizeChanged = true;

        bool    m_bBlendStateChanged = true;
        bool    m_bRasterizerStateChanged = true;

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
        internal VertexShader m_vertexShaderPassThrough2D;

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

        [NonSerialized]
        internal VertexShader m_vertexShaderPatternedLine = null;


        internal PixelShader  m_pixelShaderMaterial3D = null;

        [NonSerialized]
        internal PixelShader m_pixelShaderMaterial3DTex = null;

        [NonSerialized]
        internal PixelShader m_pixelShaderVolumeFirstPass = null;

        [NonSerialized]
        internal PixelShader[] m_pixelShaderVolumeSecondPass = new PixelShader[3];

        [NonSerialized]
        internal VertexShader m_vertexShaderVolume = null;


        [NonSerialized]
        internal PixelShader  m_pixelShaderPassThrough2D;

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
        internal PixelShader m_pixelShaderPatternedLine = null;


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

        [NonSerialized]
        private SharpDX.D3DCompiler.CompilationResult m_crVertexShaderPatternedLine = null;

        [NonSerialized]
        private SharpDX.D3DCompiler.CompilationResult m_crPixelShaderPatternedLine = null;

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
        private InputLayout m_inputLayoutPositionColor;         // Default
        

        [NonSerialized]
        private InputLayout m_inputLayoutVSTexture;

        [NonSerialized]
        private InputLayout m_inputLayoutVSTextureInstanced;

        [NonSerialized]
        private InputLayout m_inputLayoutVSPosValue;

        [NonSerialized]
        private InputLayout m_inputLayoutVSPosColor;            // POSITION | COLOR | BACKFACECULL | NORMALS | MATRIXES | LIGHT

        [NonSerialized]
        private InputLayout m_inputLayoutVSPosColorInstanced;   // POSITION | COLOR | BACKFACECULL | NORMALS | MATRIXES | LIGHT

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
        private InputLayout m_inputLayoutVSPos3DColor;         // POSITION | NORMALS| COLOR | BACKFACECULL | MATRIXES | CLIP

        [NonSerialized]
        private InputLayout m_inputLayoutVSPos3DColorTexture;   // POSITION | NEWPOSITION | NORMAL | COLOR | BACKFACECULL | MATRIXES | CLIP
        
        [NonSerialized]
        private InputLayout m_inputLayoutVSHairline;


        [NonSerialized]
        private InputLayout m_inputLayoutVSVolume;

        [NonSerialized]
        private InputLayout m_inputLayoutFloat = null;

        [NonSerialized]
        private InputLayout m_inputLayoutFloatPoint = null;
                
        [NonSerialized]
        private InputLayout m_inputLayoutPatternedLine = null;




        [NonSerialized]
        private Texture2D m_stencilTexture = null;

        [NonSerialized]
        private DepthStencilView m_stencilView = null;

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

        [NonSerialized]
        private SharpDX.Matrix m_worldMatrix = SharpDX.Matrix.Identity;

        private bool m_bVMSet = false;
        private bool m_bPMSet = false;

        private int m_iContourStepCount = 21;

        private int m_iDirLightCount = 1;
        private int m_iPointLightCount = 1;

        private int m_iCircleSectorsCount = 32;

        private int m_iPrevCSC = -1;
        private int m_iPrevDLC = -1;
        private int m_iPrevPLC = -1;

        private bool m_bMaterialShadersInitialized = false;
        
        [NonSerialized]
        private ElvaRo.WPF.Charting.RDLight3DList m_listLights = new ElvaRo.WPF.Charting.RDLight3DList();
        
        internal int m_iID = -1;

        private bool m_bDisposed = false;
        private bool m_bDisposing = false;

        private bool m_bMaterialEnabled = false;
        private bool m_bSpecularEnabled = true;

        private int   m_i3DClipPlaneMask = 0;

        private bool m_debugStopOnBreaks = false;

        [NonSerialized]
        internal TextureUV m_textureToRender = null;

        private DrawData11 m_ddDrawCheckBox = null;
        private DrawData11 m_ddDrawMapTexture = null;
        private DrawData11 m_ddDrawTexture1 = null;
        private DrawData11 m_ddDrawTextureMirror = null;
        private DrawData11 m_ddVertexAndIndexBuffer = null;

        private System.Threading.SpinLock m_lockTextureDispose = new System.Threading.SpinLock(false);

        [NonSerialized]
        ElvaRo.Common.FPSCounter m_FpsCounter = new ElvaRo.Common.FPSCounter();

        private BufferHandler m_Buffers = null;

        [NonSerialized]
        private Query m_queryGPURendering = null;

        private bool m_bGPURunning = true;
        private bool m_bGSLineRendering = true;
        private bool m_bForceLineBeginJoint = false;
        private System.Threading.SpinLock m_lockContext = new System.Threading.SpinLock();

        [NonSerialized]
        private System.Windows.Threading.Dispatcher m_UpkeepDispatcher = null;

        #region renderstate caching

        private float m_fLastRoundedLineLineWidth = -1;

        [NonSerialized]
        private PrimitiveTopology m_lastPrimitiveTopology = PrimitiveTopology.Undefined;

        [NonSerialized]
        private InputLayout m_lastInputLayout = null;

        [NonSerialized]
        private RectangleRD m_lastClipRect = new RectangleRD(0, 0, -1, -1);

        private ConstPerObjectData m_lastConstantBufferPerObjectData = new ConstPerObjectData();

        [NonSerialized]
        internal VertexShader m_lastVertexShader = null;

        [NonSerialized]
        internal PixelShader m_lastPixelShader = null;

        [NonSerialized]
        private GeometryShader m_lastGS = null;

        [NonSerialized]
        private SamplerState m_lastSamplerState = null;

        [NonSerialized]
        private BlendState m_lastBlendState = null;

        [NonSerialized]
        private bool m_bOITInit = true;
        #endregion

        private int m_iRenderTargetTextureIndex = 0;
        private int m_iCreateTextureIndex = 0;

        private bool    m_bInTextureDispose = false;

        private DrawData11 m_drawDataDrawRotatedBorder = null;
        private DrawData11 m_ddDrawRotatedTexturedRect = null;

        private int m_iConvertMSTextureToSSTextureIndex = 0;

        private System.Windows.Media.Imaging.WriteableBitmap m_writableBitmap = null;

        private System.Diagnostics.Stopwatch m_stopWatch = new System.Diagnostics.Stopwatch();

        private int m_iIndexBMData = 0;

        private SharpDX.DXGI.Adapter m_adapterCurrent = null;

        private int m_InitCount = 0;

        private int     m_iSetRenderTargetIndex = 0;

        private IntPtr  m_bbNativePointer = IntPtr.Zero;

        private int     m_iCreateBackBufferIndex = 0;

        private int     m_iCreateBufferIndex = 0;

        private List<List<SortData>>    m_listSortedBuckets = null;

        private int     m_iLastBBCount = 0;

        #region Direct2d vars

        private SharpDX.Direct2D1.RenderTarget m_d2dRenderTarget = null;

        private bool    m_d2dInitOk = false;

        private bool    m_d2dUsable = m_D2DAllowed;

        private bool    m_bD2DEnabled = true;

        private bool    m_bHasD2D1 = false;
        
        protected SharpDX.Size2F m_sizeTextDPI = new SharpDX.Size2F(96, 96);
        protected PointFloat m_sizeTextDpiFactor = new PointFloat(1f, 1f);

        private int m_iCreateRenderTargetD2DIndex = 0;

        #endregion

        private bool m_bUseD3DImage = true;
        private bool m_bUseD3DImageUI = true;


    #region Text rendering  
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

        // performance counters: hit/miss
        [NonSerialized]
        internal long m_lTextFormatsHits = 0;
        [NonSerialized]
        internal long m_lTextFormatsMisses = 0;

        // text formats cache
        [NonSerialized]
        private Dictionary<SharedFont, SharpDX.DirectWrite.TextFormat> m_TextFormats = new Dictionary<SharedFont, SharpDX.DirectWrite.TextFormat>();

        [NonSerialized]
        private Dictionary<TextSettings, TextBuffer> m_TextBuffers = new Dictionary<TextSettings, TextBuffer>(new TextSettingsComparer());

        [NonSerialized]
        private System.Threading.SpinLock m_TextBuffersLock = new System.Threading.SpinLock(true);

        // Text cache: purge buffers not used for x frames.    
        private uint m_TextCacheLifetime = 30;

        [NonSerialized]
        private SharpDX.Direct2D1.SolidColorBrush m_TextBrush = null;
    
        [NonSerialized]
        private TextEngine m_TextEngine = TextEngine.None;
    #endregion
        private int CacheHit = 0;
        private int CacheMiss = 0;
        private int CacheTotal = 0;

        private bool m_Open = false;

        //Our render thread dispatcher uses its own message pump; ignore `System.Windows.Threading.DispatcherPriority.Input` suggestion
    #pragma warning disable 4014


        public RenderingEngine11()
        {
            { // Init worker thread

                m_listBlacklistedAdapters = new List<AdapterBlacklistInfo>();

                var dispatcherReadyEvent = new System.Threading.ManualResetEvent(false);
                var t = new System.Threading.Thread(() =>
                {
                    m_UpkeepDispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
                    dispatcherReadyEvent.Set();
                    System.Windows.Threading.Dispatcher.Run();
                });
                t.IsBackground = true;
                t.Start();

                var waitReady = dispatcherReadyEvent.WaitOne(20000);

                if (!waitReady)
                {
                    throw new Exception("Failed to initialize worker thread");
                }

                dispatcherReadyEvent.Dispose();

            }

            m_Buffers = null;

            m_iID = m_iReTotalCount++;

            m_iReCount++;

            m_uiAntiAliasFactor = 32;

            System.Diagnostics.Debug.WriteLine("{0} Create DirectX 11 id  {1}", DateTime.Now.ToString(), m_iID);
        
        }

        #region destructor

        protected override void Dispose(bool disposing)
        {
            m_bDisposing = true;

            if (disposing)
            {
                System.Diagnostics.Debug.WriteLine("{0} Dispose DirectX 11 id  {1}", DateTime.Now.ToString(), m_iID);

                if (m_bDisposed)
                    System.Diagnostics.Debug.WriteLine("Disposing already disposed DX11 engine!");

                if (m_UpkeepDispatcher != null)
                { // Shutdown upkeep thread
                    m_UpkeepDispatcher.BeginInvokeShutdown(System.Windows.Threading.DispatcherPriority.Render);
                    var t = Environment.TickCount;
                    while (!m_UpkeepDispatcher.HasShutdownFinished)
                    {
                        System.Threading.Thread.Sleep(10);
                        if (t + c_DMT < Environment.TickCount)
                        {
                            EmitEngineMessage(
                                ElvaRo.WPF.Charting.MessageSeverity.Warning,
                                ElvaRo.WPF.Charting.EngineMessageType.WorkerThreadShutdownFailure,
                                "Engine warning",
                                "Failed to properly shutdown worker thread. This might result in unexpected behavior and/or memory leaks.",
                                this,
                                this,
                                DateTime.Now
                                );

                            break;
                        }
                    }

                    m_UpkeepDispatcher = null;
                }

                DisposeObjects();

                if (m_listDD != null)
                {
                    lock (m_listDD)
                    {
                        while (m_listDD.Last != null)
                        {
                            LinkedListNode<WeakReference> nodeLast = m_listDD.Last;
                            WeakReference wrfDD = nodeLast.Value;

                            if (wrfDD.IsAlive && wrfDD.Target != null)
                            {
                                if (!(wrfDD.Target is DrawData11))
                                {
                                    System.Diagnostics.Debug.WriteLine("Non disposed NON DD11 item on DD11 list of RE11!");
                                }

                                (wrfDD.Target as DrawData).PrintDebugStacks();

                                System.Diagnostics.Debug.WriteLine("Non disposed DD11 item on DD11 list of RE11 at Dipose()!");
                                (wrfDD.Target as DrawData11).Dispose();

                                wrfDD.Target = null;
                            }
                            else
                            {
                                m_listDD.RemoveLast();
                            }
                        }

                        m_listDD.Clear();

                    }
                }
            }

            m_Buffers = null;
            m_parentControl = null;
            m_UpkeepDispatcher = null;
            m_hWindowWPFHandle = IntPtr.Zero;
            m_pixelShaderVolumeFirstPass  = null;
            m_inputLayoutVSVolume = null;
            m_volumeSamplerState = null;
            m_vertexShaderVolume = null;
            m_volumeSamplerState = null;
            m_vertexShaderVolume = null;
            m_renderView = null;
            m_formatBB = SharpDX.DXGI.Format.Unknown;
            m_uiFrameCount = 0;
            m_lFrameCountFailed = 0;
            m_listDD = null;

            if (!m_bDisposed)
            {
                m_iReCount--;
            }

            m_FpsCounter = null;
            m_fpsTracker = null;
            m_bbNativePointer = IntPtr.Zero;

            base.Dispose(disposing);

            m_bDisposed = true;
        }
        #endregion

#pragma warning restore 4014

        #region drawxy


        public override void InitializeXYDraw()
        {
            UpdateProjectionMatrix(m_iBackBufferW, m_iBackBufferH);

            UpdateConstantBufferPerRender();

            if (m_lastGS != null)
            {
                m_context.GeometryShader.Set(null);
                m_lastGS = null;
            }
        }


        #endregion



        #region Platform Specific Implementation

        // Check helper for DoBackBuffer()
        private bool IsRenderBufferValid(SharpDX.Direct3D11.Texture2D buffer, int width, int height)
        {
            return buffer != null && !buffer.IsDisposed && buffer.Description.Width == width && buffer.Description.Height == height;
        }

#if DEBUG
        [Conditional("DEBUG")]
        private void UpdateTextureDebugName(SharpDX.Direct3D11.Texture2D buffer, string name){
        }
        [Conditional("DEBUG")]
        private void UpdateTextureDebugName(TextureUV buffer, string name)
        {
        }
#else
        private void UpdateTextureDebugName(SharpDX.Direct3D11.Texture2D buffer, string name) {}
        private void UpdateTextureDebugName(TextureUV buffer, string name) { }
#endif // DEBUG

        #endregion

    }
}

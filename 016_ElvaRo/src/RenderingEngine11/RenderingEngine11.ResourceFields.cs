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
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo;
using SharpDX.Direct3D9;
using SharpDX.DirectWrite;
using System.Security.Cryptography;
using System.ComponentModel;
using System.Windows.Forms;

namespace ElvaRo.RenderingEngine11
{
    internal partial class RenderingEngine11
    {
        [NonSerialized] SharpDX.Direct3D11.ShaderResourceViewDescription m_textureViewDescription;

        [NonSerialized] SharpDX.Direct3D11.Texture2DDescription m_volumeBackBufferDesc;

        [NonSerialized] SharpDX.Direct3D11.SamplerState m_volumeSamplerState;

        /// <summary>
        /// 16384 is the largest 2D texture dimension Direct3D 11 allows at feature level 11_0, the
        /// only level requested below.
        /// </summary>
        [NonSerialized] const int MaximumTextureSize = 16384;

        [NonSerialized] internal SharpDX.Direct3D11.RenderTargetView m_renderViewAux;

        [NonSerialized] internal SharpDX.Direct3D11.RenderTargetView m_renderViewSave;

        [NonSerialized] SharpDX.Direct3D11.Buffer m_bufferDirectionalLights;

        [NonSerialized] SharpDX.Direct3D11.Buffer m_bufferPointLights;

        [NonSerialized] SharpDX.Direct3D11.Buffer m_materialBuffer;

        [NonSerialized] SharpDX.Direct3D11.Buffer m_constantBufferPerObject3D;

        [NonSerialized] SharpDX.Direct3D11.Buffer m_constantBufferClipPlanes;

        [NonSerialized] ClipPlanes_buffer m_bufferClipPlanes;

        // DirectX 11
        [NonSerialized] SharpDX.Mathematics.Interop.RawPoint m_viewPortOffset;

        [NonSerialized] internal SharpDX.DXGI.Factory m_factory;

        [NonSerialized] internal SharpDX.Direct3D11.ShaderResourceView m_textureShaderView;

        [NonSerialized] internal SharpDX.Direct3D.FeatureLevel m_featureLevel;

        /// <summary>
        /// Only feature level 11_0 is offered, so the shader and texture limits here can assume it.
        /// </summary>
        private static readonly SharpDX.Direct3D.FeatureLevel[] m_aSupportedFeatureLevels =
            {
                SharpDX.Direct3D.FeatureLevel.Level_11_0
            };

        /// <summary>
        /// Static, so the DirectX libraries are set up once per process, not once per engine.
        /// </summary>
        private static bool m_bDirectXDLLsInitialized;

        internal string m_strAdapter;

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

        internal static int m_iReCount;

        // Remember last rendered material (and check if we need to re-render it again)
        [NonSerialized] ElvaRo.RenderingEngine.RenderingEngineBase.Material m_materialLast;

        // Container class for all PS|VS
        GPURenderingStatus m_gpuRenderingStatus;

        //array for float array data, as a texture
        [NonSerialized] private SharpDX.Direct3D11.Texture2D
           m_texture2DForFloatArrayOffsetsFactorsAndColors;

        [NonSerialized] private SharpDX.Direct3D11.ShaderResourceView
           m_viewFor2DArrayForFloatArrayData;

        /// <summary>
        /// Static, so every instance shares this wait limit.
        /// </summary>
        static int m_iMaxD3DImageWait = 0;

        public static int GpuUpdateType;

        private string m_strEffectTechnique;

        [NonSerialized] SharpDX.Direct3D11.Buffer m_bufferVertex_DrawRect;

        [NonSerialized] SharpDX.Direct3D11.Buffer m_bufferIndex_DrawRect;

        const int MultiSeriesStride = 8;

        /// <summary>
        /// Minimum vertex buffer size for multi-series data: 4000 * 8 = 32000.
        /// </summary>
        const int MinimumVbSizePerSeriesWithStride = 4000 * MultiSeriesStride;

        private SortData[] m_aTriangleSortDataDst = null;

        private SortData[] m_aTriangleSortDataSrc = null;

        [Description("Transparent Color A=0, R=255, G=255, B=255.")]
        private const int TransparentColor = 0xffffff;

        private SharpDX.Direct2D1.Factory m_d2Factory = null;

        private SharpDX.DirectWrite.Factory m_dwFactory = null;

        private SharpDX.Direct2D1.RenderTargetProperties m_d2Drtp;

        /// <summary>
        /// Static, so allowing Direct2D applies to all engines at once.
        /// </summary>
        static bool m_D2DAllowed;

        /// <summary>
        /// Equals 4/3, so a size of 12 scales to 16.
        /// </summary>
        public const float
         c_fFontSizeFactor = 1.3333334f;

        /// <summary>
        /// White with zero alpha, so clearing to it leaves pixels fully transparent.
        /// </summary>
        [NonSerialized] static RawColor4 c_ColorTransparent = new RawColor4(1.0f, 1.0f, 1.0f, 0);

        const int
            c_DMT = 3000;

        [NonSerialized] SharpDX.Direct3D11.ShaderResourceViewDescription m_BufferTexViewDescription;

        [NonSerialized] SharpDX.Direct3D11.BlendStateDescription m_BufferBlendDesc;

        [NonSerialized] SharpDX.Direct3D11.BlendState m_BufferBlendStateForText;

        /// <summary>
        /// Static template shared by all instances; changing it affects the text buffers created
        /// afterwards.
        /// </summary>
        static SharpDX.Direct3D11.Texture2DDescription m_D2DBufferDescTemplate;

        [NonSerialized] System.Windows.Threading.DispatcherTimer
            m_CleanupTimer;
    }
}

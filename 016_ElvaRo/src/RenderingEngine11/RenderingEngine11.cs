/*
 * Runs a Direct3D 11 rendering engine that draws into WPF-hosted surfaces: the constructor starts
 * a background upkeep thread with its own Dispatcher, and Dispose shuts that thread down, disposes
 * GPU objects and drains the tracked draw-data list. BeginRenderWPF picks the surface each frame
 * is drawn into: an auxiliary texture, a save surface, or the back buffer, which is recreated when
 * its size no longer matches. Capture methods read the current target or back buffer back into
 * bitmaps or byte arrays. Clear, ClearStencil and ClearDataFromStencil reset the target and
 * depth-stencil views or write geometry into the stencil only. The m_last* fields cache what is
 * bound on m_context, so a pipeline call is skipped when the same object is already set.
 */
#region Usings
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Threading;

using ElvaRo.Common;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.Shaders11;
using ElvaRo.WPF.BindableCharting;

using SharpDX;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using SharpDX.Mathematics.Interop;
using BufferD3D = SharpDX.Direct3D11.Buffer;
using MessageSeverity = ElvaRo.WPF.BindableCharting.MessageSeverity;
using EMatrixType = ElvaRo.RenderingEngine11.DrawData11.VectorSource;
#endregion

namespace ElvaRo.RenderingEngine11
{
    #region class RenderingEngine11
    partial class RenderingEngine11 : ElvaRo.RenderingEngine.RenderingEngineBase, ElvaRo.RenderingDefinitions.IDebugRE
    {
        #region Constructor
        /** @fun RenderingEngine11::RenderingEngine11(void)
        * @brief Constructor
        * @return None
        */
        public RenderingEngine11()
        {
            // Each engine gets its own empty adapter blacklist.
            m_listBlacklistedAdapters = new System.Collections.Generic.List<ElvaRo.RenderingEngine.RenderingEngineBase.AdapterBlacklistInfo>();

            // The upkeep thread publishes its Dispatcher and signals this event; the constructor
            // blocks until then, so m_UpkeepDispatcher is set before the constructor returns.
            var dispatcherReadyEvent = new ManualResetEvent(false);
            var upkeepThread = new Thread(new ThreadStart(() => 
            {
                // Assigned before Set so the waiting constructor never sees a null dispatcher.
                m_UpkeepDispatcher = Dispatcher.CurrentDispatcher;
                dispatcherReadyEvent.Set();
                try
                {
                    // Blocks and pumps this thread's queue until the dispatcher is shut down,
                    // which Dispose requests through BeginInvokeShutdown.
                    Dispatcher.Run();
                }
                catch (InvalidOperationException)
                {
                    // Mono's WindowsBase runs one shared frame: a second engine's upkeep thread gets "already running", so that engine has no upkeep loop.
                }
            }))
            {
                // A background thread does not keep the process alive if Dispose never shuts its
                // dispatcher down.
                IsBackground = true
            };
            upkeepThread.Start();
            // Waits at most 20000 ms for the thread to publish its dispatcher; after that the
            // engine is unusable and construction fails.
            if (!dispatcherReadyEvent.WaitOne(20000))
            {
                throw new Exception("Failed to initialize worker thread");
            }
            dispatcherReadyEvent.Dispose();

            m_Buffers = null;
            // The id is the running total before the increment, so the first engine gets 0 and the
            // next gets 1. Dispose never decrements m_iReTotalCount, so ids are not reused.
            // m_iReCount counts live engines and is decremented once in Dispose.
            m_iID = m_iReTotalCount;
            m_iReTotalCount++;
            m_iReCount++;

            m_uiAntiAliasFactor = 32;
        }
        #endregion

        #region Lights & shaders
        /** @fun List<ShaderEffectBase> RenderingEngine11::m_listShaderEffects
        * @brief The list for shader effects.
        * @return None.
        */
        [NonSerialized]
        List<ShaderEffectBase> m_listShaderEffects = new List<ShaderEffectBase>();

        /** @fun PointFloat RenderingEngine11::m_pfLineOffset
        * @brief The offset applied to line vertices.
        * @return None.
        */
        [NonSerialized]
        PointFloat m_pfLineOffset = new PointFloat(0.5f, 0.5f);//offset

        // RenderOptions.LineOffset sets it.
        public PointFloat LineOffset
        {
            // ClearDataFromStencil applies this offset only to LineList and LineStrip topologies;
            // every other topology gets a zero offset.
            get => m_pfLineOffset;
            set => m_pfLineOffset = value;
        }
        #endregion

        #region Draw Data & Engine messaging

        /// @fun RenderingEngine11::m_iRenderTarget
        /// @brief The internal render target pointer.
        int m_iRenderTarget = -1;
        /// <summary>
        /// BeginRenderWPF stores the render-target id here when it switches to the save surface. On
        /// the next frame without a save surface it rebinds that target and puts back -1, which
        /// means nothing is stored.
        /// </summary>
        [NonSerialized]
        int m_iRenderTargetBeforeSave = -1;

        /// <summary>
        /// -1 means there is no save surface. BeginRenderWPF resets the id to -1 when it equals the
        /// current render target, so disposing the old save surface cannot dispose the active
        /// target.
        /// </summary>
        int m_iSaveSurfaceId = -1;

        int currentContourPaletteEntryCount = 21;

        [NonSerialized]
        SharpDX.DXGI.SampleDescription m_sdBBSampleDescriptor = new SampleDescription(0, 0);

        [NonSerialized]
        internal IntPtr m_hWindowWPFHandle = IntPtr.Zero;

        [NonSerialized]
        internal GPUPreference m_gpuPrefence = GPUPreference.PreferHighPerformanceGraphics;

        [NonSerialized]
        internal bool m_bAntiAliasSupported = true;
        /// <summary>
        /// Starts true and is cleared at the end of every BeginRenderWPF call.
        /// </summary>
        internal bool m_bSizeChanged = true;

        bool m_bBlendStateChanged = true;
        bool m_bRasterizerStateChanged = true;

        [NonSerialized]
        internal PixelShader[] m_pixelShaderVolumeSecondPass = new PixelShader[3];

        [NonSerialized]
        Matrix m_worldMatrix = Matrix.Identity;
        int m_iContourStepCount = 21;
        int m_iDirLightCount = 1;
        int m_iPointLightCount = 1;
        int m_iCircleSectorsCount = 32;
        int m_iPrevCSC = -1;
        int m_iPrevDLC = -1;
        int m_iPrevPLC = -1;
        [NonSerialized]
        RDLight3DList m_listLights = new RDLight3DList();
        internal int m_iID = -1;
        bool m_bSpecularEnabled = true;

        /// <summary>
        /// SpinLock is a struct, so it must always be used through this field and never through a
        /// copy. Passing false turns off owner tracking.
        /// </summary>
        SpinLock m_lockTextureDispose = new SpinLock(false);

        [NonSerialized]
        FPSCounter m_FpsCounter = new FPSCounter();
        bool m_bGPURunning = true;
        bool m_bGSLineRendering = true;

        float m_fLastRoundedLineLineWidth = -1;
        #endregion

        #region Stencil
        [NonSerialized]
        RectangleRD m_lastClipRect = new RectangleRD(0, 0, -1, -1);
        #endregion

        #region Direct2D & text
        [NonSerialized]
        bool m_bOITInit = true;

        IntPtr m_bbNativePointer = IntPtr.Zero;

        /// <summary>
        /// Instance field initializers cannot read instance fields, so m_D2DAllowed is a static
        /// value that each engine copies once when it is constructed.
        /// </summary>
        bool m_d2dUsable = m_D2DAllowed;
        bool m_bD2DEnabled = true;

        /// <summary>
        /// 96 DPI with a factor of 1 is the unscaled default for text.
        /// </summary>
        protected SharpDX.Size2F m_sizeTextDPI = new SharpDX.Size2F(96f, 96f);
        protected PointFloat m_sizeTextDpiFactor = new PointFloat(1f, 1f);

        bool m_bUseD3DImage = true;

        /// <summary>
        /// Cache of DirectWrite text formats, keyed by SharedFont.
        /// </summary>
        [NonSerialized]
        Dictionary<SharedFont, SharpDX.DirectWrite.TextFormat> m_TextFormats = new Dictionary<SharedFont, SharpDX.DirectWrite.TextFormat>();
        /// <summary>
        /// Key equality for text buffers comes from TextSettingsComparer rather than the default
        /// equality of TextSettings.
        /// </summary>
        [NonSerialized]
        Dictionary<TextSettings, TextBuffer> m_TextBuffers = new Dictionary<TextSettings, TextBuffer>(new TextSettingsComparer());
        /// <summary>
        /// With owner tracking on, a thread that re-enters this lock gets a LockRecursionException
        /// instead of spinning forever.
        /// </summary>
        [NonSerialized]
        SpinLock m_TextBuffersLock = new SpinLock(true);

        uint m_TextCacheLifetime = 30;

        [NonSerialized]
        TextEngine m_TextEngine = TextEngine.None;
        #endregion

        #region Private & Protected Members

        /// <summary>
        /// Teardown order matters. First the upkeep dispatcher is stopped, then GPU objects are
        /// disposed, then the tracked draw data is drained, and last the references are cleared and
        /// base.Dispose runs. m_bDisposing is set first so other code can tell that teardown has
        /// started.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            m_bDisposing = true;

            if (disposing)
            {
                if (m_UpkeepDispatcher != null)
                {
                    try
                    {
                        // Asks the upkeep dispatcher to shut down at Render priority; the loop
                        // below polls until the shutdown has finished.
                        m_UpkeepDispatcher.BeginInvokeShutdown(DispatcherPriority.Render);
                    }
                    catch (NotImplementedException)
                    {
                        // Mono's WindowsBase has no BeginInvokeShutdown: nothing to wait for (the upkeep thread is a background thread).
                        m_UpkeepDispatcher = null;
                    }
                    int tStart = Environment.TickCount;
                    // Polls every 10 ms. The start time is read with Environment.TickCount, so
                    // c_DMT is a limit in milliseconds.
                    while (m_UpkeepDispatcher != null && !m_UpkeepDispatcher.HasShutdownFinished)
                    {
                        System.Threading.Thread.Sleep(10);
                        // When the limit passes, a warning is emitted and the wait ends; the
                        // dispatcher reference is dropped anyway.
                        if (tStart + c_DMT < Environment.TickCount)
                        {
                            EmitEngineMessage(MessageSeverity.Warning, EngineMessageType.WorkerThreadShutdownFailure, "Engine warning", "Failed to properly shutdown worker thread. This might result in unexpected behavior and/or memory leaks.", this, this, DateTime.Now);
                            break;
                        }
                    }
                    m_UpkeepDispatcher = null;
                }

                DisposeObjects();

                if (m_listDD != null)
                {
                    // Each live entry takes two passes through the loop. The first pass disposes
                    // its DrawData11 and sets Target to null. On the next pass that entry is no
                    // longer alive, so it is removed. Example: with one live and one dead entry at
                    // the end, the dead one is removed, the live one is disposed, and then it is
                    // removed.
                    lock (m_listDD)
                    {
                        while (m_listDD.Last != null)
                        {
                            WeakReference wr = m_listDD.Last.Value;
                            if (wr.IsAlive && wr.Target != null)
                            {
                                (wr.Target as DrawData).PrintDebugStacks();
                                (wr.Target as DrawData11).Dispose();
                                wr.Target = null;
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

            // These references are cleared whether or not disposing is true, so a call from a
            // finalizer still drops them.
            m_Buffers = null;
            m_parentControl = null;
            m_UpkeepDispatcher = null;

            m_hWindowWPFHandle = IntPtr.Zero;

            m_pixelShaderVolumeFirstPass = null;
            m_inputLayoutVSVolume = null;

            m_volumeSamplerState = null;
            m_vertexShaderVolume = null;

            m_volumeSamplerState = null;
            m_vertexShaderVolume = null;

            m_renderView = null;
            m_formatBB = 0;
            m_uiFrameCount = 0;
            m_lFrameCountFailed = 0;

            m_listDD = null;

            // m_bDisposed is set only at the very end, so a repeated Dispose call does not
            // decrement the live-engine count twice.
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

        /** @fun void RenderingEngine11::InitializeXYDraw(void)
         * @brief Prepares projection, per-render constants and geometry shader for XY drawing.
         * @return void.
         */
        public override void InitializeXYDraw()
        {
            // Projection follows the current back-buffer size, and the per-render constants are
            // refreshed before XY drawing.
            UpdateProjectionMatrix(m_iBackBufferW, m_iBackBufferH);
            UpdateConstantBufferPerRender();
            // Unbinds any geometry shader left from earlier drawing, so XY primitives go straight
            // from the vertex shader to the pixel shader.
            if (m_lastGS != null)
            {
                m_context.GeometryShader.Set(null);
                m_lastGS = null;
            }
        }
        
        /// <summary>
        /// True only for an existing, undisposed texture of exactly the requested size. For
        /// example, a buffer of 800x600 checked against 800x601 fails, and the caller recreates it.
        /// </summary>
        private bool IsRenderBufferValid(Texture2D buffer, int width, int height)
        {
            return buffer != null && !buffer.IsDisposed && buffer.Description.Width == width && buffer.Description.Height == height;
        }

        /// <summary>
        /// With Conditional("DEBUG"), calls to these empty methods are removed from non-DEBUG
        /// builds.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        private void UpdateTextureDebugName(Texture2D buffer,string name)
        {
        }
        [System.Diagnostics.Conditional("DEBUG")]
        private void UpdateTextureDebugName(TextureUV buffer,string name)
        {
        }

        /// <summary>
        /// Selects the surface for this frame. With an aux surface, a new aux texture is created
        /// every frame. With a save surface, a new save texture is created and the previous target
        /// id is remembered. Otherwise any remembered target is rebound, and the back buffer is
        /// recreated only when its size changed.
        /// </summary>
        public override void BeginRenderWPF(int width, int height)
        {
            m_iBackBufferW = width;
            m_iBackBufferH = height;

            if (m_bUseAuxSurface)
            {
                DisposeItem<Texture2D>(ref m_auxBuffer);
                m_auxBuffer = CreateTextureAsRenderTarget(width, height);
                // Takes one extra reference on the current render-target id before the aux buffer
                // replaces it as the target.
                m_TextureUVContainer.AddRef(m_iRenderTarget,1);
                SetRenderTarget(m_auxBuffer,false);
            }
            else
            {
                // save surface is only used when it is used in a rendering loop
                if (m_bUseSaveSurface)
                {
                    if (m_iSaveSurfaceId == m_iRenderTarget)
                    {
                        m_iSaveSurfaceId = -1;
                    }

                    m_TextureUVContainer.DisposeItem(ref m_iSaveSurfaceId);

                    m_saveBuffer = CreateTextureAsRenderTarget(width, height);
                    TextureUV tex = new TextureUV(this, m_saveBuffer, true);

                    // Remembered so that the next frame without a save surface can switch back to
                    // this target.
                    m_iRenderTargetBeforeSave = m_iRenderTarget;
                    m_TextureUVContainer.AddRef(m_iRenderTarget, 1);
                    SetRenderTarget(tex);
                }
                else
                {
                    // Restores the target that was active before the save surface was used, then
                    // forgets the id.
                    if (0 <= m_iRenderTargetBeforeSave)
                    {
                        TextureUV rtAfterSave = (TextureUV)m_TextureUVContainer.GetItem(m_iRenderTargetBeforeSave);
                        SetRenderTarget(rtAfterSave);
                        m_iRenderTargetBeforeSave = -1;
                    }
                    
                    if (!IsRenderBufferValid(m_backBuffer, width, height))
                    {
                        DisposeItem<Texture2D>(ref m_backBuffer);
                        TextureUV tex = CreateBackBuffer(width, height);
                        SetRenderTarget(tex);

                        // The front-buffer change flag is cleared only when the buffer is
                        // available again.
                        if (m_bFrontBufferAvailableChanged && m_bFrontBufferAvailable)
                        {
                            m_bFrontBufferAvailableChanged = false;
                        }
                    }
                }
            }

            m_bSizeChanged = false;
        }

        /// <summary>
        /// Returns NaN for non-DrawData11 input, and fRefDistance is then left unchanged. For an
        /// empty vertex array, fRefDistance stays float.MaxValue and NaN is returned. Example:
        /// camera at (0,0,0) and vertices (1,0,0) and (0,2,0) give squared distances 1 and 4, so 1
        /// is returned.
        /// </summary>
        public override float CalculateWallDistance(DrawData dd, ref Vector3 camLocation, ref float fRefDistance)
        {
            DrawData11 dd11 = dd as DrawData11;
            if (dd11 != null)
            {
                // Returns the minimum squared distance, which is also returned through fRefDistance.
                float distance = float.NaN;
                
                Vector3Normal3ColorInt[] pts = dd11.V3NCI;
                int iCount = pts.Length;

                fRefDistance = float.MaxValue;
                for (int p = 0; p < iCount; p++)
                {
                    Vector3 pos;
                    pos.X = pts[p].Position.X;
                    pos.Y = pts[p].Position.Y;
                    pos.Z = pts[p].Position.Z;

                    distance = Vector3.DistanceSquared(camLocation, pos);
                    if (distance < fRefDistance)
                    {
                        fRefDistance = distance;
                    }
                }

                return iCount == 0 ? distance : fRefDistance;
            }

            return float.NaN;
        }

        /// @fun RenderingEngine11::CaptureRenderTargetToBitmap(int)
        /// @brief Capture the render target to a bitmap.
        /// @return IBitmapData.
        public override IBitmapData CaptureRenderTargetToBitmap(int texture = -1)
        {
            // An explicit non-negative id is captured and left as it is. Otherwise the id from
            // GetRenderTarget is captured and then released through DisposeItem once the bitmap
            // exists.
            TextureUV buffer = null;
            int id = -1;
            
            if(0 <= texture)
            {
                buffer = (TextureUV)m_TextureUVContainer.GetItem(texture);
            }
            else
            {
                id = GetRenderTarget();
                buffer = (TextureUV)m_TextureUVContainer.GetItem(id);
            }

            if(buffer != null && !buffer.IsDisposed)
            {
                var retVal = CaptureTexture2DToBitmap(buffer, null);
                if(0 <= id)
                {
                    m_TextureUVContainer.DisposeItem(id);
                }
                return retVal;
            }

            return null;
        }

        /// <summary>
        /// Reads the back buffer, not the current render target, and passes the caller's anti-alias
        /// options; CaptureRenderTargetToBitmap passes null instead.
        /// </summary>
        public override IBitmapData CaptureToBitmap(BitmapAntialiasOptions antialiasOptions)
        {
            return CaptureTexture2DToBitmap(m_backBuffer, antialiasOptions);
        }

        public override byte[] CaptureToByteArray(out int width, out int height, out PixelFormat format)
        {
            // These values stay in the outputs when there is no back buffer or context and null is
            // returned.
            format = PixelFormat.None;
            width = -1;
            height = -1;

            if (m_backBuffer == null || m_context == null)
            {
                return null;
            }

            format = PixelFormat.BGRA;
            Texture2DDescription originalDescription = m_backBuffer.Description;

            // Reads through a CPU-readable, non-multisampled texture. That texture is disposed
            // below; m_backBuffer itself is left as it is.
            Texture2D backBuffer = GetCpuReadableNonMSTexture(m_backBuffer);

            DataStream ds;
            var databox = m_context.MapSubresource(backBuffer, 0, 0, MapMode.Read, SharpDX.Direct3D11.MapFlags.None, out ds);

            int w = originalDescription.Width;
            int h = originalDescription.Height;
            var srcOffset = ds.DataPointer;
            // BGRA uses 4 bytes per pixel, so the packed row is w*4 bytes. The GPU row pitch may
            // be larger because of padding. Example: w=300 gives 1200 bytes; if RowPitch were
            // 1280, each row is copied on its own and the 80 padding bytes are skipped.
            int pitch = w * 4;
            Byte[] tmp = new Byte[pitch * h];
            if (pitch != databox.RowPitch)
            {
                int n = 0;
                for (int i = 0; i < h; ++i)
                {
                    Marshal.Copy(srcOffset, tmp, n, pitch);
                    srcOffset += databox.RowPitch;
                    n += pitch;
                }
            }
            else
            {
                Marshal.Copy(srcOffset, tmp, 0, tmp.Length);
            }

            // Unmapped before the stream and the staging texture are disposed.
            m_context.UnmapSubresource(backBuffer, 0);
            ds.Dispose();
            backBuffer.Dispose();

            width = w;
            height = h;
            return tmp;
        }

        /// <summary>
        /// Paints every 2D vertex in the highlight color and returns the first vertex's previous
        /// color as the old color. It returns 0 for data that is not DrawData11 or has no vertices,
        /// and even then the vertex data is marked dirty.
        /// </summary>
        public override int ChangeVerticeColors2D(DrawData drawData, int colorHighlight)
        {
            DrawData11 dd = drawData as DrawData11;
            if (dd == null)
            {
                return 0;
            }

            int oldColor = 0;
            if (dd.V2CI != null && dd.V2CI.Length > 0)
            {
                oldColor = dd.V2CI[0].Color;
                for (int d = 0; d < dd.V2CI.Length; d++)
                {
                    dd.V2CI[d].Color = colorHighlight;
                }
            }

            dd.MarkVertexDataDirty();
            return oldColor;
        }

                      
        /// <summary>
        /// A single DrawData11 returns its old color. An EngineMesh chain is followed through Next:
        /// draw data is built with UpdateMeshDrawData where it is missing, and each link is
        /// recolored. A chain, or any other object, returns -1.
        /// </summary>
        public override int ChangeVerticeColors3D(object drawData3DDirectX, ElvaRo.RenderingDefinitions.ColorRD colorHighlight)
        {
            if (drawData3DDirectX is DrawData11)
            {
                DrawData11 dd = drawData3DDirectX as DrawData11;
                return ChangeVerticeColors3D(ref colorHighlight, ref dd);
            }

            EngineMesh em = drawData3DDirectX as EngineMesh;
            while (em != null)
            {
                DrawData11 dd = em.DrawData as DrawData11;
                if (dd == null)
                {
                    UpdateMeshDrawData(em);
                    dd = em.DrawData as DrawData11;
                }

                ChangeVerticeColors3D(ref colorHighlight, ref dd);
                em = em.Next;
            }

            return -1;
        }

        /// @fun RenderingEngine11::ChangeVerticeColors3D(ColorRD, DrawData11)
        /// @brief Change vertice colors.
        /// @param colorHighlight
        /// @param dd
        /// @return int for oldcolor.
        int ChangeVerticeColors3D(ref ElvaRo.RenderingDefinitions.ColorRD colorHighlight,ref DrawData11 dd)
        {
            // Only the first non-empty array is recolored, checked in this order: V3NCI, then
            // V3CI, then the single hairline color. The old color is taken from the first vertex.
            // The vertex buffer is updated at once, so the change shows up in the next draw.
            int oldColor = 0;
            int argbHighlightColor = colorHighlight.ToArgb();
            if (dd.V3NCI != null && dd.V3NCI.Length > 0)
            {
                oldColor = dd.V3NCI[0].Color;
                for (int d = 0; d < dd.V3NCI.Length; d++)
                {
                    dd.V3NCI[d].Color = argbHighlightColor;
                }
            }
            else if (dd.V3CI != null && dd.V3CI.Length > 0)
            {
                oldColor = dd.V3CI[0].Color;
                for (int d = 0; d < dd.V3CI.Length; d++)
                {
                    dd.V3CI[d].Color = argbHighlightColor;
                }
            }
            else
            if (dd.Hairline != null && dd.Hairline.Length > 0)
            {
                oldColor = dd.HairlineColor;
                dd.HairlineColor = argbHighlightColor;
            }

            dd.MarkVertexDataDirty();
            UpdateVertexBuffer(ref dd);
            
            return oldColor;
        }

        public override void Clear(ColorRD color, float depth = 1.0f, int stencil = 0)
        {
            {
                // ColorRD channels from 0 to 255 are scaled into the 0 to 1 range that Direct3D
                // uses. For example, 128 becomes about 0.502.
                RawColor4 a;
                a.A = color.A / 255f;
                a.B = color.B / 255f;
                a.G = color.G / 255f;
                a.R = color.R / 255f;
                m_context.ClearRenderTargetView(m_renderView, a);
            }

            // Depth and stencil are cleared only when a stencil view exists. The stencil value is
            // cast to byte, so only 0 to 255 keep their value.
            if (m_stencilView != null)
                m_context.ClearDepthStencilView(this.m_stencilView, DepthStencilClearFlags.Depth | DepthStencilClearFlags.Stencil, depth, (byte)stencil);

        }

        /// <summary>
        /// Rasterizes the geometry of dd into the stencil buffer alone: the depth-stencil state is
        /// switched to ClearFromStencil, culling is turned off, and no pixel or geometry shader is
        /// bound. Afterwards the state goes back to UseStencil with both views bound, and the cull
        /// mode is restored.
        /// </summary>
        public override void ClearDataFromStencil(DrawData drawData)
        {
            if (drawData == null)
            {
                return;
            }

            DrawData11 dd = drawData as DrawData11;
            // Returns without drawing when there is no vertex data, the stride is zero, or there
            // is no vector source.
            if (dd == null ||dd.VertexCount == 0 || dd.VertexStride == 0 || dd.CurrentVectorSource == EMatrixType.NONE)
                return;

            // The depth-stencil view is rebuilt whenever its size differs from the back buffer's.
            if (m_stencilTexture == null || m_backBuffer.Description.Width != m_stencilTexture.Description.Width || m_backBuffer.Description.Height != m_stencilTexture.Description.Height)
                CreateDepthStencilView();

            DepthStencilStateDescription dsDesc = new SharpDX.Direct3D11.DepthStencilStateDescription();
            if (m_stencilState != null)
                dsDesc = m_stencilState.Description;
            
            // Keeps the settings of the current stencil state but forces depth writes on before
            // the ClearFromStencil state is built.
            dsDesc.DepthWriteMask = DepthWriteMask.All;
            DisposeItem<DepthStencilState>(ref m_stencilState);
            m_stencilState = CreateStencilState(StencilUsage.ClearFromStencil, dsDesc);

            // An input layout that is missing or disposed is rebuilt before drawing.
            if (dd.InputLayout == null || dd.InputLayout.IsDisposed)
                UpdateInputLayoutAndVectorSource(ref dd);

            PointFloat vertexOffset = (dd.PrimitiveTopology == PrimitiveTopology.LineList || dd.PrimitiveTopology == PrimitiveTopology.LineStrip) ? m_pfLineOffset : new PointFloat();
            UpdateConstantBufferPerObject(1.0f, vertexOffset, false, 0, 1.0f, true);

            // set primitive shaders. null -> we only care about writing the geometrys vertex positions to the stencil.
            if (m_lastVertexShader != m_vertexShaderPassThrough2D)
            {
                m_context.VertexShader.Set(m_vertexShaderPassThrough2D);
                m_lastVertexShader = m_vertexShaderPassThrough2D;
            }

            // Culling is turned off so triangles that face away from the camera also reach the
            // stencil. The original mode is restored after the draw.
            CullMode cm = m_rsDesc.CullMode;
            if (cm != CullMode.None)
            {
                m_rsDesc.CullMode = CullMode.None;
                DisposeItem<RasterizerState>(ref m_rasterizerState);
                m_rasterizerState = new RasterizerState(m_device, m_rsDesc);
            }
            
            // Uploads the vertex data and binds the buffers, with the lock on m_context.
            UpdateVertexBuffer(ref dd, true);
            DeliverVertexBuffer(dd, true);

            // Set connection -> vertex buffer -> shader.
            // Set topology & input layout
            if (m_lastPrimitiveTopology != dd.PrimitiveTopology)
            {
                m_context.InputAssembler.PrimitiveTopology = dd.PrimitiveTopology;
                m_lastPrimitiveTopology = dd.PrimitiveTopology;
            }

            if (m_lastInputLayout != dd.InputLayout)
            {
                m_context.InputAssembler.InputLayout = dd.InputLayout;
                m_lastInputLayout = dd.InputLayout;
            }
            m_context.Rasterizer.State = m_rasterizerState;
            
            m_context.OutputMerger.SetDepthStencilState(m_stencilState,1);
            // Only the depth-stencil view is bound and no color target, so this draw changes
            // nothing in the render target.
            m_context.OutputMerger.SetRenderTargets(m_stencilView);
            
            // temporary: set pixel to nothing to maximize speed.
            if (m_lastPixelShader != null)
            {
                m_context.PixelShader.Set(null);
                m_lastPixelShader = null;
            } 

            // and finally GS is nothing.
            if (m_lastGS != null)
            {
                m_context.GeometryShader.Set(null);
                m_lastGS = null;
            }

            // then draw, finally
            if (dd.IndexBuffer != null)
            {
                // The index buffer is read as 32-bit unsigned indices; without one, the vertices
                // are drawn in order.
                m_context.InputAssembler.SetIndexBuffer(dd.IndexBuffer, Format.R32_UInt, 0);
                m_context.DrawIndexed(dd.IndexCount, 0, 0);
            }
            else
            {
                m_context.Draw(dd.VertexCount, 0);
            }

            // Switches to the UseStencil state and binds the color target again, so later draws
            // are masked by the stencil just written.
            dsDesc = m_stencilState.Description;
            DisposeItem<DepthStencilState>(ref m_stencilState);
            m_stencilState = CreateStencilState(StencilUsage.UseStencil, dsDesc);
            m_context.OutputMerger.SetDepthStencilState(m_stencilState,1);
            m_context.OutputMerger.SetRenderTargets(m_stencilView, m_renderView);
             
            // reset cull mode, after drawing with none.
            if (cm != CullMode.None)
            {
                m_rsDesc.CullMode = cm;
                DisposeItem<RasterizerState>(ref m_rasterizerState);
                m_rasterizerState = new RasterizerState(m_device, m_rsDesc);
                m_context.Rasterizer.State = m_rasterizerState;
            }
        }

        /// @fun RenderingEngine11::DeliverVertexBuffer(DrawData11, bool)
        /// @brief Deliver vertex buffer.
        /// @param bLock.
        void DeliverVertexBuffer(DrawData11 dd, bool Lock = true)
        {
            // With Lock, the slots are built in this order: vertex, instance positions (8 bytes in
            // 2D, 12 in 3D), colors for ColoredDrawData11, and then in 3D the instance colors plus
            // a 2D (8-byte) or 3D (12-byte) size buffer. Example: 3D colored data uses 5 slots
            // with strides VertexStride, 12, 4, 4 and 8 or 12. All offsets stay 0.
            if (Lock)
            {
                lock (m_context)
                {
                    if (dd.InstancePosBuffer != null)
                    {
                        // stream count and buffer bindings -> vertex + positions
                        int count = 2;
                        bool b3D = dd.Instance3DPos != null;
                        if(b3D)
                        {
                            // 3D positions + 3D sizes
                            count += 2;
                        }
                        ColoredDrawData11 dd11 = dd as ColoredDrawData11;
                        if(dd11 != null)
                        {
                            // instance colors from buffer for instanced colored moints
                            count += 1;
                        }

                        // On the locked path the instance buffer is always updated; the unlocked
                        // path below updates it only when it is marked dirty.
                        UpdateInstanceBuffer(dd);
                        BufferD3D[] bindings = new BufferD3D[count];
                        int[] vertexStrides = new int[count];
                        int[] offsets = new int[count];

                        int pos = 0;
                        bindings[pos] = dd.VertexBuffer?.Buffer;
                        vertexStrides[pos] = dd.VertexStride;
                        ++pos;

                        bindings[pos] = dd.InstancePosBuffer;
                        if(b3D)
                        {
                            vertexStrides[pos] = 3 * 4;
                        }
                        else
                        {
                            vertexStrides[pos] = 2 * 4;
                        }
                        ++pos;

                        if (dd11 != null)
                        {                            
                            bindings[pos] = dd11.ColorsBuffer;
                            vertexStrides[pos] = 4;
                            ++pos;
                        }

                        if (b3D)
                        {
                            bindings[pos] = dd.InstanceColorBuffer;
                            vertexStrides[pos] = 4;
                            ++pos;

                            if (dd.Instance2DSizeBuffer != null)
                            {
                                bindings[pos] = dd.Instance2DSizeBuffer;
                                vertexStrides[pos] = 2 * 4;
                            }
                            else
                            {
                                bindings[pos] = dd.Instance3DSizeBuffer;
                                vertexStrides[pos] = 3 * 4;
                            }
                            ++pos;
                        }

                        m_context.InputAssembler.SetVertexBuffers(0, bindings, vertexStrides, offsets);
                    }
                    else
                    {
                        m_context.InputAssembler.SetVertexBuffers(0, new VertexBufferBinding(dd.VertexBuffer?.Buffer, dd.VertexStride, 0));
                    }
                }
            }
            else
            {
                // Without the lock, only two streams are bound: vertices and instance positions,
                // the latter with dd.InstanceStride.
                if (dd.InstancePosBuffer != null)
                {
                    if (dd.InstanceDataDirty)
                        UpdateInstanceBuffer(dd);
                    int[] vertexStrides = new int[2];
                    int[] offsets = new int[2];
                    vertexStrides[0] = dd.VertexStride;
                    vertexStrides[1] = dd.InstanceStride;
                    offsets[0] = 0;
                    offsets[1] = 0;
                    BufferD3D[] bindings = new BufferD3D[2];
                    bindings[0] = dd.VertexBuffer?.Buffer;
                    bindings[1] = dd.InstancePosBuffer;
                    m_context.InputAssembler.SetVertexBuffers(0, bindings, vertexStrides, offsets);
                }
                else
                {
                    m_context.InputAssembler.SetVertexBuffers(0, new VertexBufferBinding(dd.VertexBuffer?.Buffer, dd.VertexStride, 0));
                }
            }
            // The vertex buffer is marked as drawn on every path once it is bound.
            if (dd != null && dd.VertexBuffer != null)
                dd.VertexBuffer.MarkDrawn();

        }
        
        public override void ClearStencil(ColorRD color, int stencil = 0)
        {
            if (m_stencilTexture == null || m_backBuffer.Description.Width != m_stencilTexture.Description.Width || m_backBuffer.Description.Height != m_stencilTexture.Description.Height)
                CreateDepthStencilView();

            // Only the stencil is cleared, so the depth value passed here has no effect and the
            // depth buffer keeps its contents.
            m_context.ClearDepthStencilView(m_stencilView, DepthStencilClearFlags.Stencil, 0, (byte)stencil);
        }
        #endregion
    }
    #endregion
}

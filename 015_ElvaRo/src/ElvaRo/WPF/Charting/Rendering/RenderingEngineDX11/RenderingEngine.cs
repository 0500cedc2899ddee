/*
 * Builds and updates the DirectX 11 engine's 3D chart data and device state. Surface and wireframe
 * generators turn chart points into Map3DDX11 vertex arrays with a chosen topology and stride. The
 * resize methods store the new back-buffer size and dispose the views and textures that depend on
 * it, and a full resize then rebuilds them. SetLights packs enabled lights into constant buffers
 * in slots 7 and 8 and, through CreateShadersForLights, recompiles the lit shaders only when the
 * light counts grow past the compiled ones. Most setters only store a value or raise a flag for
 * later rendering code.
 */
using System;
using System.Threading.Tasks;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting;
using SharpDX;
using SharpDX.D3DCompiler;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using SharpDX.Mathematics.Interop;

namespace ElvaRo.WPF.Charting.Rendering.RenderingEngineDX11
{
    internal partial class RenderingEngine : RenderingEngineBase, IRenderingEngine
    {
        /// <summary>
        /// Builds a triangle-list map from a point array plus an optional triangle array. Both are
        /// written into one NormalVertex array: points at the front, triangles after them. For
        /// example, 100 points and 30 triangle entries give 130 vertices, with triangle data
        /// starting at index 100.
        /// </summary>
        public override IMap3D Generate3DSurfaceMap(
            PointFloat3DNormal[] points, PointFloat3DNormal[] triangles)
        {
            // The builder holds the inputs, the result and the triangle offset, so the parallel
            // SetPoint and SetTriangle callbacks can share them.
            SurfaceMapBuilder lAnon = new SurfaceMapBuilder();
            lAnon.Points    = points;
            lAnon.Triangles = triangles;

            // Normals are prepared on the point array before any vertex is copied from it.
            PrepareNormals(lAnon.Points, true, true);

            lAnon.Result = new Map3DDX11(this);
            lAnon.Result.Topology = PrimitiveTopology.TriangleList;

            int lCountP = lAnon.Points.Length;
            // A null triangle array counts as zero entries, so only the points are emitted.
            int lCountT = lAnon.Triangles == null ? 0 : lAnon.Triangles.Length;
            lAnon.Result.NormalVertices =
                new NormalVertex[lCountP + lCountT];

            // Each parallel iteration fills one point slot, so index ranges do not overlap between
            // iterations.
            Parallel.For(0, lCountP, ParallelSettings.Options, lAnon.SetPoint);

            // The offset must be set before the triangle pass, so each triangle lands after the
            // last point slot.
            lAnon.TriangleOffset = lCountP;
            Parallel.For(0, lCountT, ParallelSettings.Options, lAnon.SetTriangle);

            lAnon.Result.VertexCount  = lCountP + lCountT;
            // The stride is the byte size of one element in the NormalVertex array and must match
            // that layout.
            lAnon.Result.VertexStride = 28;
            lAnon.Result.VertexKind   = Map3DDX11.VertexSet.NormalVertices;
            return lAnon.Result;
        }

        /// <summary>
        /// Shifts an existing mesh in X and Y by building new vertex arrays. Only a Map3DDX11 is
        /// handled; any other IMap3D, or null, returns without change.
        /// </summary>
        public override void MoveMesh3D(IMap3D aMesh3D,
                                                    float offsetX, float offsetY)
        {
            var lMesh = aMesh3D as Map3DDX11;
            if (lMesh == null) return;

            // The current contents are disposed first, so whatever was built from the old vertex
            // arrays is not kept alongside the moved ones.
            lMesh.DisposeContents();

            // Position vertices take priority; when they exist, color vertices are not moved.
            if (lMesh.PositionVertices != null)
            {
                int n = lMesh.PositionVertices.Length;
                var src = lMesh.PositionVertices;
                var dst = new PositionVertex[n];
                for (int i = 0; i < n; i++)
                {
                    // The whole struct is copied first, so fields other than X and Y carry over;
                    // only X and Y are then offset.
                    dst[i]   = src[i];
                    dst[i].X = src[i].X + offsetX;
                    dst[i].Y = src[i].Y + offsetY;
                }
                // A new array replaces the old one, so the source array itself is left unchanged.
                lMesh.PositionVertices = dst;
                return;
            }
            if (lMesh.ColorVertices != null)
            {
                int n = lMesh.ColorVertices.Length;
                var src = lMesh.ColorVertices;
                var dst = new ColorVertex[n];
                for (int i = 0; i < n; i++)
                {
                    // Only X, Y and Color are written for color vertices; other fields of each new
                    // element keep their default values.
                    dst[i].X     = src[i].X + offsetX;
                    dst[i].Y     = src[i].Y + offsetY;
                    dst[i].Color = src[i].Color;
                }
                lMesh.ColorVertices = dst;
                return;
            }
            // A mesh with neither position nor color vertices is an error.
            throw new Exception(ProtectedStrings.Get(55864));
        }

        /// <summary>
        /// Turns off the 3D surface render state and resets all surface flags, the transform (to
        /// identity) and the count before releasing the surface's resources. The clean argument
        /// does not affect what happens.
        /// </summary>
        public override void Clean3DSurface(bool clean)
        {
            SetRenderState<Surface3DState>(RenderStateKind.Surface3D, Surface3DState.Off);
            m_bSurface3DInitialized = false;
            m_bSurface3DVisible     = false;
            m_surface3DTransform    = Matrix.Identity;
            m_bSurface3DTransformSet = false;
            m_iSurface3DCount       = 0;
            ReleaseSurface3DResources();
        }

        /// <summary>
        /// Records a new target size and, in a WPF control, switches to the save-surface path.
        /// Views and the back-buffer texture are disposed only when the size actually differs from
        /// the stored one.
        /// </summary>
        public override void SetAxisTextureTargetSize(int width, int height)
        {
            // The comparison runs before the new size is stored, so it detects a real change.
            // Setting the same size twice disposes nothing on the second call.
            m_bSizeChanged = m_iBackBufferW != width ||
                         m_iBackBufferH != height;

            m_iBackBufferW = width;
            m_iBackBufferH = height;

            if (m_bIsWPFControl) m_bUseSaveSurface = true;

            if (m_bSizeChanged)
            {
                SafeDispose(ref m_renderTargetView);
                SafeDispose(ref m_depthStencilView);
                SafeDispose(ref m_backBufferTexture);
            }
        }

        /// <summary>
        /// Like SetAxisTextureTargetSize, but in a WPF control it leaves the save-surface path and
        /// adopts the pending shared surface.
        /// </summary>
        public override void SetBackBufferSize(int width, int height)
        {
            m_bSizeChanged = m_iBackBufferW != width ||
                         m_iBackBufferH != height;

            m_iBackBufferW = width;
            m_iBackBufferH = height;

            if (m_bIsWPFControl)
            {
                m_bUseSaveSurface = false;
                // The old shared surface handle and texture are released before the pending handle
                // becomes current.
                SharedResources.Release(ref m_iSharedSurfaceHandle);
                SafeDispose(ref m_sharedTexture);
                m_iSurfaceHandle = m_iPendingSurfaceHandle;
                m_surface        = (SharedSurface)SharedResources.Get(m_iSurfaceHandle);
                // -1 marks that no surface is pending. If this runs again before a new handle is
                // queued, m_iSurfaceHandle becomes -1.
                m_iPendingSurfaceHandle = -1;
            }
            if (m_bSizeChanged)
            {
                SafeDispose(ref m_renderTargetView);
                SafeDispose(ref m_depthStencilView);
                SafeDispose(ref m_backBufferTexture);
            }
        }

         /// <summary>
         /// Builds a wireframe or dot map from a grid indexed points[ix][iz], with xCount columns
         /// and zCount rows. Wireframe modes emit one segment between each pair of horizontally or
         /// vertically adjacent grid points. Dot modes emit one vertex per grid point. A mode
         /// outside both groups returns null.
         /// </summary>
         public override IMap3D GenerateSurfaceWireframe(
            SurfaceVertex[][] points,
            int           xCount,
            int           zCount,
            SurfaceWireframeMode   interpolation,
            ColorRD       mesh3DColor,
            float                lineWidth,
            LinePattern wireframeMode,
            int                patternScale,
            LineQuality mPolygonEdgeQualities)
        {
            // Only the point-colored modes take each vertex's own color. All other modes use the
            // single mesh color.
            bool lInterp = interpolation == SurfaceWireframeMode.WireframePointColored ||
                           interpolation == SurfaceWireframeMode.DotsPointColored;

            IMap3D lMap = null;
            int lMesh3DColor = mesh3DColor.ToArgb();

            if (interpolation == SurfaceWireframeMode.Wireframe ||
                interpolation == SurfaceWireframeMode.WireframePalette ||
                interpolation == SurfaceWireframeMode.WireframePointColored)
            {
                // wide or patterned lines
                if (lineWidth > 1f || wireframeMode != LinePattern.Solid)
                {
                    // Segment count is zCount*(xCount-1) row segments plus xCount*(zCount-1)
                    // column segments, two endpoints each. For a 3×2 grid that gives 4+3 = 7
                    // segments and 14 endpoints.
                    PointFloat[] segs = new PointFloat[
                        (xCount * (zCount - 1) + zCount * (xCount - 1)) * 2];

                    int idx = 0;
                    // The first pass walks each row and joins each point to its left neighbour.
                    // The second pass walks each column and joins each point to the one before it
                    // in z.
                    for (int iz = 0; iz < zCount; iz++)
                        for (int ix = 1; ix < xCount; ix++)
                        {
                            segs[idx    ].X = points[ix - 1][iz].X;
                            segs[idx    ].Y = points[ix - 1][iz].Y;
                            segs[idx + 1].X = points[ix    ][iz].X;
                            segs[idx + 1].Y = points[ix    ][iz].Y;
                            idx += 2;
                        }
                    for (int ix = 0; ix < xCount; ix++)
                        for (int iz = 1; iz < zCount; iz++)
                        {
                            segs[idx    ].X = points[ix][iz - 1].X;
                            segs[idx    ].Y = points[ix][iz - 1].Y;
                            segs[idx + 1].X = points[ix][iz    ].X;
                            segs[idx + 1].Y = points[ix][iz    ].Y;
                            idx += 2;
                        }

                    // In this wide-or-patterned path, every segment gets the single mesh color,
                    // even in the point-colored mode.
                    lMap = CreateLineMap(segs, true, lineWidth, wireframeMode, patternScale, mPolygonEdgeQualities,
                                         lMesh3DColor, LineEnds.None, false, false, true);
                }
                // plain line list
                else if (interpolation == SurfaceWireframeMode.WireframePalette)
                {
                    // The palette path stores each endpoint's data value in Values.Y instead of a
                    // color. It uses a plain line list, with two consecutive vertices per segment.
                    Map3DDX11 lLines = new Map3DDX11(this);
                    lLines.Topology = PrimitiveTopology.LineList;

                    PositionVertex[] pts =
                        new PositionVertex[(xCount * (zCount - 1) + zCount * (xCount - 1)) * 2];

                    int idx = 0;
                    for (int iz = 0; iz < zCount; iz++)
                        for (int ix = 1; ix < xCount; ix++)
                        {
                            pts[idx    ].X = points[ix - 1][iz].X;
                            pts[idx    ].Y  = points[ix - 1][iz].Y;
                            pts[idx    ].Values.Y = points[ix - 1][iz].Value;
                            pts[idx + 1].X = points[ix    ][iz].X;
                            pts[idx + 1].Y  = points[ix    ][iz].Y;
                            pts[idx + 1].Values.Y = points[ix    ][iz].Value;
                            idx += 2;
                        }
                    for (int ix = 0; ix < xCount; ix++)
                        for (int iz = 1; iz < zCount; iz++)
                        {
                            pts[idx    ].X = points[ix][iz - 1].X;
                            pts[idx    ].Y  = points[ix][iz - 1].Y;
                            pts[idx    ].Values.Y = points[ix][iz - 1].Value;
                            pts[idx + 1].X = points[ix][iz    ].X;
                            pts[idx + 1].Y  = points[ix][iz    ].Y;
                            pts[idx + 1].Values.Y = points[ix][iz    ].Value;
                            idx += 2;
                        }

                    lLines.PositionVertices = pts;
                    lLines.VertexCount  = pts.Length;
                    // The stride is the byte size of one PositionVertex and must match the array
                    // type.
                    lLines.VertexStride = 24;
                    lLines.VertexKind   = Map3DDX11.VertexSet.PositionVertices;
                    lMap = lLines;
                }
                // colored line segments
                else
                {
                    // This branch is reached only for width up to 1 and a solid pattern. That is
                    // why CreateLineMap below gets a fixed width of 1 and a solid pattern.
                    int lSegmentCount = xCount * (zCount - 1) + zCount * (xCount - 1);
                    PointFloat[] col = new PointFloat[lSegmentCount * 2];
                    // Colors run parallel to the endpoints: colourInt[i] is the color of col[i].
                    int[]    colourInt = new int[lSegmentCount * 2];

                    int idx = 0;
                    for (int iz = 0; iz < zCount; iz++)
                        for (int ix = 1; ix < xCount; ix++)
                        {
                            col[idx    ].X = points[ix - 1][iz].X;
                            col[idx    ].Y = points[ix - 1][iz].Y;
                            colourInt[idx] = lInterp ? points[ix - 1][iz].Color
                                                     : lMesh3DColor;
                            col[idx + 1].X = points[ix    ][iz].X;
                            col[idx + 1].Y = points[ix    ][iz].Y;
                            colourInt[idx + 1] = lInterp ? points[ix][iz].Color
                                                         : lMesh3DColor;
                            idx += 2;
                        }
                    for (int ix = 0; ix < xCount; ix++)
                        for (int iz = 1; iz < zCount; iz++)
                        {
                            col[idx    ].X = points[ix][iz - 1].X;
                            col[idx    ].Y = points[ix][iz - 1].Y;
                            colourInt[idx] = lInterp ? points[ix][iz - 1].Color
                                                     : lMesh3DColor;
                            col[idx + 1].X = points[ix][iz    ].X;
                            col[idx + 1].Y = points[ix][iz    ].Y;
                            colourInt[idx + 1] = lInterp ? points[ix][iz].Color
                                                         : lMesh3DColor;
                            idx += 2;
                        }

                    // This overload fills lMap by reference and takes the per-endpoint color
                    // array.
                    CreateLineMap(LineDrawMode.Segments, ref lMap, col, true, 1f,
                               LinePattern.Solid, 1,
                               LineQuality.Default,
                               lMesh3DColor, LineEnds.None,
                               true, false, colourInt, true);
                }
            }

            // Dot modes are checked independently of the wireframe block. The two mode groups do
            // not overlap, so at most one block sets lMap.
            if (interpolation == SurfaceWireframeMode.Dots ||
                interpolation == SurfaceWireframeMode.DotsPalette ||
                interpolation == SurfaceWireframeMode.DotsPointColored)
            {
                // plain point list
                if (interpolation == SurfaceWireframeMode.DotsPalette)
                {
                    Map3DDX11 lDots = new Map3DDX11(this);
                    lDots.Topology = PrimitiveTopology.PointList;

                    // One vertex per grid point, stored row by row. For a 3×2 grid, index = iz*3 +
                    // ix.
                    PositionVertex[] pts = new PositionVertex[xCount * zCount];
                    int idx = 0;
                    for (int iz = 0; iz < zCount; iz++)
                        for (int ix = 0; ix < xCount; ix++)
                        {
                            pts[idx].X  = points[ix][iz].X;
                            pts[idx].Y   = points[ix][iz].Y;
                            pts[idx].Values.Y = points[ix][iz].Value;
                            idx++;
                        }

                    lDots.PositionVertices = pts;
                    lDots.VertexCount  = pts.Length;
                    lDots.VertexStride = 24;
                    lDots.VertexKind   = Map3DDX11.VertexSet.PositionVertices;
                    lMap = lDots;
                }
                // colored point list
                else
                {
                    // The colored dot path writes per-vertex colors into the position vertices.
                    int lMesh3DColorLocal = lMesh3DColor;
                    Map3DDX11 lDots = new Map3DDX11(this);
                    lDots.Topology = PrimitiveTopology.PointList;

                    PositionVertex[] pts = new PositionVertex[xCount * zCount];
                    int idx = 0;

                    for (int iz = 0; iz < zCount; iz++)
                        for (int ix = 0; ix < xCount; ix++)
                        {
                            pts[idx].X = points[ix][iz].X;
                            pts[idx].Y  = points[ix][iz].Y;
                            if (lInterp)
                                pts[idx].Color = points[ix][iz].Color;
                            else
                                pts[idx].Color = lMesh3DColorLocal;
                            idx++;
                        }

                    lDots.PositionVertices = pts;
                    lDots.VertexCount  = pts.Length;
                    lDots.VertexStride = 24;
                    lDots.VertexKind   = Map3DDX11.VertexSet.PositionVertices;

                    // Unlike the palette dot path, this path pushes its vertices to buffers
                    // immediately.
                    UpdateMapBuffers(ref lDots, false);
                    lMap = lDots;
                }
            }
            return lMap;
        }

        public override void ShowMap3D(int width, int height, bool show)
        {
        }

        /// <summary>
        /// Delegates to ScalePoints, so 3D mesh points use the same scaling as that method.
        /// </summary>
        public override PointFloat[] Scale3DMesh(PointFloat[] points)
        {
            return ScalePoints(points);
        }

        /// <summary>
        /// Builds a settings object from the engine's current fields. SetAntiAliasing uses it to
        /// re-apply the full configuration after a change.
        /// </summary>
        private EngineSettings CreateEngineSettings()
        {
            return new EngineSettings
            {
                AntiAliasFactor = m_uiAntiAliasFactor,
                DebugAsyncGraphics = m_bDebugAsyncGraphics,
                DesignMode = m_bDesignMode,
                DeviceKind = m_bHardwareRendering ? RenderDeviceKind.Hardware : RenderDeviceKind.Software,
                DpiAware = m_bDpiAware,
                FontsQuality = m_fontsQuality,
                ClipTextToAxis = m_bAxisClippingForText,
                GpuPreference = m_gpuPreference,
                HeadlessMode  = m_bInHeadlessMode,
                SizeDpiFactor  = m_sizeDpiFactor,
                VSync   = m_bVSync,
                IsWPFControl  = m_bIsWPFControl
            };
        }

        /// <summary>
        /// Rebuilds everything that depends on the back-buffer size for the given width and height.
        /// It returns false when there is no device or the device has been removed, either before
        /// or after the rebuild. The size-changed flag is held true during the rebuild and cleared
        /// before the back-buffer check.
        /// </summary>
        public override bool CheckAndSetRenderingEngineParameters(
            int width,int height,bool force)
        {
            if (m_d3dDevice == null) return false;
            if (m_d3dDevice.DeviceRemovedReason.Failure) return false;

            m_bSizeChanged = true;
            // The context is flushed before any resource is disposed, so queued commands that
            // still reference those resources are submitted first.
            m_d3dContext.Flush();

            m_iBackBufferW = width;
            m_iBackBufferH = height;

            // dispose everything that depends on SwapWidth/Height
            SafeDispose(ref m_d3d9Surface);
            SafeDispose(ref m_interopTexture);
            SafeDispose(ref m_interopCopyTexture);

            // Every view and texture that references the swap chain buffers is released before
            // ResizeBuffers. DXGI refuses to resize while references to the back buffer remain.
            ReleaseSizeDependentResources();

            SafeDispose(ref m_antiAliasTexture);
            SafeDispose(ref m_sharedTexture);
            SafeDispose(ref m_renderTargetView);
            SafeDispose(ref m_depthStencilView);
            SafeDispose(ref m_backBufferTexture);

            // Shared handles are released only when valid, since a negative value means none is
            // held.
            if (m_iSurfaceHandle >= 0)      SharedResources.Release(ref m_iSurfaceHandle);
            if (0 <= m_iSharedSurfaceHandle) SharedResources.Release(ref m_iSharedSurfaceHandle);

            if (m_surface != null)
            {
                // A surface still registered, and not externally owned, is reported as a
                // recoverable resource-handling error before its handle is released.
                if (SharedResources.Get(m_surface.Handle) != null && !m_surface.IsExternal)
                {
                    ReportEngineMessage(MessageSeverity.RecoverableError, EngineMessageType.ResourceHandlingError,
                               ProtectedStrings.Get(55637), ProtectedStrings.Get(55668),
                               this, m_surface, System.DateTime.Now);
                    SharedResources.Release(ref m_surface.Handle);
                }
                SafeDispose(ref m_surface);
            }
            // Reset after disposal, so a later resize does not release the same handle again.
            m_iSurfaceHandle = -1;

            if (m_sharedBackBuffer != null)
            {
                // The shared back buffer is disposed only while it is live and still referenced.
                // Otherwise the field is simply cleared.
                if (!(m_sharedBackBuffer.IsDisposed) &&
                    0 < ComHelper.GetReferenceCount(m_sharedBackBuffer))
                {
                    SafeDispose(ref m_sharedBackBuffer);
                }
                else
                {
                    m_sharedBackBuffer = null;
                }
            }

            // Headless mode has no swap chain to resize. Buffer count 0 and Format.Unknown tell
            // DXGI to keep the existing count and format.
            if (!m_bHeadless)
            {
                m_swapChain.ResizeBuffers(
                    0, m_iBackBufferW, m_iBackBufferH,
                    Format.Unknown, SwapChainFlags.AllowModeSwitch);
            }

            var lParams = CreateSizeParameters(m_iBackBufferW, m_iBackBufferH);
            ApplySizeParameters(lParams);

            m_bSizeChanged = false;

            // A device lost during the resize is reported by exception, carrying the removal code.
            if (m_d3dDevice.DeviceRemovedReason.Failure)
            {
                throw new RenderingEngineException(ProtectedStrings.Get(55433),
                                m_d3dDevice.DeviceRemovedReason.Code, null);
            }

            // Back-buffer resources are recreated when missing or when their size no longer
            // matches the stored size.
            if (m_backBufferTexture == null ||
                m_iBackBufferW != m_backBufferTexture.Description.Width ||
                m_iBackBufferH != m_backBufferTexture.Description.Height)
            {
                RecreateBackBufferResources();
            }

            if (m_d3dDevice.DeviceRemovedReason.Failure) return false;
            return true;
        }

        /// <summary>
        /// Returns the stored capability flag; nothing is queried here.
        /// </summary>
        public override bool IsReusingAATextureAsRenderTargetSupported()
        {
            return m_bReusingAATextureAsRenderTargetSupported;
        }

        public override void InitializePlanarMap(bool initialize)
        {
        }

        /// <summary>
        /// Applies a new anti-aliasing factor by re-applying all engine settings. An unchanged
        /// factor returns at once. Afterwards, the factor stored after ApplyEngineSettings runs is
        /// written back to the caller.
        /// </summary>
        public override void SetAntiAliasing(ref uint antiAliasFactor)
        {
            if (m_uiAntiAliasFactor == antiAliasFactor) return;
            m_uiAntiAliasFactor = antiAliasFactor;
            ApplyEngineSettings(m_hostControl, CreateEngineSettings());
            antiAliasFactor = m_uiAntiAliasFactor;
        }

        /// <summary>
        /// Stores one of six shader parameter vectors by index. An index outside 0–5 is ignored.
        /// </summary>
        public override void SetRenderParameter(int index,
                                               RawVector4 value)
        {
            switch (index)
            {
                case 0: m_renderParameters.Parameter0 = (Vector4)value; break;
                case 1: m_renderParameters.Parameter1 = (Vector4)value; break;
                case 2: m_renderParameters.Parameter2 = (Vector4)value; break;
                case 3: m_renderParameters.Parameter3 = (Vector4)value; break;
                case 4: m_renderParameters.Parameter4 = (Vector4)value; break;
                case 5: m_renderParameters.Parameter5 = (Vector4)value; break;
                default: break;
            }
        }

        /// <summary>
        /// Sets the scissor rectangle. An empty rectangle disables scissoring, and any other
        /// rectangle enables it. An identical rectangle returns early.
        /// </summary>
        public override void SetClippingRect(RectangleRD clipRect)
        {
            if (m_clippingRect == clipRect) return;
            m_clippingRect = clipRect;

            bool wants = !clipRect.IsEmpty;
            // The rasterizer description is changed and flagged only when the scissor mode
            // actually flips, so repeated non-empty rectangles do not mark it changed.
            if (m_rasterizerDescription.IsScissorEnabled != wants)
            {
                m_rasterizerDescription.IsScissorEnabled = wants;
                m_bRasterizerStateChanged = true;
            }

            // The scissor rectangle is set even when it is empty.
            m_d3dContext.Rasterizer.SetScissorRectangle(
                (int)clipRect.Left, (int)clipRect.Top,
                (int)clipRect.Right, (int)clipRect.Bottom);
        }

        /// <summary>
        /// The object is cast to Texture2D. An object of another type throws InvalidCastException.
        /// </summary>
        public override void SetBackBuffer(object backBuffer)
        {
            m_backBufferTexture = (Texture2D)backBuffer;
        }

        /// <summary>
        /// Fonts are refreshed right away, so the new quality applies to existing fonts.
        /// </summary>
        public override void SetFontsQuality(FontsQualityMode quality)
        {
            m_fontsQuality = quality;
            RefreshFonts();
        }

        public override void SetAxisClippingModeForTextElements(bool clip)
        {
            m_bAxisClippingForText = clip;
        }

        /// <summary>
        /// Converts the enabled lights to GPU structs and uploads directional and point lights into
        /// separate constant buffers. A null or empty list clears the lights and zeroes both
        /// counts, but the buffers and the stored camera position stay as they were.
        /// </summary>
        public override void SetLights(RDLight3DList lights,
                                   Vector3 cameraPosition)
        {
            if (lights == null || 1 > lights.Count)
            {
                m_lights.Clear();
                m_lightCounts.DirectionalLightCount = 0;
                m_lightCounts.PointLightCount       = 0;
                return;
            }

            m_lightCameraPosition = cameraPosition;
            CheckAndInitializeConstantBuffer();

            m_lights.Clear();

            int count = lights.Count;
            // Both arrays are sized for every light and trimmed after the loop. Disabled lights
            // are skipped, so fewer slots may be used.
            DirectionalLightData[] dLights = new DirectionalLightData[count];
            PointLightData[]       pLights = new PointLightData[count];
            int id = 0, ip = 0;
            foreach (RDLight3DProperties p in lights)
            {
                if (!p.UseLight) continue;
                RawColor4 diffuse  = ToRawColor4(p.DiffuseColor);
                RawColor4 specular = ToRawColor4(p.SpecularColor);

                if (p.LightType == Light3DType.Directional)
                {
                    Vector4 dir;
                    // The direction runs from the camera, or from the light's own position, to the
                    // target. The w component is 0. For example, a light at (0,0,10) aiming at the
                    // origin gives (0,0,-10,0), which normalizes to (0,0,-1,0).
                    if (p.AtCameraPosition)
                        dir = new Vector4((float)(p.Target.X - cameraPosition.X),
                                          (float)(p.Target.Y - cameraPosition.Y),
                                          (float)(p.Target.Z - cameraPosition.Z), 0f);
                    else
                        dir = new Vector4((float)(p.Target.X - p.Position.X),
                                          (float)(p.Target.Y - p.Position.Y),
                                          (float)(p.Target.Z - p.Position.Z), 0f);
                    dir.Normalize();
                    dLights[id] = new DirectionalLightData();
                    dLights[id].Direction     = dir;
                    dLights[id].DiffuseColor  = diffuse;
                    dLights[id].SpecularColor = specular;
                    id++;
                }
                else
                {
                    pLights[ip] = new PointLightData();
                    // When all three attenuation terms are zero, the constant term becomes 1, so
                    // the light does not end up with an all-zero attenuation.
                    if (p.AttenuationConstant == 0d && p.AttenuationLinear == 0d && p.AttenuationQuadratic == 0d)
                        pLights[ip].Attenuation.X = 1f;
                    else
                        pLights[ip].Attenuation.X = (float)p.AttenuationConstant;
                    pLights[ip].Attenuation.Y = (float)p.AttenuationLinear;
                    pLights[ip].Attenuation.Z = (float)p.AttenuationQuadratic;
                    pLights[ip].DiffuseColor  = diffuse;

                    if (p.AtCameraPosition)
                    {
                        pLights[ip].Position.X = cameraPosition.X;
                        pLights[ip].Position.Y = cameraPosition.Y;
                        pLights[ip].Position.Z = cameraPosition.Z;
                    }
                    else
                    {
                        pLights[ip].Position.X = (float)p.Position.X;
                        pLights[ip].Position.Y = (float)p.Position.Y;
                        pLights[ip].Position.Z = (float)p.Position.Z;
                    }
                    pLights[ip].SpecularColor = specular;
                    ip++;
                }
                // Only enabled lights reach m_lights, whatever their type.
                m_lights.Add(p);
            }

            m_lightCounts.DirectionalLightCount = id;
            m_lightCounts.PointLightCount       = ip;
            m_iDirectionalLightCount = id;
            m_iPointLightCount       = ip;
            // Shaders are checked before the buffers are filled, using the counts just stored.
            CreateShadersForLights();

            if (0 < id)
            {
                Array.Resize(ref dLights, id);
                // Each directional light takes 48 bytes. Three lights give 144 before alignment.
                // The buffer is recreated only when the aligned size changes.
                int sz = 48 * id;
                AlignBufferSize(ref sz);
                if (m_directionalLightsBuffer == null || m_directionalLightsBuffer.Description.SizeInBytes != sz)
                {
                    SafeDispose(ref m_directionalLightsBuffer);
                    m_directionalLightsBuffer = new SharpDX.Direct3D11.Buffer(m_d3dDevice, sz,
                        ResourceUsage.Dynamic, BindFlags.ConstantBuffer,
                        CpuAccessFlags.Write, ResourceOptionFlags.None, sz);
                }
                DataStream ds;
                // Map and unmap happen under the context lock. WriteDiscard replaces the whole
                // buffer contents.
                lock (m_d3dContext)
                {
                    m_d3dContext.MapSubresource(m_directionalLightsBuffer, 0,
                        MapMode.WriteDiscard, SharpDX.Direct3D11.MapFlags.None, out ds);
                    ds.WriteRange(dLights);
                    m_d3dContext.UnmapSubresource(m_directionalLightsBuffer, 0);
                }
                ds.Dispose();
                // The directional buffer is bound to slot 7 for both vertex and pixel shaders.
                m_d3dContext.VertexShader.SetConstantBuffer(7, m_directionalLightsBuffer);
                m_d3dContext.PixelShader .SetConstantBuffer(7, m_directionalLightsBuffer);
            }

            if (0 < ip)
            {
                Array.Resize(ref pLights, ip);
                // Each point light takes 64 bytes. Two lights give 128 before alignment.
                int sz = 64 * ip;
                AlignBufferSize(ref sz);
                if (m_pointLightsBuffer == null || m_pointLightsBuffer.Description.SizeInBytes != sz)
                {
                    SafeDispose(ref m_pointLightsBuffer);
                    m_pointLightsBuffer = new SharpDX.Direct3D11.Buffer(m_d3dDevice, sz,
                        ResourceUsage.Dynamic, BindFlags.ConstantBuffer,
                        CpuAccessFlags.Write, ResourceOptionFlags.None, sz);
                }
                DataStream ds;
                lock (m_d3dContext)
                {
                    m_d3dContext.MapSubresource(m_pointLightsBuffer, 0,
                        MapMode.WriteDiscard, SharpDX.Direct3D11.MapFlags.None, out ds);
                    ds.WriteRange(pLights);
                    m_d3dContext.UnmapSubresource(m_pointLightsBuffer, 0);
                }
                ds.Dispose();
                // The point light buffer is bound to slot 8 for both shader stages.
                m_d3dContext.VertexShader.SetConstantBuffer(8, m_pointLightsBuffer);
                m_d3dContext.PixelShader .SetConstantBuffer(8, m_pointLightsBuffer);
            }
        }

        /// <summary>
        /// Recompiles the lit shaders when the light counts exceed the compiled ones.
        /// </summary>
        private void CreateShadersForLights()
        {
            // Shaders built for a variant and light counts at least as large as the current ones
            // are reused. For example, shaders compiled for 3 point lights still serve 2, but 4
            // triggers a recompile.
            if (m_iLightShaderVariant <= m_iCompiledLightShaderVariant &&
                m_iDirectionalLightCount <= m_iCompiledDirectionalLightCount &&
                m_iPointLightCount <= m_iCompiledPointLightCount &&
                m_bLightShadersCompiled)
            {
                return;
            }
            // The compiled counts record the new maxima before compilation, so later calls compare
            // against these values.
            m_bLightShadersCompiled            = true;
            m_iCompiledLightShaderVariant      = m_iLightShaderVariant;
            m_iCompiledDirectionalLightCount   = m_iDirectionalLightCount;
            m_iCompiledPointLightCount         = m_iPointLightCount;

            // All lit shader objects and their bytecode are disposed before any are rebuilt, so
            // none are kept from the old variant.
            SafeDispose(ref m_litVertexShaderCode);
            SafeDispose(ref m_litVertexShaderCode2);
            SafeDispose(ref m_litPixelShaderCode);
            SafeDispose(ref m_litPixelShaderCode2);
            SafeDispose(ref m_litVertexShader);
            SafeDispose(ref m_litVertexShader2);
            SafeDispose(ref m_litBitmapVertexShader);
            SafeDispose(ref m_litPixelShader);
            SafeDispose(ref m_litPixelShader2);
            SafeDispose(ref m_litBitmapPixelShader);
            SafeDispose(ref m_litBitmapPixelShaders[0]);
            SafeDispose(ref m_litBitmapPixelShaders[1]);
            SafeDispose(ref m_litBitmapPixelShaders[2]);

            // Macros for the main lit source come from the variant, both light counts and the
            // flags, in that order.
            ShaderMacro[] macros = LitShaderSource.CreateMacros(new int[]
                { m_iLightShaderVariant, m_iDirectionalLightCount, m_iPointLightCount, m_iLightShaderFlags });
            string source = LitShaderSource.Source;
            ShaderFlags flags = ShaderFlags.None;

            m_litVertexShaderCode  = CompileShader(source, ProtectedStrings.Get(55299), ProtectedStrings.Get(55110), flags, false, macros, EffectFlags.None);
            m_litPixelShaderCode   = CompileShader(source, ProtectedStrings.Get(55117), ProtectedStrings.Get(55165), flags, false, macros, EffectFlags.None);
            m_litVertexShaderCode2 = CompileShader(source, ProtectedStrings.Get(55140), ProtectedStrings.Get(55110), flags, false, macros, EffectFlags.None);
            m_litPixelShaderCode2  = CompileShader(source, ProtectedStrings.Get(55068), ProtectedStrings.Get(55165), flags, false, macros, EffectFlags.None);

            // The first pair of entry points shares its vertex profile with the second pair. Each
            // pair becomes a vertex shader and a pixel shader.
            m_litVertexShader = new VertexShader(m_d3dDevice, (byte[])m_litVertexShaderCode);
            m_litVertexShader.DebugName = ProtectedStrings.Get(55299);
            m_litPixelShader = new PixelShader(m_d3dDevice, (byte[])m_litPixelShaderCode);
            m_litPixelShader.DebugName = ProtectedStrings.Get(55117);
            m_litVertexShader2 = new VertexShader(m_d3dDevice, (byte[])m_litVertexShaderCode2);
            m_litVertexShader2.DebugName = ProtectedStrings.Get(55140);
            m_litPixelShader2 = new PixelShader(m_d3dDevice, (byte[])m_litPixelShaderCode2);
            m_litPixelShader2.DebugName = ProtectedStrings.Get(55068);

            string bitmapSource = LitBitmapShaderSource.Source;
            // The bitmap shaders use their own fixed defines, independent of the light counts.
            macros = LitBitmapShaderSource.CreateMacros(LitBitmapShaderSource.Defines);

            m_litBitmapVertexShaderCode = CompileShader(bitmapSource, ProtectedStrings.Get(55092), ProtectedStrings.Get(55110), flags, false, macros, EffectFlags.None);
            m_litBitmapVertexShader = new VertexShader(m_d3dDevice, (byte[])m_litBitmapVertexShaderCode);
            m_litBitmapVertexShader.DebugName = ProtectedStrings.Get(55092);

            // The bitmap pixel shader bytecode is disposed right after each shader object is
            // created, because it is not kept in a field.
            CompilationResult code = CompileShader(bitmapSource, ProtectedStrings.Get(55097), ProtectedStrings.Get(55165), flags, false, macros, EffectFlags.None);
            m_litBitmapPixelShader = new PixelShader(m_d3dDevice, (byte[])code);
            m_litBitmapPixelShader.DebugName = ProtectedStrings.Get(55097);
            SafeDispose(ref code);

            code = CompileShader(bitmapSource, ProtectedStrings.Get(55086), ProtectedStrings.Get(55165), flags, false, macros, EffectFlags.None);
            m_litBitmapPixelShaders[0] = new PixelShader(m_d3dDevice, (byte[])code);
            m_litBitmapPixelShaders[0].DebugName = ProtectedStrings.Get(55086);
            SafeDispose(ref code);

            code = CompileShader(bitmapSource, ProtectedStrings.Get(55005), ProtectedStrings.Get(55165), flags, false, macros, EffectFlags.None);
            m_litBitmapPixelShaders[1] = new PixelShader(m_d3dDevice, (byte[])code);
            m_litBitmapPixelShaders[1].DebugName = ProtectedStrings.Get(55005);
            SafeDispose(ref code);

            code = CompileShader(bitmapSource, ProtectedStrings.Get(54979), ProtectedStrings.Get(55165), flags, false, macros, EffectFlags.None);
            m_litBitmapPixelShaders[2] = new PixelShader(m_d3dDevice, (byte[])code);
            m_litBitmapPixelShaders[2].DebugName = ProtectedStrings.Get(54979);
            SafeDispose(ref code);
        }
    }
}
